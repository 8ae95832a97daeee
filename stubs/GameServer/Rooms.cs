// Part of the game-server stand-in: the game rooms players open (create, instant create, quick play), each on the
// game server, with its options and four seats. A room goes away when no player is left in it.
using System.Collections.Generic;
using Sfs2X.Entities.Data;

namespace GameServer
{
	/// <summary>One seat: empty (PlayerID -1), a player or a bot, with what the lobby and the table show of it.</summary>
	public partial class Seat
	{
		public int PlayerID = -1;
		public bool Bot;
		public string Nickname = "";
		public int Gender;
		public int Level;
		public bool Vip;
		public bool Admin;
		public bool Waiting;		// sat down during a game: plays from the next one ("117")

		public bool IsEmpty { get { return PlayerID == -1; } }
	}

	/// <summary>A room: its key, its options as CREATE_ROOM carries them, its seats and whether a game is on.</summary>
	public partial class Room
	{
		// The stakes of the lobby's bet slider (index 0-11), and of VIP rooms.
		public static readonly long[] Stakes = { 500, 1000, 3000, 5000, 8000, 10000, 20000, 50000, 100000, 250000, 500000, 1000000 };
		public static readonly long[] VipStakes = { 250000, 500000, 1000000, 5000000 };

		public int Key;
		public long BaseBet;		// "51"
		public bool Mission;		// "52"
		public bool WinnerOnly;		// "53"
		public bool Hidden;			// "55": entered only by invitation
		public bool ExtraRule;		// "61"
		public int MaxPlayers = 4;	// "62": 3 or 4; seats from MaxPlayers on stay empty
		public bool Vip;			// "63": for players with an active girl
		public bool Fast;			// "64"
		public bool Playing;		// "57"
		public readonly Seat[] Seats = { new Seat(), new Seat(), new Seat(), new Seat() };

		public int SeatOf(int playerID)
		{
			for (int i = 0; i < MaxPlayers; i++)
				if (Seats[i].PlayerID == playerID)
					return i;
			return -1;
		}

		public int Count(bool withBots)
		{
			int n = 0;
			for (int i = 0; i < MaxPlayers; i++)
				if (!Seats[i].IsEmpty && (withBots || !Seats[i].Bot))
					n++;
			return n;
		}

		/// <summary>Puts the options as CREATE_ROOM carries them.</summary>
		public void PutOptions(SFSObject o)
		{
			o.PutLong("51", BaseBet);
			o.PutBool("52", Mission);
			o.PutBool("53", WinnerOnly);
			o.PutBool("55", Hidden);
			o.PutBool("61", ExtraRule);
			o.PutInt("62", MaxPlayers);
			o.PutBool("63", Vip);
			o.PutBool("64", Fast);
		}

		/// <summary>The room as the lobby lists it ("37") and pushes it ("29" under "154"); host is the game server.</summary>
		public SFSObject LobbyInfo(string host)
		{
			SFSObject o = new SFSObject();
			o.PutUtfString("6", host);
			PutOptions(o);
			o.PutBool("57", Playing);
			for (int i = 0; i < 4; i++)
			{
				Seat s = Seats[i];
				o.PutInt((103 + i).ToString(), s.PlayerID);
				o.PutUtfString((107 + i).ToString(), s.Nickname);
				o.PutInt((111 + i).ToString(), s.Gender);
				o.PutInt((124 + i).ToString(), s.Level);
				o.PutBool((129 + i).ToString(), s.Vip);
				o.PutBool((134 + i).ToString(), s.Admin);
			}
			return o;
		}
	}

	public partial class World
	{
		public readonly Dictionary<int, Room> Rooms = new Dictionary<int, Room>();
		public readonly HashSet<int> RoomWatchers = new HashSet<int>();	// players in the find-room scene, told of room changes
		int lastRoomKey;

		public Room AddRoom(Room r)
		{
			r.Key = ++lastRoomKey;
			Rooms.Add(r.Key, r);
			return r;
		}

		/// <summary>The client's level for an experience: thresholds start at 0 and 300, each step 17% larger.</summary>
		public static int Level(int exp)
		{
			float step = 300, total = 0;
			int level = 1;
			for (int i = 1; i < 50; i++)
			{
				if (i > 1)
					step += step * 0.17f;
				total += step;
				if (exp < (int)System.Math.Round(total))
					break;
				level++;
			}
			return level;
		}

		/// <summary>Why p cannot sit down in r (an error code and its text), or null: a free seat, a girl for a VIP
		/// room and 20 times the base bet in hand (buff 11 counts the coins double).</summary>
		public string[] CannotSit(Player p, Room r)
		{
			if (r.Count(true) >= r.MaxPlayers)
				return new[] { "E703", "This room is full." };
			if (r.Vip && p.ActiveGirl <= 0)
				return new[] { "E704", "You need a VIP girl to enter VIP rooms." };
			if (p.InHandMoney * (p.Buffs.ContainsKey(11) ? 2 : 1) < r.BaseBet * 20)
				return new[] { "E705", "You don't have enough coins for this room." };
			return null;
		}

		/// <summary>Seats p in r's first free seat; during a game p waits for the next one.</summary>
		public int Sit(Player p, Room r)
		{
			int i = r.SeatOf(-1);
			r.Seats[i] = new Seat { PlayerID = p.PlayerID, Nickname = p.Nickname, Gender = p.Gender, Level = Level(p.PlayerEXP), Vip = p.isVip, Waiting = r.Playing };
			p.RoomKey = r.Key;
			return i;
		}
	}
}
