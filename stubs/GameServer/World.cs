// Part of the game-server stand-in: the players and their state, kept in memory behind one lock (World.Lock).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>One account. Its public members, named as in the client's UserProfileData, are its profile JSON.
	/// Each part of the server adds the state it keeps in a partial of its own, with [JsonIgnore].</summary>
	public partial class Player
	{
		public int PlayerID;
		public string LoginID;
		public string LoginType;			// "Guest", "Email", "Facebook" or "Google"
		public string Nickname;
		public string PersonalMessage = "";
		public int Gender;					// 0 male, 1 female
		public long InHandMoney;
		public long BankMoney;
		public int PlayerEXP;
		public int ActiveGirl;				// 0: none
		public long ExpiryDate;				// the active girl's expiry, seconds since 1970
		public int WinCount;
		public int TotalMatchPlayed;
		public int HighestJackpot;
		public int TournamentWinCount;
		public int TotalTournamentPlay;
		public int DailySpinUsage;
		public int TournamentRound;
		public string RegistrationTime;		// "yyyy-MM-dd HH:mm:ss"
		public string LastLogin;
		public int FreeNickname = 1;		// 1: the next nickname change is free
		public bool isVip;
		public int TotalFriend { get { return Friends.Count; } }

		[JsonIgnore] public string Password;
		[JsonIgnore] public string Session;	// issued by each HTTP login; the SmartFox servers take it as the password
		[JsonIgnore] public long Diamonds = World.StartDiamonds;
		[JsonIgnore] public int RoomKey = -1;	// the game room the player sits in, -1 for none
		[JsonIgnore] public readonly HashSet<int> Friends = new HashSet<int>();
		[JsonIgnore] public readonly Dictionary<int, string> Buffs = new Dictionary<int, string>();	// buff id -> expiry time
		[JsonIgnore] public readonly Dictionary<int, int> Properties = new Dictionary<int, int>();	// PropertyID -> quantity owned
		[JsonIgnore] public readonly Dictionary<int, long> Girls = new Dictionary<int, long>();		// GirlID -> expiry, seconds since 1970
		[JsonIgnore] public readonly List<Gift> Gifts = new List<Gift>();							// the gift box

		public JObject Profile()
		{
			return JObject.FromObject(this);
		}

		/// <summary>n more (or, negative, fewer) of a property; none left is not owned.</summary>
		public void AddProperty(int id, int n)
		{
			int owned;
			Properties.TryGetValue(id, out owned);
			if (owned + n > 0)
				Properties[id] = owned + n;
			else
				Properties.Remove(id);
		}
	}

	/// <summary>A gift waiting in a player's gift box: coins (GiftType 0) or a property (1, Value = PropertyID),
	/// from a player or, with SenderID 0, from the game (then ExtraMessage {Type, ID, Message} says why).</summary>
	public class Gift
	{
		public int GiftID;
		public int SenderID;
		public int GiftType;
		public int Value;
		public string SendTime;
		public JObject ExtraMessage;
	}

	public partial class World
	{
		// A new guest holds ten minimum bets (the client's CapsaUtilities.MINIMUM_BET is 10 000).
		public const long GuestStartCoins = 100000;
		// Paid on registering a guest into a normal, Facebook or Google account (SignupBonus N, F, G).
		public const long SignupBonusNormal = 50000;
		public const long SignupBonusFacebook = 100000;
		public const long SignupBonusGoogle = 100000;

		public readonly object Lock = new object();
		public readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();

		public static string Now()
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}

		static string Token(int length)
		{
			return Guid.NewGuid().ToString("N").Substring(0, length);
		}

		/// <summary>A guest with a generated LoginID and password and a unique nickname "Guest" + id.</summary>
		public Player CreateGuest()
		{
			Player p = new Player { PlayerID = Players.Count + 1, LoginType = "Guest", RegistrationTime = Now(), InHandMoney = GuestStartCoins };
			p.Nickname = "Guest" + p.PlayerID;
			for (int n = 2; FindNickname(p.Nickname) != null; n++)
				p.Nickname = "Guest" + p.PlayerID + "_" + n;
			do
				p.LoginID = "guest" + Token(8);
			while (FindLogin(p.LoginID) != null);
			p.Password = Token(12);
			Players.Add(p.PlayerID, p);
			return p;
		}

		public Player FindLogin(string loginID)
		{
			foreach (Player p in Players.Values)
				if (p.LoginID == loginID)
					return p;
			return null;
		}

		public Player FindNickname(string nickname)
		{
			foreach (Player p in Players.Values)
				if (string.Equals(p.Nickname, nickname, StringComparison.OrdinalIgnoreCase))
					return p;
			return null;
		}

		/// <summary>A new session replaces the player's old one.</summary>
		public string StartSession(Player p)
		{
			p.LastLogin = Now();
			return p.Session = Token(32);
		}

		public Player BySession(int playerID, string session)
		{
			Player p;
			return session != null && Players.TryGetValue(playerID, out p) && p.Session == session ? p : null;
		}
	}
}
