// Part of the game-server stand-in: the profile. The achievements earned against the client's AchievementData table
// (with their rewards), the properties, nickname, introduction, picture and VIP girl, coin transfers and reports.
// HTTP actions (besides the player's PlayerID and Session):
//   GetPlayerPropertyData {TargetID} -> {Total, Data [{PropertyID, Quantity}]}     GetUserPropertyList -> {Total, Data [{PropertyID}]}
//   GetPlayerAchievement {TargetID} -> {Total, Data [{AchievementID, CompletionTime}]}
//   ChangeNickname {Nickname} (free once, then 100 000 coins), ChangePersonalMessage {PersonalMessage} -> the profile
//   UploadProfilePicture {Picture: the image file in base64} -> {IsSucess}; GET /images/<PlayerID>.jpg serves it (404 for none)
//   GetMyGirlList -> {Data [{GirlID, ExpiryDate: "yyyy-MM-dd HH:mm"}]}   ChangeActiveGirl {GirlID} -> {ActiveGirl, ExpiryDate}
//   SellProperty {PropertyID} -> {InHandMoney}   SendReport {TargetID, Nickname, ReportType} -> {IsSucess}
// Master command "47" {5 target, 3 coins}: at most 30% of the sender's coins, into the target's gift box; "47" answers
// "3" the sender's coins, or "998"/"999" an error.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Player
	{
		[JsonIgnore] public byte[] Picture;
		[JsonIgnore] public readonly Dictionary<int, string> Achievements = new Dictionary<int, string>();	// AchievementID -> time earned
		// What achievements 4-7 and 10 count (the record's other counts are the profile's): the rounds add to the first four.
		[JsonIgnore] public int DragonWins, RoyalFlushes, FourOfAKinds, MissionsDone, GiftsSent;
	}

	public partial class World
	{
		public const long NicknamePrice = 100000;
		public readonly List<JObject> Reports = new List<JObject>();

		/// <summary>Grants, once each, every achievement of AchievementData whose count the player has reached; its rewards
		/// go to the gift box from the game. Called wherever the record changes.</summary>
		public void CheckAchievements(Player p)
		{
			// By AchievementID, what each counts (the client's ACHIEVEMENT texts DESC_0 to DESC_11).
			long[] count = { p.WinCount, p.WinCount, p.WinCount, p.TotalMatchPlayed, p.DragonWins, p.RoyalFlushes, p.FourOfAKinds,
				p.MissionsDone, p.TournamentWinCount, p.Friends.Count, p.GiftsSent, p.InHandMoney };
			foreach (JObject a in StoreApi.Table("AchievementData"))
			{
				int id = (int)a["AchievementID"];
				if (p.Achievements.ContainsKey(id) || count[id] < (long)a["AchievementValue"])
					continue;
				p.Achievements[id] = Now();
				foreach (JObject r in a["Rewards"])
					AddGift(p, 0, (string)r["RewardType"] == "Money" ? 0 : 1, (int)r["RewardValue"], new JObject { ["Type"] = 0, ["ID"] = id, ["Message"] = "Achievement reward" });
			}
		}

		/// <summary>A gift in the player's gift box, with an id no waiting gift has.</summary>
		public void AddGift(Player to, int senderID, int giftType, int value, JObject extraMessage)
		{
			int last = 0;
			foreach (Player q in Players.Values)
				foreach (Gift g in q.Gifts)
					last = Math.Max(last, g.GiftID);
			to.Gifts.Add(new Gift { GiftID = last + 1, SenderID = senderID, GiftType = giftType, Value = value, SendTime = Now(), ExtraMessage = extraMessage });
		}
	}

	static class ProfileApi
	{
		public static void Register(Server server)
		{
			World w = server.World;
			Func<JObject, Player> auth = d => server.Http.Auth(d);
			server.Actions["GetPlayerPropertyData"] = (d, r) => {
				auth(d);
				JArray list = new JArray();
				foreach (KeyValuePair<int, int> q in HttpApi.Other(w, (int)d["TargetID"]).Properties)
					list.Add(new JObject { ["PropertyID"] = q.Key, ["Quantity"] = q.Value });
				return HttpApi.List(list);
			};
			server.Actions["GetUserPropertyList"] = (d, r) => {
				JArray list = new JArray();
				foreach (int id in auth(d).Properties.Keys)
					list.Add(new JObject { ["PropertyID"] = id });
				return HttpApi.List(list);
			};
			server.Actions["GetPlayerAchievement"] = (d, r) => {
				auth(d);
				Player q = HttpApi.Other(w, (int)d["TargetID"]);
				w.CheckAchievements(q);
				JArray list = new JArray();
				foreach (KeyValuePair<int, string> a in q.Achievements)
					list.Add(new JObject { ["AchievementID"] = a.Key, ["CompletionTime"] = a.Value });
				return HttpApi.List(list);
			};
			server.Actions["ChangeNickname"] = (d, r) => ChangeNickname(w, auth(d), (string)d["Nickname"]);
			server.Actions["ChangePersonalMessage"] = (d, r) => {
				Player p = auth(d);
				string text = (string)d["PersonalMessage"] ?? "";
				if (text.Length > 75)
					throw new ApiError("E304", "Your introduction can have at most 75 characters.");
				p.PersonalMessage = text;
				return p.Profile();
			};
			server.Actions["UploadProfilePicture"] = (d, r) => {
				auth(d).Picture = Convert.FromBase64String((string)d["Picture"]);
				return HttpApi.Done(true);
			};
			server.Actions["GetMyGirlList"] = (d, r) => {
				JArray list = new JArray();
				foreach (KeyValuePair<int, long> g in auth(d).Girls)
					if (g.Value > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
						list.Add(new JObject { ["GirlID"] = g.Key, ["ExpiryDate"] = DateTimeOffset.FromUnixTimeSeconds(g.Value).LocalDateTime.ToString("yyyy-MM-dd HH:mm") });
				return new JObject { ["Data"] = list };
			};
			server.Actions["ChangeActiveGirl"] = (d, r) => {
				Player p = auth(d);
				int id = (int)d["GirlID"];
				long expiry;
				if (!p.Girls.TryGetValue(id, out expiry) || expiry <= DateTimeOffset.UtcNow.ToUnixTimeSeconds())
					throw new ApiError("E306", "You don't have this girl.");
				p.ActiveGirl = id;
				p.ExpiryDate = expiry;
				return new JObject { ["ActiveGirl"] = id, ["ExpiryDate"] = expiry };
			};
			server.Actions["SellProperty"] = (d, r) => SellProperty(w, auth(d), (int)d["PropertyID"]);
			server.Actions["SendReport"] = (d, r) => {
				Player p = auth(d), q = HttpApi.Other(w, (int)d["TargetID"]);
				w.Reports.Add(new JObject { ["ReporterID"] = p.PlayerID, ["TargetID"] = q.PlayerID, ["Nickname"] = d["Nickname"], ["ReportType"] = d["ReportType"], ["Time"] = World.Now() });
				return HttpApi.Done(true);
			};
			server.Master.Commands["47"] = (c, p) => c.Send("47", SendCoins(w, w.Players[c.PlayerID], p.GetInt("5"), p.GetLong("3")));
		}

		/// <summary>6 to 16 characters, no other player's and not the player's own; the first change is free, each later one
		/// costs NicknamePrice.</summary>
		static JObject ChangeNickname(World w, Player p, string nickname)
		{
			if (nickname == null || nickname.Length < 6 || nickname.Length > 16)
				throw new ApiError("E305", "Your nickname needs 6 to 16 characters.");
			Player owner = w.FindNickname(nickname);
			if (owner != null && owner != p)
				throw new ApiError("E302", "This nickname is already taken.");
			if (nickname == p.Nickname)
				throw new ApiError("E307", "This is already your nickname.");
			if (p.FreeNickname == 0 && p.InHandMoney < World.NicknamePrice)
				throw new ApiError("E303", "You need 100,000 coins to change your nickname.");
			if (p.FreeNickname == 0)
				p.InHandMoney -= World.NicknamePrice;
			p.FreeNickname = 0;
			p.Nickname = nickname;
			return p.Profile();
		}

		/// <summary>One of the property, for the price the client shows (CapsaUtilities.CalculatePropertySellPrice).</summary>
		static JObject SellProperty(World w, Player p, int id)
		{
			int owned;
			if (!p.Properties.TryGetValue(id, out owned))
				throw new ApiError("E064", "You don't own this property.");
			JObject row = StoreApi.Row("PropertyData", "PropertyID", id);
			int price = (int)row["Price"];
			p.InHandMoney += (string)row["PriceType"] == "Cash" ? price * 10000 : price - (int)Math.Floor(0.1f * price);
			p.AddProperty(id, -1);
			w.CheckAchievements(p);
			return new JObject { ["InHandMoney"] = p.InHandMoney };
		}

		static SFSObject SendCoins(World w, Player me, int targetID, long coins)
		{
			Player to;
			if (!w.Players.TryGetValue(targetID, out to) || to == me)
				return LobbyCommands.Error("E802", "The player was not found.");
			if (coins <= 0 || coins > me.InHandMoney * 3 / 10)
				return LobbyCommands.Error("E801", "You can send at most 30% of your coins.");
			me.InHandMoney -= coins;
			w.AddGift(to, me.PlayerID, 0, (int)coins, null);
			me.GiftsSent++;
			w.CheckAchievements(me);
			SFSObject reply = new SFSObject();
			reply.PutLong("3", me.InHandMoney);
			return reply;
		}

		/// <summary>GET /images/&lt;PlayerID&gt;.jpg: the player's picture as uploaded, or 404 when there is none.</summary>
		internal static void Picture(Server server, HttpListenerContext ctx)
		{
			Match m = Regex.Match(ctx.Request.Url.AbsolutePath, @"^/images/(\d+)\.jpg$");
			byte[] picture = null;
			Player p;
			int id;
			lock (server.World.Lock)
				if (m.Success && int.TryParse(m.Groups[1].Value, out id) && server.World.Players.TryGetValue(id, out p))
					picture = p.Picture;
			HttpApi.Reply(ctx, "image/jpeg", picture);
		}
	}
}
