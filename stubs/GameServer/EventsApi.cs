// Part of the game-server stand-in: the main menu's events and the operator's announcements. HTTP actions, each
// named as the client's ServerManager method that sends it:
//   RequestSpecialEventNumbers {} -> {"DailySpinLeft", "DailySpinTotal", "DailySpinDay", "TotalGift", "TotalFriendRequest",
//     "TotalNewMessage", "BankruptFreeCharge", "BankruptSpecialOffer", "SpecialOfferTimeLeft", "BuffJumpTimeLeft",
//     "BuffJokerTimeLeft", "BuffSuperAdminTimeLeft"} (times in seconds)
//   RequestDailySpinResult {} -> {"DailySpinLeft", "RewardType": 0 (coins), "RewardValue", "RewardIndex"}: a prize drawn
//     at random from today's DailySpin list (Assets/Resources/JSON Data/PreData/PrizeList0<day + 1>.txt) and credited;
//     E601 when no spin is left today
//   ClaimBankrupt {} -> {"InHandMoney"}: the free coins credited; E071 when not bankrupt, E072 when today's are taken
//   Announce {"Text": t} (the operator's, no session) -> {"Players": n}: t goes to every player on the master server as
//     a SmartFox admin message; "[MAINTENANCE] notice" also makes notice the maintenance message the clients then fetch.
// Rules: DailySpins spins a day, the day's prize list being the day number mod 3. Bankrupt: fewer coins in hand than
// the client's minimum bet. A bankrupt player may take FreeCoins once a day; once they are taken, while still bankrupt,
// the day's limited offer runs for OfferTime from when it is first offered.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Player
	{
		[JsonIgnore] public DateTime SpinDay;		// the day DailySpinUsage counts the spins of
		[JsonIgnore] public DateTime FreeCoinsDay;	// the day free coins were last taken
		[JsonIgnore] public DateTime OfferStart;	// when the last limited offer began
		[JsonIgnore] public string PushKey;			// the push-registration id sent with the last login

		internal Player TakePushKey(JObject login)
		{
			PushKey = (string)login["PushKey"];
			return this;
		}
	}

	public partial class World
	{
		public const int DailySpins = 2;
		public const long MinimumBet = 10000;		// the client's CapsaUtilities.MINIMUM_BET
		public const long FreeCoins = 50000;
		public static readonly TimeSpan OfferTime = TimeSpan.FromHours(1);
		// Buff ids as the client's CapsaUtilities.PLAYER_BUFF_INDEX names them.
		public const int BuffJump = 11, BuffJoker = 12, BuffSuperAdmin = 13;

		public string MaintenanceNotice;			// the announced maintenance message
	}

	static class EventsApi
	{
		static readonly Random random = new Random();
		static List<JArray> prizeLists;

		public static void Register(Server server)
		{
			server.Actions["RequestSpecialEventNumbers"] = (d, r) => Numbers(server.Http.Auth(d));
			server.Actions["RequestDailySpinResult"] = (d, r) => Spin(server.Http.Auth(d));
			server.Actions["ClaimBankrupt"] = (d, r) => Claim(server.Http.Auth(d));
			server.Actions["Announce"] = (d, r) => Announce(server, (string)d["Text"]);
		}

		static int SpinsLeft(Player p)
		{
			if (p.SpinDay != DateTime.Today)
			{
				p.SpinDay = DateTime.Today;
				p.DailySpinUsage = 0;
			}
			return World.DailySpins - p.DailySpinUsage;
		}

		static int SpinListDay()
		{
			return DateOnly.FromDateTime(DateTime.Today).DayNumber % 3;
		}

		static int BuffLeft(Player p, int buff, DateTime now)
		{
			string value;
			DateTime end;
			return p.Buffs.TryGetValue(buff, out value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out end) && end > now
				? (int)(end - now).TotalSeconds : 0;
		}

		static JObject Numbers(Player p)
		{
			DateTime now = DateTime.Now;
			bool bankrupt = p.InHandMoney < World.MinimumBet;
			bool freeCoins = bankrupt && p.FreeCoinsDay != DateTime.Today;
			if (bankrupt && !freeCoins && p.OfferStart.Date != DateTime.Today)
				p.OfferStart = now;
			int offerLeft = bankrupt && !freeCoins ? Math.Max(0, (int)(p.OfferStart + World.OfferTime - now).TotalSeconds) : 0;
			return new JObject
			{
				["DailySpinLeft"] = SpinsLeft(p),
				["DailySpinTotal"] = World.DailySpins,
				["DailySpinDay"] = SpinListDay(),
				["TotalGift"] = p.Gifts.Count,
				["TotalFriendRequest"] = p.FriendRequests.Count,
				["TotalNewMessage"] = p.UnreadMessages,
				["BankruptFreeCharge"] = freeCoins,
				["BankruptSpecialOffer"] = offerLeft > 0,
				["SpecialOfferTimeLeft"] = offerLeft,
				["BuffJumpTimeLeft"] = BuffLeft(p, World.BuffJump, now),
				["BuffJokerTimeLeft"] = BuffLeft(p, World.BuffJoker, now),
				["BuffSuperAdminTimeLeft"] = BuffLeft(p, World.BuffSuperAdmin, now),
			};
		}

		static JObject Spin(Player p)
		{
			if (SpinsLeft(p) <= 0)
				throw new ApiError("E601", "You have no daily spins left. Come back tomorrow.");
			JArray list = Prizes()[SpinListDay()];
			int index = random.Next(list.Count);
			long value = (long)list[index]["value"];
			p.DailySpinUsage++;
			p.InHandMoney += value;
			return new JObject { ["DailySpinLeft"] = SpinsLeft(p), ["RewardType"] = 0, ["RewardValue"] = value, ["RewardIndex"] = index };
		}

		/// <summary>The three DailySpin PreData tables the client shows.</summary>
		static List<JArray> Prizes()
		{
			if (prizeLists == null)
			{
				List<JArray> lists = new List<JArray>();
				for (int i = 1; i <= 3; i++)
					lists.Add(StoreApi.Table("PrizeList0" + i));
				prizeLists = lists;
			}
			return prizeLists;
		}

		static JObject Claim(Player p)
		{
			if (p.InHandMoney >= World.MinimumBet)
				throw new ApiError("E071", "Free coins are only for players with fewer than 10,000 coins.");
			if (p.FreeCoinsDay == DateTime.Today)
				throw new ApiError("E072", "You have taken today's free coins. Come back tomorrow.");
			p.FreeCoinsDay = DateTime.Today;
			p.InHandMoney += World.FreeCoins;
			return new JObject { ["InHandMoney"] = p.InHandMoney };
		}

		static JObject Announce(Server server, string text)
		{
			if (string.IsNullOrEmpty(text))
				throw new ApiError("E003", "The request could not be read.");
			if (text.StartsWith("[MAINTENANCE]"))
				server.World.MaintenanceNotice = text.Substring(13).Trim();
			return new JObject { ["Players"] = server.Master.AdminMessage(text) };
		}
	}
}
