// Part of the game-server stand-in: the lobby. On the master server: create a room ("30"), quick play ("31"), search
// ("37", then "29" pushes of room changes until "49"); on the game server: join a room by key ("33", answered with the
// room information "154"); a disconnect leaves the room. Errors are {"998": code, "999": [text per language]}.
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public static class LobbyCommands
	{
		public static void Register(Server server)
		{
			server.Master.Commands["30"] = (c, p) => CreateRoom(server, c, p);
			server.Master.Commands["31"] = (c, p) => QuickPlay(server, c);
			server.Master.Commands["37"] = (c, p) => FindRooms(server, c, p);
			server.Master.Commands["49"] = (c, p) => server.World.RoomWatchers.Remove(c.PlayerID);
			server.Game.Commands["33"] = (c, p) => Join(server, c, p.GetInt("50"));
			server.Game.Disconnected += c => Disconnected(server, c);
		}

		public static SFSObject Error(string code, string text)
		{
			SFSObject o = new SFSObject();
			o.PutUtfString("998", code);
			o.PutUtfStringArray("999", Translations.Of(text).ToObject<string[]>());
			return o;
		}

		/// <summary>The room to enter: "50" its key, "6" the game server.</summary>
		internal static SFSObject RoomToEnter(Server server, SFSObject o, Room r)
		{
			o.PutInt("50", r.Key);
			o.PutUtfString("6", server.Game.Address);
			return o;
		}

		/// <summary>A player who already sits in a room is sent back to it: E701 with the room to enter.</summary>
		internal static bool InRoom(Server server, SfsClient c, string cmd)
		{
			Player player = server.World.Players[c.PlayerID];
			if (player.RoomKey != -1)
				c.Send(cmd, RoomToEnter(server, Error("E701", "You are still in a game. Go back to your room?"), server.World.Rooms[player.RoomKey]));
			return player.RoomKey != -1;
		}

		/// <summary>Seats the player in r, a new room when it has no key yet, if it may sit there; answers cmd.</summary>
		static void Enter(Server server, SfsClient c, string cmd, Room r)
		{
			Player player = server.World.Players[c.PlayerID];
			string[] error = server.World.CannotSit(player, r);
			if (error != null)
			{
				c.Send(cmd, Error(error[0], error[1]));
				return;
			}
			if (r.Key == 0)
				server.World.AddRoom(r);
			server.World.Sit(player, r);
			Changed(server, r);
			c.Send(cmd, RoomToEnter(server, new SFSObject(), r));
		}

		/// <summary>CREATE_ROOM: a new room with the options the request carries, its creator seated.</summary>
		static void CreateRoom(Server server, SfsClient c, ISFSObject p)
		{
			if (!InRoom(server, c, "30"))
				Enter(server, c, "30", new Room { BaseBet = p.GetLong("51"), Mission = p.GetBool("52"), WinnerOnly = p.GetBool("53"), Hidden = p.GetBool("55"),
					ExtraRule = p.GetBool("61"), MaxPlayers = p.GetInt("62") == 3 ? 3 : 4, Vip = p.GetBool("63"), Fast = p.GetBool("64") });
		}

		/// <summary>QUICK_PLAY: a seat in the open room with the most players that the player can sit in, or else a new
		/// room at the highest stake of 1/20 of its coins, with the instant create's options.</summary>
		static void QuickPlay(Server server, SfsClient c)
		{
			if (InRoom(server, c, "31"))
				return;
			World w = server.World;
			Player player = w.Players[c.PlayerID];
			Room best = null;
			foreach (Room r in w.Rooms.Values)
				if (r.Round == 0 && !r.Hidden && !r.Vip && w.CannotSit(player, r) == null && (best == null || r.Count(true) > best.Count(true)))
					best = r;
			if (best == null)
			{
				best = new Room { BaseBet = Room.Stakes[0], Mission = true, ExtraRule = true, Fast = true };
				foreach (long s in Room.Stakes)
					if (s * 20 <= player.InHandMoney)
						best.BaseBet = s;
			}
			Enter(server, c, "31", best);
		}

		/// <summary>FIND_ROOM_WITH_RANGE: "28" the rooms per stake of the bet slider, "67" the VIP rooms per VIP stake,
		/// "34" the keys of up to 20 rooms within the stake range "26"-"27" that pass the filters ("60" mission, "58"
		/// winner only, "65" fast, each -1 for all; "66" -1 all, 0 four seats, 1 three; "63" VIP rooms), each listed under
		/// its key; "17" keeps only rooms where a friend of the player sits. The player then hears of room changes ("29")
		/// until it leaves the scene ("49").</summary>
		static void FindRooms(Server server, SfsClient c, ISFSObject p)
		{
			if (InRoom(server, c, "37"))
				return;
			World w = server.World;
			w.RoomWatchers.Add(c.PlayerID);
			int[] counts = new int[Room.Stakes.Length], vipCounts = new int[Room.VipStakes.Length];
			List<int> keys = new List<int>();
			SFSObject reply = new SFSObject();
			foreach (Room r in w.Rooms.Values)
			{
				if (r.Round > 0)
					continue;
				int i = System.Array.IndexOf(r.Vip ? Room.VipStakes : Room.Stakes, r.BaseBet);
				if (i >= 0)
					(r.Vip ? vipCounts : counts)[i]++;
				if (keys.Count < 20 && r.Vip == p.GetBool("63") && r.BaseBet >= p.GetLong("26") && r.BaseBet <= p.GetLong("27")
					&& Fits(p.GetInt("60"), r.Mission) && Fits(p.GetInt("58"), r.WinnerOnly) && Fits(p.GetInt("65"), r.Fast)
					&& Fits(p.GetInt("66"), r.MaxPlayers == 3) && (!p.GetBool("17") || r.Seats.Any(s => w.Players[c.PlayerID].Friends.Contains(s.PlayerID))))
				{
					keys.Add(r.Key);
					reply.PutSFSObject(r.Key.ToString(), r.LobbyInfo(server.Game.Address));
				}
			}
			reply.PutIntArray("28", counts);
			reply.PutIntArray("67", vipCounts);
			reply.PutIntArray("34", keys.ToArray());
			c.Send("37", reply);
		}

		static bool Fits(int filter, bool value)
		{
			return filter == -1 || filter == 1 == value;
		}

		/// <summary>Tells the players in the find-room scene that the room changed or, when it is gone, was deleted.</summary>
		public static void Changed(Server server, Room r)
		{
			if (r.Round > 0)
				return;
			SFSObject o = new SFSObject();
			o.PutInt("50", r.Key);
			o.PutBool("12", !server.World.Rooms.ContainsKey(r.Key));
			if (server.World.Rooms.ContainsKey(r.Key))
				o.PutSFSObject("154", r.LobbyInfo(server.Game.Address));
			foreach (int id in server.World.RoomWatchers)
				server.Master.Push(id, "29", o);
		}

		/// <summary>One seat as the table shows it, in "154" (under the seat number) and "150" (under "4").</summary>
		public static SFSObject SeatInfo(World w, Seat s)
		{
			SFSObject o = new SFSObject();
			o.PutInt("5", s.PlayerID);
			Player p;
			o.PutLong("3", w.Players.TryGetValue(s.PlayerID, out p) ? p.InHandMoney : 0);
			o.PutUtfString("7", s.Nickname);
			o.PutInt("8", s.Gender);
			o.PutInt("10", s.Level);
			o.PutBool("117", s.Waiting);
			o.PutBool("128", s.Vip);
			o.PutBool("133", s.Admin);
			o.PutInt("177", s.Decoration);
			return o;
		}

		/// <summary>ROOM_INFORMATION for a player sitting in r: the options, the time, and every seat; "123" tells a player
		/// coming back into a game still being played (it then asks for "163").</summary>
		public static SFSObject RoomInformation(World w, Room r, bool back)
		{
			SFSObject o = new SFSObject();
			o.PutLong("25", w.Clock());
			r.PutOptions(o);
			o.PutBool("123", back);
			for (int i = 0; i < r.MaxPlayers; i++)
				o.PutSFSObject(i.ToString(), SeatInfo(w, r.Seats[i]));
			TableCommands.Describe(o, r);
			return o;
		}

		/// <summary>JOIN_ROOM on the game server: the player takes the seat kept for it (created, quick play, a game
		/// left while it was played) or sits down if it may; it gets "154", the others "150".</summary>
		static void Join(Server server, SfsClient c, int key)
		{
			World w = server.World;
			Player player = w.Players[c.PlayerID];
			Room r;
			string[] error = null;
			if (!w.Rooms.TryGetValue(key, out r))
				error = new[] { "E702", "This room is closed." };
			else if (player.RoomKey != -1 && player.RoomKey != key)
				error = new[] { "E701", "You are still in a game in another room." };
			else if (r.SeatOf(player.PlayerID) == -1)
				error = w.CannotSit(player, r);
			if (error != null)
			{
				c.Send("33", Error(error[0], error[1]));
				return;
			}
			int seat = r.SeatOf(player.PlayerID);
			bool back = seat != -1 && r.Playing && !r.Seats[seat].Waiting;
			if (seat == -1)
				seat = w.Sit(player, r);
			c.Send("154", RoomInformation(w, r, back));
			Entered(server, r, seat);
			Changed(server, r);
		}

		/// <summary>USER_ENTER_ROOM ("150") to the others at the table: the seat ("4"), its number and whether it waits.</summary>
		internal static void Entered(Server server, Room r, int seat)
		{
			SFSObject enter = new SFSObject();
			enter.PutSFSObject("4", SeatInfo(server.World, r.Seats[seat]));
			enter.PutInt("115", seat);
			enter.PutBool("117", r.Seats[seat].Waiting);
			TableCommands.ToAll(server, r, "150", enter, r.Seats[seat].PlayerID);
		}

		/// <summary>A player gone from the game server leaves its room, unless it is playing the game under way: then its
		/// seat is kept for it to come back (CHECK_IS_IN_GAME_ROOM after its next login).</summary>
		static void Disconnected(Server server, SfsClient c)
		{
			Player player = server.World.Players[c.PlayerID];
			Room r;
			if (server.World.Rooms.TryGetValue(player.RoomKey, out r) && !(r.Playing && !r.Seats[r.SeatOf(player.PlayerID)].Waiting))
				Leave(server, r, r.SeatOf(player.PlayerID));
		}

		/// <summary>Frees the seat and tells the others ("151"); a room with no player left goes away.</summary>
		public static void Leave(Server server, Room r, int seat)
		{
			Seat s = r.Seats[seat];
			Player player;
			if (server.World.Players.TryGetValue(s.PlayerID, out player))
				player.RoomKey = -1;
			r.Seats[seat] = new Seat();
			SFSObject left = new SFSObject();
			left.PutInt("5", s.PlayerID);
			left.PutInt("115", seat);
			TableCommands.ToAll(server, r, "151", left);
			if (r.Count(false) == 0)
			{
				server.World.Rooms.Remove(r.Key);
				foreach (Seat o in r.Seats)
					if (o.Bot)
						server.World.Players[o.PlayerID].RoomKey = -1;
			}
			Changed(server, r);
			TableCommands.Left(server, r);
		}
	}
}
