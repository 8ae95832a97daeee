// Part of the game-server stand-in: the game at a table, on the game server. Between games the server's bots fill an
// open room's empty seats but one; with two or more seated a countdown runs ("155"; "152" when it stops), then each
// player gets its own 13 cards ("156"), the mission ("118") and the turns ("157" NEW_TURN, to each player its own,
// with the server's own time-out). Plays ("158") and passes ("159") are checked by the card rules; missions ("161")
// and special hands ("186") are told to all; the result ("200") credits coins, experience and the records to the
// accounts, and a player left without the base bet is sent away ("162"). Also: a returning player's game ("163"), the
// table's chat ("180" -> "181"), emoticons ("182" -> "183"), decorations ("178" -> "179", or "178" with an error), a
// super admin's kick ("204" -> "206"); and on the master server the invitations ("172" the players to invite, "174").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Room
	{
		internal Game Game;		// the game being played, or null
		internal bool Counting;	// the countdown to the next game runs
		internal int Step;		// numbers the room's one pending step (bots, countdown, turn); a newer one cancels it
	}

	public partial class Seat
	{
		public int Decoration;	// "177": the decoration last bought for this seat
	}

	/// <summary>One game: each seat's hand (null: not dealt in), the trick being played and each seat's standing.</summary>
	class Game
	{
		public readonly List<string>[] Hands = new List<string>[4];
		public readonly string[][] Last = { new string[0], new string[0], new string[0], new string[0] };	// each seat's play in this trick
		public readonly bool[] Passed = new bool[4];
		public readonly bool[] MissionGot = new bool[4];
		public readonly int[] Special = { 1, 1, 1, 1 };	// each seat's multiplier from its special hands
		public string[] Table = new string[0];			// the play to beat; none: a free lead
		public bool SpecialRound;						// a special hand was played in this trick
		public int Mission, Trick, Turn, Leader;		// Leader: the seat that played last
		public long TurnEnd;							// the server time (ms) the turn runs out
	}

	public partial class World
	{
		static readonly string[] BotNames = { "Budi", "Sari", "Andi", "Rina", "Joko", "Dewi", "Tono", "Maya" };
		internal readonly Random Random = new Random();

		/// <summary>The tables' clock in ms since 1970 ("25"): the real time, unless a test runs its tables on its
		/// game's time.</summary>
		public Func<long> Clock = () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

		/// <summary>A bot at no table with 20 times r's base bet, or else a new one with 100 times it (at least a guest's
		/// coins). Bots are accounts that never log in (LoginType "Bot").</summary>
		public Player Bot(Room r)
		{
			foreach (Player p in Players.Values)
				if (p.LoginType == "Bot" && p.RoomKey == -1 && p.InHandMoney >= r.BaseBet * 20)
					return p;
			int n = Players.Count + 1, k = Players.Values.Count(p => p.LoginType == "Bot") % BotNames.Length;
			Player b = new Player { PlayerID = n, LoginType = "Bot", Nickname = BotNames[k], Gender = k % 2, PlayerEXP = Random.Next(3000),
				InHandMoney = Math.Max(GuestStartCoins, r.BaseBet * 100), RegistrationTime = Now() };
			for (int i = 2; FindNickname(b.Nickname) != null; i++)
				b.Nickname = BotNames[k] + i;
			Players.Add(n, b);
			return b;
		}
	}

	public static class TableCommands
	{
		const double BotWait = 2, DealTime = 7, BotTime = 1.5, Grace = 1, ResultPause = 1;
		const int CountFrom = 10;

		public static void Register(Server server)
		{
			Action<SfsClient, ISFSObject> join = server.Game.Commands["33"];
			server.Game.Commands["33"] = (c, p) => { join(c, p); Check(server, RoomOf(server, c)); };
			server.Game.Commands["158"] = (c, p) => Play(server, c, p.GetUtfStringArray("2"));
			server.Game.Commands["159"] = (c, p) => Play(server, c, null);
			server.Game.Commands["163"] = (c, p) => GameInfo(server, c);
			server.Game.Commands["178"] = (c, p) => BuyDeco(server, c, p.GetInt("177"), p.GetIntArray("11"));
			server.Game.Commands["180"] = (c, p) => Chat(server, c, p.GetUtfString("14"));
			server.Game.Commands["182"] = (c, p) => Emoticon(server, c, p.GetInt("15"));
			server.Game.Commands["204"] = (c, p) => Kick(server, c, p.GetInt("5"));
			server.Master.Commands["172"] = (c, p) => Invitable(server, c, p.GetBool("59"));
			server.Master.Commands["174"] = (c, p) => Invite(server, server.World.Players[c.PlayerID], p.GetInt("5"));
		}

		static Room RoomOf(Server s, SfsClient c)
		{
			Room r;
			return s.World.Rooms.TryGetValue(s.World.Players[c.PlayerID].RoomKey, out r) ? r : null;
		}

		static bool Alive(Server s, Room r)
		{
			Room now;
			return r != null && s.World.Rooms.TryGetValue(r.Key, out now) && now == r;
		}

		/// <summary>Runs step after seconds of the tables' clock, unless the room has gone or taken a newer step.</summary>
		static void Later(Server s, Room r, double seconds, Action step)
		{
			int n = ++r.Step;
			long due = s.World.Clock() + (long)(seconds * 1000);
			Task.Run(async () =>
			{
				while (s.World.Clock() < due && r.Step == n)
					await Task.Delay(10);
				lock (s.World.Lock)
				{
					if (r.Step != n || !Alive(s, r))
						return;
					try
					{
						step();
					}
					catch (Exception e)
					{
						Console.Error.WriteLine("game room " + r.Key + ": " + e);
					}
				}
			});
		}

		/// <summary>To every player seated at r (bots hear nothing), but except.</summary>
		internal static void ToAll(Server s, Room r, string cmd, ISFSObject o, int except = -1)
		{
			foreach (Seat seat in r.Seats)
				if (!seat.Bot && !seat.IsEmpty && seat.PlayerID != except)
					s.Game.Push(seat.PlayerID, cmd, o);
		}

		/// <summary>Between games: 2 s after a change the bots fill an open room's empty seats but one, and with two or
		/// more seated the countdown starts.</summary>
		static void Check(Server s, Room r)
		{
			if (!Alive(s, r) || r.Playing || r.Counting)
				return;
			if (!r.Hidden && r.Count(true) < r.BotSeats)
				Later(s, r, BotWait, () =>
				{
					while (r.Count(true) < r.BotSeats)
						SitBot(s, r);
					Countdown(s, r, CountFrom);
				});
			else
				Countdown(s, r, CountFrom);
		}

		/// <summary>After a seat was freed: a room gone takes no more steps; a countdown left without two players stops.</summary>
		public static void Left(Server s, Room r)
		{
			if (!Alive(s, r))
				r.Step++;
			else if (r.Counting && r.Count(true) < 2)
			{
				r.Counting = false;
				r.Step++;
				ToAll(s, r, "152", new SFSObject());
			}
			Check(s, r);
		}

		static void SitBot(Server s, Room r)
		{
			int i = s.World.Sit(s.World.Bot(r), r);
			r.Seats[i].Bot = true;
			LobbyCommands.Entered(s, r, i);
			LobbyCommands.Changed(s, r);
		}

		/// <summary>"155" with n, once a second, down to the deal.</summary>
		static void Countdown(Server s, Room r, int n)
		{
			r.Counting = n > 0 && r.Count(true) >= 2;
			if (n == 0)
				Deal(s, r);
			else if (r.Counting)
			{
				SFSObject o = new SFSObject();
				o.PutInt("1", n);
				ToAll(s, r, "155", o);
				Later(s, r, 1, () => Countdown(s, r, n - 1));
			}
		}

		/// <summary>Thirteen cards of a shuffled deck to each seated player, each told only its own; a mission room's
		/// mission; a dealt dragon wins at once, else the holder of the lowest card leads once the deal is shown.</summary>
		static void Deal(Server s, Room r)
		{
			Game g = r.Game = new Game();
			List<string> deck = CardRules.Deck.OrderBy(c => s.World.Random.Next()).ToList();
			r.Playing = true;
			if (r.Round > 0)
				TournamentCommands.CollectFee(s, r);
			int lowest = 99;
			for (int i = 0, n = 0; i < r.MaxPlayers; i++)
				if (!r.Seats[i].IsEmpty)
				{
					r.Seats[i].Waiting = false;
					g.Hands[i] = deck.GetRange(13 * n++, 13);
					SFSObject o = new SFSObject();
					o.PutUtfStringArray("2", g.Hands[i].ToArray());
					s.Game.Push(r.Seats[i].PlayerID, "156", o);
					if (g.Hands[i].Min(CardRules.Rank) < lowest)
					{
						lowest = g.Hands[i].Min(CardRules.Rank);
						g.Turn = g.Leader = i;
					}
				}
			LobbyCommands.Changed(s, r);
			if (r.Mission)
			{
				SFSObject o = new SFSObject();
				o.PutInt("119", g.Mission = s.World.Random.Next(1, 10));
				ToAll(s, r, "118", o);
			}
			for (int i = 0; i < 4; i++)
			{
				int dragon = g.Hands[i] == null ? 0 : CardRules.Dragon(g.Hands[i]);
				if (dragon > 0)
				{
					int winner = i;
					ToAll(s, r, "186", Event(r, i, 1, dragon));
					Later(s, r, DealTime, () => Result(s, r, winner, dragon));
					return;
				}
			}
			Later(s, r, DealTime, () => Turn(s, r, -1, null));
		}

		/// <summary>GET_SPECIAL_HAND ("185" the seat's multiplier before, "184" after) or, without them, GAIN_MISSION.</summary>
		static SFSObject Event(Room r, int seat, int before, int after)
		{
			SFSObject o = new SFSObject();
			o.PutInt("115", seat);
			o.PutInt("5", r.Seats[seat].PlayerID);
			if (after > 0)
			{
				o.PutInt("185", before);
				o.PutInt("184", after);
			}
			return o;
		}

		static int TurnSeconds(Room r)
		{
			return r.Fast ? 10 : 15;
		}

		/// <summary>NEW_TURN to each player (actor's move: played, or null for a pass; actor -1 for none), then the bot's
		/// move or the turn's time-out, which passes the player as its client does (on a free lead too: the lead moves on).</summary>
		static void Turn(Server s, Room r, int actor, string[] played)
		{
			Game g = r.Game;
			g.TurnEnd = s.World.Clock() + TurnSeconds(r) * 1000;
			TellTurn(s, r, actor, played, false);
			int seat = g.Turn;
			if (r.Seats[seat].Bot)
				Later(s, r, BotTime, () => Act(s, r, seat, CardRules.BotPlay(g.Hands[seat], g.Table, g.SpecialRound)));
			else
				Later(s, r, TurnSeconds(r) + Grace, () => Act(s, r, seat, null));
		}

		static void TellTurn(Server s, Room r, int actor, string[] played, bool record)
		{
			for (int i = 0; i < 4; i++)
				if (!r.Seats[i].Bot && !r.Seats[i].IsEmpty)
					s.Game.Push(r.Seats[i].PlayerID, "157", TurnInfo(s, r, i, actor, played, record));
		}

		/// <summary>NEW_TURN as the player at seat gets it (also the reply to CURRENT_GAME_INFO): "190"-"193" the move
		/// just made, "116" each dealt seat's standing, "101" the trick, "5"/"164" whose turn, "25"/"1" the time and the
		/// seconds left, "171" the cards to beat, "170" the player's own hand, "165"-"168" each seat's play in the trick.
		/// record ("203"): the move only, no new turn (a game's last play).</summary>
		static SFSObject TurnInfo(Server s, Room r, int seat, int actor, string[] played, bool record)
		{
			Game g = r.Game;
			SFSObject o = new SFSObject(), seats = new SFSObject();
			o.PutInt("190", actor < 0 ? -1 : r.Seats[actor].PlayerID);
			o.PutInt("191", Math.Max(actor, 0));
			o.PutInt("192", played != null ? 1 : 2);
			o.PutUtfStringArray("193", played ?? new string[0]);
			o.PutInt("62", 0);
			o.PutBool("61", false);
			o.PutBool("64", false);
			o.PutBool("63", false);
			o.PutBool("203", record);
			for (int i = 0; i < 4; i++)
				if (g.Hands[i] != null)
				{
					// Missions and special hands are told by their own events, so before and after are the same here.
					SFSObject st = new SFSObject();
					st.PutBool("159", g.Passed[i]);
					st.PutBool("188", g.MissionGot[i]);
					st.PutBool("189", g.MissionGot[i]);
					st.PutInt("185", g.Special[i]);
					st.PutInt("184", g.Special[i]);
					seats.PutSFSObject(i.ToString(), st);
				}
			o.PutSFSObject("116", seats);
			o.PutInt("101", g.Trick);
			o.PutInt("100", g.Passed.Count(p => p));
			o.PutInt("5", r.Seats[g.Turn].PlayerID);
			o.PutInt("164", g.Turn);
			o.PutInt("169", 0);
			o.PutLong("25", s.World.Clock());
			o.PutInt("1", (int)Math.Ceiling((g.TurnEnd - s.World.Clock()) / 1000.0));
			o.PutInt("171", g.Table.Length);
			o.PutUtfStringArray("170", (g.Hands[seat] ?? new List<string>()).ToArray());
			for (int i = 0; i < 4; i++)
				o.PutUtfStringArray((165 + i).ToString(), g.Last[i]);
			return o;
		}

		/// <summary>The player at seat plays (null: passes). A play leaves its hand and is the one to beat, with its
		/// mission and special hand; an emptied hand ends the game. The turn goes to the next seat that has not passed;
		/// back at the last to play, a new trick starts with a free lead.</summary>
		static void Act(Server s, Room r, int seat, string[] play)
		{
			Game g = r.Game;
			List<KeyValuePair<string, SFSObject>> events = new List<KeyValuePair<string, SFSObject>>();
			if (play == null)
			{
				g.Passed[seat] = true;
				g.Last[seat] = new string[0];
			}
			else
			{
				foreach (string c in play)
					g.Hands[seat].Remove(c);
				g.Last[seat] = g.Table = play;
				g.Leader = seat;
				int special = CardRules.Special(play);
				Player who = s.World.Players[r.Seats[seat].PlayerID];
				if (special > 1)
				{
					// The profile's achievements count the four of a kind (x2) and royal flush (x4) hands played.
					who.FourOfAKinds += special == 2 ? 1 : 0;
					who.RoyalFlushes += special == 4 ? 1 : 0;
					events.Add(new KeyValuePair<string, SFSObject>("186", Event(r, seat, g.Special[seat], g.Special[seat] * special)));
					g.Special[seat] *= special;
					g.SpecialRound = true;
				}
				if (g.Mission > 0 && !g.MissionGot[seat] && CardRules.Mission(g.Mission, play))
				{
					g.MissionGot[seat] = true;
					who.MissionsDone++;
					events.Add(new KeyValuePair<string, SFSObject>("161", Event(r, seat, 0, 0)));
				}
			}
			if (g.Hands[seat].Count == 0)
				TellTurn(s, r, seat, play, true);
			else
			{
				bool newTrick;
				int next = CardRules.NextTurn(g.Hands.Select(h => h != null).ToArray(), g.Passed, seat, g.Leader, r.MaxPlayers, out newTrick);
				if (newTrick)
				{
					g.Trick++;
					g.Table = new string[0];
					g.SpecialRound = false;
					for (int i = 0; i < 4; i++)
					{
						g.Passed[i] = false;
						g.Last[i] = new string[0];
					}
				}
				g.Turn = next;
				Turn(s, r, seat, play);
			}
			foreach (KeyValuePair<string, SFSObject> e in events)
				ToAll(s, r, e.Key, e.Value);
			if (g.Hands[seat].Count == 0)
				Result(s, r, seat, 0);
		}

		/// <summary>GAME_RESULT to all: the players from the winner on ("195"-"198", by cards left), each with what it won
		/// ("194", CardRules.Settle), its coins, level and experience after it; "202"/"187" a dragon's multiplier and
		/// cards. Every player's account is credited: coins, experience (30 for the winner, 10 for the others), games
		/// played and won. Then seats kept for players gone are freed, bots short of coins stand up, a player left with
		/// less than the base bet is told it is bankrupt ("162"), and the room goes back to waiting for a game.</summary>
		static void Result(Server s, Room r, int winner, int dragon)
		{
			Game g = r.Game;
			World w = s.World;
			int[] left = new int[4];
			long[] coins = new long[4];
			for (int i = 0; i < 4; i++)
			{
				left[i] = g.Hands[i] == null ? -1 : i == winner ? 0 : g.Hands[i].Count;
				coins[i] = g.Hands[i] == null ? 0 : w.Players[r.Seats[i].PlayerID].InHandMoney;
			}
			int multiplier = dragon > 0 ? dragon : (g.MissionGot[winner] ? CardRules.MissionModifier(g.Mission) : 1) * g.Special[winner];
			long[] change = CardRules.Settle(r.BaseBet, r.WinnerOnly, winner, multiplier, left, coins);
			List<int> order = Enumerable.Range(0, 4).Where(i => left[i] >= 0).OrderBy(i => left[i]).ThenBy(i => (i - winner + 4) % 4).ToList();
			if (r.Round > 0)
				change = TournamentCommands.Prize(r, order);
			SFSObject o = new SFSObject();
			for (int k = 0; k < 4; k++)
			{
				SFSObject rank = new SFSObject();
				if (k < order.Count)
				{
					int i = order[k];
					Seat seat = r.Seats[i];
					Player p = w.Players[seat.PlayerID];
					int level = World.Level(p.PlayerEXP);
					p.InHandMoney += change[i];
					p.PlayerEXP += i == winner ? 30 : 10;
					p.TotalMatchPlayed++;
					p.WinCount += i == winner ? 1 : 0;
					p.DragonWins += i == winner && dragon > 0 ? 1 : 0;
					if (r.Round > 0)
						TournamentCommands.Record(p, r, k);
					if (p.LoginType != "Bot")
						w.CheckAchievements(p);
					seat.Level = World.Level(p.PlayerEXP);
					rank.PutInt("5", p.PlayerID);
					rank.PutLong("194", change[i]);
					rank.PutLong("3", p.InHandMoney);
					rank.PutInt("10", seat.Level);
					rank.PutInt("9", p.PlayerEXP);
					rank.PutBool("175", seat.Level > level);
					rank.PutInt("121", left[i]);
					rank.PutInt("115", i);
					rank.PutUtfString("7", p.Nickname);
				}
				else
				{
					rank.PutInt("5", -1);
					rank.PutInt("115", winner);
				}
				o.PutSFSObject((195 + k).ToString(), rank);
			}
			if (dragon > 0)
			{
				o.PutInt("202", dragon);
				o.PutUtfStringArray("187", g.Hands[winner].OrderBy(CardRules.Rank).ToArray());
			}
			ToAll(s, r, "200", o);
			if (r.Round > 0)
				TournamentCommands.End(s, r);
			for (int i = 0; i < r.MaxPlayers && Alive(s, r); i++)
			{
				Seat seat = r.Seats[i];
				seat.Waiting = false;
				if (seat.IsEmpty)
					continue;
				long have = w.Players[seat.PlayerID].InHandMoney;
				if (seat.Bot ? have < r.BaseBet * 20 : !s.Game.IsOnline(seat.PlayerID))
					LobbyCommands.Leave(s, r, i);
				else if (!seat.Bot && have < r.BaseBet)
					s.Game.Push(seat.PlayerID, "162", new SFSObject());
			}
			r.Game = null;
			r.Playing = false;
			LobbyCommands.Changed(s, r);
			if (Alive(s, r))
				Later(s, r, ResultPause, () => Check(s, r));
		}

		/// <summary>PLAY_CARD ("158" with the cards) or PASS_TURN ("159", cards null) from the player whose turn it is,
		/// checked by the rules. A move refused (not its turn, cards it does not hold, a play that does not beat the
		/// table, a pass on a free lead) gets the player the turn as it stands, which undoes what its client showed.</summary>
		static void Play(Server s, SfsClient c, string[] cards)
		{
			Room r = RoomOf(s, c);
			Game g = r?.Game;
			int seat = r == null ? -1 : r.SeatOf(c.PlayerID);
			if (g == null || seat < 0 || g.Hands[seat] == null)
				return;
			if (seat == g.Turn && (cards == null ? g.Table.Length > 0 : cards.Length > 0 && cards.Distinct().Count() == cards.Length
				&& cards.All(g.Hands[seat].Contains) && CardRules.Beats(cards, g.Table, g.SpecialRound)))
				Act(s, r, seat, cards);
			else
				c.Send("157", TurnInfo(s, r, seat, -1, null, false));
		}

		/// <summary>CURRENT_GAME_INFO for a player back in the game it was dealt into.</summary>
		static void GameInfo(Server s, SfsClient c)
		{
			Room r = RoomOf(s, c);
			if (r?.Game != null && r.Game.Hands[r.SeatOf(c.PlayerID)] != null)
				c.Send("163", TurnInfo(s, r, r.SeatOf(c.PlayerID), -1, null, false));
		}

		/// <summary>What ROOM_INFORMATION tells of the game under way: "119" the mission, "72" a tournament room, and
		/// for each seat "121" its cards left, "159" passed, "120" mission obtained.</summary>
		public static void Describe(SFSObject o, Room r)
		{
			Game g = r.Game;
			o.PutInt("119", g == null ? 0 : g.Mission);
			o.PutBool("72", r.Round > 0);
			for (int i = 0; i < r.MaxPlayers; i++)
			{
				ISFSObject seat = o.GetSFSObject(i.ToString());
				seat.PutInt("121", g?.Hands[i]?.Count ?? 0);
				seat.PutBool("159", g != null && g.Passed[i]);
				seat.PutBool("120", g != null && g.MissionGot[i]);
			}
		}

		/// <summary>SEND_ROOM_MESSAGE: a text not blank, to everyone at the table with its sender and the time.</summary>
		static void Chat(Server s, SfsClient c, string text)
		{
			Room r = RoomOf(s, c);
			if (r == null || string.IsNullOrWhiteSpace(text))
				return;
			SFSObject o = new SFSObject();
			o.PutInt("13", c.PlayerID);
			o.PutInt("115", r.SeatOf(c.PlayerID));
			o.PutUtfString("7", r.Seats[r.SeatOf(c.PlayerID)].Nickname);
			o.PutUtfString("1", DateTime.Now.ToString("HH:mm"));
			o.PutUtfString("14", text);
			ToAll(s, r, "181", o);
		}

		/// <summary>SEND_ROOM_EXPRESION: to the others (the sender's client already shows it).</summary>
		static void Emoticon(Server s, SfsClient c, int emoticon)
		{
			Room r = RoomOf(s, c);
			if (r == null)
				return;
			SFSObject o = new SFSObject();
			o.PutInt("13", c.PlayerID);
			o.PutInt("115", r.SeatOf(c.PlayerID));
			o.PutInt("15", emoticon);
			ToAll(s, r, "183", o, c.PlayerID);
		}

		/// <summary>BUY_DECO: decoration id (priced by the client's DecorationData, whose rows follow its DecorationID from
		/// 1) for each of the players at the table; the buyer pays for all. Everyone sees it given ("179"); a refusal
		/// goes to the buyer ("178").</summary>
		static void BuyDeco(Server s, SfsClient c, int id, int[] to)
		{
			Room r = RoomOf(s, c);
			if (r == null)
				return;
			Player buyer = s.World.Players[c.PlayerID];
			JArray prices = StoreApi.Table("DecorationData");
			if (id < 1 || id > prices.Count || to == null || to.Length == 0 || to.Any(p => r.SeatOf(p) < 0))
			{
				c.Send("178", LobbyCommands.Error("E801", "This decoration cannot be given here."));
				return;
			}
			long price = (long)prices[id - 1]["Price"] * to.Length;
			if (buyer.InHandMoney < price)
			{
				c.Send("178", LobbyCommands.Error("E802", "You don't have enough coins."));
				return;
			}
			buyer.InHandMoney -= price;
			foreach (int p in to)
				r.Seats[r.SeatOf(p)].Decoration = id;
			SFSObject o = new SFSObject();
			o.PutInt("177", id);
			o.PutInt("13", buyer.PlayerID);
			o.PutIntArray("11", to);
			o.PutLong("3", buyer.InHandMoney);
			ToAll(s, r, "179", o);
		}

		/// <summary>KICK_USER ("5" the player): a super admin (buff 13) sends another player at its table away ("206");
		/// that client leaves, which frees the seat (during a game, once it ends).</summary>
		static void Kick(Server s, SfsClient c, int target)
		{
			Room r = RoomOf(s, c);
			if (r != null && s.World.Players[c.PlayerID].Buffs.ContainsKey(13) && target != c.PlayerID && r.SeatOf(target) >= 0)
				s.Game.Push(target, "206", new SFSObject());
		}

		/// <summary>INVITE_GET_USERS: the players on the master server at no table who could sit at the asker's ("59":
		/// only its friends), "11" their ids, each under its id: "5", "7" nickname, "8" gender, "9" experience, "10" level.</summary>
		static void Invitable(Server s, SfsClient c, bool friends)
		{
			World w = s.World;
			Player me = w.Players[c.PlayerID];
			Room r;
			List<int> ids = new List<int>();
			SFSObject o = new SFSObject();
			if (w.Rooms.TryGetValue(me.RoomKey, out r))
				foreach (Player p in w.Players.Values)
					if (p.RoomKey == -1 && s.Master.IsOnline(p.PlayerID) && p != me && (!friends || me.Friends.Contains(p.PlayerID)) && w.CannotSit(p, r) == null)
					{
						SFSObject u = new SFSObject();
						u.PutInt("5", p.PlayerID);
						u.PutUtfString("7", p.Nickname);
						u.PutInt("8", p.Gender);
						u.PutInt("9", p.PlayerEXP);
						u.PutInt("10", World.Level(p.PlayerEXP));
						o.PutSFSObject(p.PlayerID.ToString(), u);
						ids.Add(p.PlayerID);
					}
			o.PutIntArray("11", ids.ToArray());
			c.Send("172", o);
		}

		/// <summary>INVITE_TO_GAME: tells the invited player, when it is on the master server, of the inviter's table
		/// ("50" on "6", "51" base bet, "52" mission, "53" winner only, "55" hidden) and the inviter ("5", "7", "8", "17"
		/// a friend; "71"/"70" for tournament rooms); the inviter hears when it is not ("174" with an error).</summary>
		public static void Invite(Server s, Player from, int to)
		{
			Room r;
			if (!s.World.Rooms.TryGetValue(from.RoomKey, out r))
				return;
			SFSObject o = new SFSObject();
			o.PutInt("5", from.PlayerID);
			o.PutInt("8", from.Gender);
			o.PutUtfString("7", from.Nickname);
			LobbyCommands.RoomToEnter(s, o, r);
			o.PutLong("51", r.BaseBet);
			o.PutBool("52", r.Mission);
			o.PutBool("53", r.WinnerOnly);
			o.PutBool("55", r.Hidden);
			o.PutBool("17", from.Friends.Contains(to));
			o.PutBool("71", r.Round > 0);
			o.PutInt("70", Math.Max(r.Round - 1, 0));
			if (!s.Master.Push(to, "174", o))
				s.Master.Push(from.PlayerID, "174", LobbyCommands.Error("E711", "This player is not online any more."));
		}
	}
}
