// Part of the game-server stand-in: the card rules, the same the client's CapsaUtilities judges by, written again for
// the server (the client's functions work on its CardObject components and read its GameManager). A card is
// "<suit><number>": suits D < C < H < S, numbers 1-13 (1 = A, 11-13 = J, Q, K), valued 3 low ... 2 high; "J99" is
// the joker, which this server does not deal. A play is a single, a pair, a triple or a five-card hand (straight,
// flush, full house, four of a kind, straight flush); it beats the table's play of as many cards when it ranks
// higher, and after a special hand in the same trick a pair of twos beats anything.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public static class CardRules
	{
		/// <summary>The 52 cards from the lowest (D3) to the highest (S2).</summary>
		public static readonly string[] Deck = Enumerable.Range(0, 52).Select(i => "DCHS"[i % 4] + ((i / 4 + 2) % 13 + 1).ToString()).ToArray();

		/// <summary>3 gives 0 ... K 10, A 11, 2 12; the joker 96.</summary>
		public static int Value(string card)
		{
			int n = int.Parse(card.Substring(1));
			return n == 99 ? 96 : (n + 10) % 13;
		}

		/// <summary>D 0, C 1, H 2, S 3, the joker 4.</summary>
		public static int Suit(string card)
		{
			return "DCHSJ".IndexOf(card[0]);
		}

		/// <summary>Value * 4 + suit: D3 0 ... S2 51.</summary>
		public static int Rank(string card)
		{
			return Value(card) * 4 + Suit(card);
		}

		/// <summary>A five-card hand on one rising scale: straight 0-51 (its top card's rank), flush 52-103 (by suit,
		/// then its top value), full house 104-155 (its triple's top rank), four of a kind 156-207 (its four's top
		/// rank), straight flush 208 up; -1 for none.</summary>
		public static int Combo(string[] cards)
		{
			if (cards.Length != 5)
				return -1;
			string[] s = cards.OrderBy(Rank).ToArray();
			bool straight = true, flush = true;
			for (int i = 0; i < 4; i++)
			{
				straight &= Value(s[i + 1]) - Value(s[i]) == 1;
				flush &= Suit(s[i + 1]) == Suit(s[0]);
			}
			if (straight)
				return Rank(s[4]) + (flush ? 208 : 0);
			if (flush)
				return 52 + Suit(s[4]) * 13 + Value(s[4]);
			List<string[]> groups = s.GroupBy(Value).Select(g => g.ToArray()).ToList();
			if (groups.Count == 2)
				foreach (string[] g in groups)
					if (g.Length >= 3)
						return Rank(g[g.Length - 1]) + (g.Length == 4 ? 156 : 104);
			return -1;
		}

		/// <summary>As the client's CompareCards: positive when play beats table; -1 for a play of another size (but a
		/// single joker, and a pair of twos in a trick that saw a special hand, beat anything) or of no shape.</summary>
		public static int Compare(string[] play, string[] table, bool specialRound)
		{
			if (play.Length == 1)
			{
				if (Suit(play[0]) == 4)
					return 1;
				return table.Length != 1 ? -1 : Rank(play[0]) - Rank(table[0]);
			}
			if (play.Length == 2 && Value(play[0]) == Value(play[1]))
			{
				if (specialRound && play[0].Substring(1) == "2")
					return 1;
				return table.Length != 2 ? -1 : play.Max(Rank) - table.Max(Rank);
			}
			if (play.Length == 3 && table.Length == 3 && play.All(c => Value(c) == Value(play[0])))
				return play.Max(Rank) - table.Max(Rank);
			if (play.Length == 5 && table.Length == 5 && Combo(play) >= 0 && play.All(c => Suit(c) != 4))
				return Combo(play) - Combo(table);
			return -1;
		}

		/// <summary>Whether play may be played on table (empty: a free lead, where any shape will do).</summary>
		public static bool Beats(string[] play, string[] table, bool specialRound)
		{
			return table.Length == 0 ? Compare(play, play, false) >= 0 : Compare(play, table, specialRound) > 0;
		}

		/// <summary>The special hand's multiplier: four of a kind 2, straight flush 3, royal flush (J to 2) 4; else 1.</summary>
		public static int Special(string[] play)
		{
			int combo = Combo(play);
			if (combo >= 208)
				return combo - 208 >= 48 ? 4 : 3;
			return combo >= 156 ? 2 : 1;
		}

		/// <summary>The client's missions: 1-5 a pair of jacks, queens, kings, aces, twos; 6 a straight, 7 a flush,
		/// 8 a full house, 9 four of a kind.</summary>
		public static bool Mission(int mission, string[] play)
		{
			if (mission <= 5)
				return play.Length == 2 && play[0].Substring(1) == new[] { "11", "12", "13", "1", "2" }[mission - 1] && play[1].Substring(1) == play[0].Substring(1);
			int combo = Combo(play);
			return combo >= 0 && combo < 208 && combo / 52 == mission - 6;
		}

		/// <summary>The winner's multiplier for a mission: 2 for the pairs, 3 for straight, flush and full house, 4 for
		/// four of a kind (as the client shows it).</summary>
		public static int MissionModifier(int mission)
		{
			return mission <= 5 ? 2 : mission < 9 ? 3 : 4;
		}

		/// <summary>A dealt hand of thirteen values: a dragon (5), of one suit a grand dragon (10); else 0.</summary>
		public static int Dragon(IList<string> hand)
		{
			if (hand.Select(Value).Distinct().Count() != 13)
				return 0;
			return hand.All(c => Suit(c) == Suit(hand[0])) ? 10 : 5;
		}

		/// <summary>What a loser owes per base bet: its cards left, doubled from 10 cards and tripled at 13.</summary>
		public static int Points(int cardsLeft)
		{
			return cardsLeft * (cardsLeft == 13 ? 3 : cardsLeft >= 10 ? 2 : 1);
		}

		/// <summary>The coins each seat wins (negative: loses) at the end of a game. left holds each seat's cards left
		/// (-1 for a seat not in the game, 0 for the winner), coins what each holds. In a winner-only room every loser
		/// pays the winner its points times the base bet; in a regular room every two players settle the difference of
		/// their points. What is paid to the winner is multiplied (mission, special hands, dragon). Nobody pays more
		/// than it holds; payments to the better placed go first.</summary>
		public static long[] Settle(long bet, bool winnerOnly, int winner, int multiplier, int[] left, long[] coins)
		{
			long[] change = new long[left.Length], have = (long[])coins.Clone();
			int[] order = Enumerable.Range(0, left.Length).Where(i => left[i] >= 0).OrderBy(i => i == winner ? -1 : Points(left[i])).ToArray();
			foreach (int payer in order)
				foreach (int to in order)
				{
					if (to == winner ? payer == winner : winnerOnly || Points(left[to]) >= Points(left[payer]))
						continue;
					long paid = Math.Min(have[payer], (Points(left[payer]) - Points(left[to])) * bet * (to == winner ? multiplier : 1));
					have[payer] -= paid;
					change[payer] -= paid;
					change[to] += paid;
				}
			return change;
		}

		/// <summary>Whose turn follows seat's move: the next seat dealt in that has not passed in this trick. Back at the
		/// last to play (leader), all the others have passed and it starts a new trick.</summary>
		public static int NextTurn(bool[] dealt, bool[] passed, int seat, int leader, int seats, out bool newTrick)
		{
			int next = seat;
			do
				next = (next + 1) % seats;
			while (!dealt[next] || passed[next] && next != leader);
			newTrick = next == leader;
			return next;
		}

		/// <summary>A bot's move: on a free lead all its cards of its lowest value (at most three), else the weakest
		/// play of the table's size that beats it; null to pass.</summary>
		public static string[] BotPlay(List<string> hand, string[] table, bool specialRound)
		{
			List<string> sorted = hand.OrderBy(Rank).ToList();
			if (table.Length == 0)
				return sorted.Where(c => Value(c) == Value(sorted[0])).Take(3).ToArray();
			string[] best = null;
			foreach (string[] play in Subsets(sorted, table.Length))
				if (Beats(play, table, specialRound) && (best == null || Compare(play, table, specialRound) < Compare(best, table, specialRound)))
					best = play;
			return best;
		}

		static IEnumerable<string[]> Subsets(List<string> cards, int size, int from = 0)
		{
			if (size == 0)
			{
				yield return new string[0];
				yield break;
			}
			for (int i = from; i <= cards.Count - size; i++)
				foreach (string[] rest in Subsets(cards, size - 1, i + 1))
					yield return new[] { cards[i] }.Concat(rest).ToArray();
		}
	}
}
