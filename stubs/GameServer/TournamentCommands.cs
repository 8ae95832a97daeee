// Part of the game-server stand-in: the tournament. On the master server its state ("75") and a table for a round
// ("48"); on the game server the fee ("207") and the result at that table. Three rounds, each one game at a table of
// four that the bots fill: round 1 costs 100,000 and its winner gets 400,000, round 2 300,000 and 1,200,000; the final
// costs 400,000 and pays 8,000,000, 1,000,000, 500,000 and 200,000 by rank. A round won opens the next; a round lost,
// and the final, start again from round 1. The VIP pass (buff 15) starts from round 2 and enters rounds 1 and 2 free.
using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Room
	{
		public int Round;	// a tournament round's table: 1-3; 0 for none

		/// <summary>How many seats the bots fill up to: a tournament table's all, an open room's all but one.</summary>
		internal int BotSeats { get { return Round > 0 ? MaxPlayers : MaxPlayers - 1; } }
	}

	public static class TournamentCommands
	{
		public static readonly long[] Fees = { 100000, 300000, 400000 };
		static readonly long[][] Prizes = { new long[] { 400000, 0, 0, 0 }, new long[] { 1200000, 0, 0, 0 }, new long[] { 8000000, 1000000, 500000, 200000 } };
		const int Pass = 15;

		public static void Register(Server server)
		{
			server.Master.Commands["75"] = (c, p) => Info(server, c);
			server.Master.Commands["48"] = (c, p) => Play(server, c, p.GetInt("70"));
			// The seat taken with "48" becomes the player's room as it joins: the last round's table may still be letting
			// its connection go, and that connection's end leaves the player's room.
			Action<SfsClient, ISFSObject> join = server.Game.Commands["33"];
			server.Game.Commands["33"] = (c, p) =>
			{
				Player player = server.World.Players[c.PlayerID];
				Room r;
				if (player.RoomKey == -1 && server.World.Rooms.TryGetValue(p.GetInt("50"), out r) && r.Round > 0 && r.SeatOf(c.PlayerID) != -1)
					player.RoomKey = r.Key;
				join(c, p);
			};
		}

		/// <summary>The round (from 0) p may enter: its TournamentRound, at least round 2 with the pass.</summary>
		static int Open(Player p)
		{
			return p.Buffs.ContainsKey(Pass) ? Math.Max(p.TournamentRound, 1) : p.TournamentRound;
		}

		static long Fee(Player p, int round)
		{
			return round < 3 && p.Buffs.ContainsKey(Pass) ? 0 : Fees[round - 1];
		}

		/// <summary>TOURNAMENT_INFO: "74" the players at each round's tables, "70" the player's round, "73" its pass.</summary>
		static void Info(Server s, SfsClient c)
		{
			Player p = s.World.Players[c.PlayerID];
			SFSObject o = new SFSObject();
			o.PutIntArray("74", Enumerable.Range(1, 3).Select(k => s.World.Rooms.Values.Where(r => r.Round == k).Sum(r => r.Count(false))).ToArray());
			o.PutInt("70", p.TournamentRound);
			o.PutBool("73", p.Buffs.ContainsKey(Pass));
			c.Send("75", o);
		}

		/// <summary>PLAY_TOURNAMENT ("70" the round, from 1): a seat at a new table of that round ("50" on "6"), for a
		/// signed-up player at the round open to it with the fee in hand; E701 back to the table it still sits at.</summary>
		static void Play(Server s, SfsClient c, int round)
		{
			World w = s.World;
			Player p = w.Players[c.PlayerID];
			if (LobbyCommands.InRoom(s, c, "48"))
				return;
			string[] error = p.LoginType == "Guest" ? new[] { "E721", "Sign up to play the tournament." }
				: round != Open(p) + 1 ? new[] { "E722", "This round of the tournament is not open to you." }
				: p.InHandMoney < Fee(p, round) ? new[] { "E723", "You don't have enough coins to enter the tournament." } : null;
			if (error != null)
			{
				c.Send("48", LobbyCommands.Error(error[0], error[1]));
				return;
			}
			Room r = w.AddRoom(new Room { Round = round, BaseBet = Fees[round - 1] });
			w.Sit(p, r);
			p.RoomKey = -1;
			c.Send("48", LobbyCommands.RoomToEnter(s, new SFSObject(), r));
		}

		/// <summary>As a round's game starts each seated player pays the fee; COLLECT_TOURNAMENT_FEE tells all the coins
		/// left ("0"-"3": "5" the player, "3" its coins).</summary>
		public static void CollectFee(Server s, Room r)
		{
			SFSObject o = new SFSObject();
			for (int i = 0; i < 4; i++)
			{
				Player p;
				SFSObject seat = new SFSObject();
				seat.PutInt("5", r.Seats[i].PlayerID);
				if (s.World.Players.TryGetValue(r.Seats[i].PlayerID, out p))
					p.InHandMoney -= Fee(p, r.Round);
				seat.PutLong("3", p == null ? 0 : p.InHandMoney);
				o.PutSFSObject(i.ToString(), seat);
			}
			TableCommands.ToAll(s, r, "207", o);
		}

		/// <summary>What each seat wins by its rank (order: the seats from the winner on).</summary>
		public static long[] Prize(Room r, List<int> order)
		{
			long[] won = new long[4];
			for (int k = 0; k < order.Count; k++)
				won[order[k]] = Prizes[r.Round - 1][k];
			return won;
		}

		/// <summary>A player's tournament record at a round's result (rank 0: the winner): 1st in the final is a
		/// tournament won; a round won opens the next, any other result starts again from round 1.</summary>
		public static void Record(Player p, Room r, int rank)
		{
			p.TotalTournamentPlay++;
			p.TournamentWinCount += r.Round == 3 && rank == 0 ? 1 : 0;
			p.TournamentRound = rank == 0 ? r.Round % 3 : 0;
		}

		/// <summary>A round's table ends with its game: everyone stands up and it goes away.</summary>
		public static void End(Server s, Room r)
		{
			foreach (Seat seat in r.Seats)
				if (!seat.IsEmpty && s.World.Players[seat.PlayerID].RoomKey == r.Key)
					s.World.Players[seat.PlayerID].RoomKey = -1;
			s.World.Rooms.Remove(r.Key);
		}
	}
}
