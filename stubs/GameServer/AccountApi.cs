// Part of the game-server stand-in: the account actions of the HTTP API. Register (ID, password, gender, e-mail),
// LoginWithFacebook and LoginWithGoogle (a provider's account, kept apart from guests and ID accounts by its
// LoginType), and InputReferralCode. A guest who signs up keeps its progress; every sign-up gets its bonus.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Player
	{
		[JsonIgnore] public int ReferredBy;	// the player whose referral code this one entered, 0 for none
	}

	public partial class World
	{
		// Paid to both players when a referral code is entered ("20K" in the client's invite texts).
		public const long ReferralReward = 20000;
		static readonly string[] ReferralMonthCodes = { "AZ", "BX", "CP", "DT", "EW", "FP", "GK", "HU", "IT", "JE", "KS", "LF" };

		/// <summary>The code the client shows as the player's own (CapsaUtilities.playerReferralCode): the
		/// registration month's two letters around the first three digits of PlayerID + 123455.</summary>
		public static string ReferralCode(Player p)
		{
			string id = (p.PlayerID + 123455).ToString();
			string month = ReferralMonthCodes[DateTime.Parse(p.RegistrationTime).Month - 1];
			return month[0] + id.Substring(0, 3) + month[1] + id.Substring(3);
		}
	}

	static class AccountApi
	{
		public static void Register(Server server)
		{
			server.Actions["Register"] = (d, r) => Register(server, d);
			server.Actions["LoginWithFacebook"] = (d, r) => Social(server, d, "Facebook", (string)d["TokenForBusiness"], World.SignupBonusFacebook);
			server.Actions["LoginWithGoogle"] = (d, r) => Social(server, d, "Google", (string)d["GoogleID"], World.SignupBonusGoogle);
			server.Actions["InputReferralCode"] = (d, r) => InputReferralCode(server, d);
		}

		/// <summary>The caller's own account when it is a guest, else a new one, made into a loginType account
		/// with the sign-up bonus.</summary>
		static Player SignUp(Server server, JObject data, string loginType, string loginID, long bonus)
		{
			Player p = server.World.BySession((int?)data["PlayerID"] ?? 0, (string)data["Session"]);
			if (p == null || p.LoginType != "Guest")
				p = server.World.CreateGuest();
			p.LoginType = loginType;
			p.LoginID = loginID;
			p.Password = null;
			p.Gender = (int)data["Gender"];
			p.InHandMoney += bonus;
			return p;
		}

		static JObject Register(Server server, JObject data)
		{
			if (server.World.FindLogin((string)data["LoginID"]) != null)
				throw new ApiError("E201", "This ID is already taken.");
			Player p = SignUp(server, data, "Email", (string)data["LoginID"], World.SignupBonusNormal);
			p.Password = (string)data["Password"];
			return server.Http.LoginReply(p.TakePushKey(data), false);
		}

		/// <summary>Signs in the provider's account with that id, or signs one up.</summary>
		static JObject Social(Server server, JObject data, string loginType, string id, long bonus)
		{
			foreach (Player p in server.World.Players.Values)
				if (p.LoginType == loginType && p.LoginID == id)
					return server.Http.LoginReply(p.TakePushKey(data), false);
			return server.Http.LoginReply(SignUp(server, data, loginType, id, bonus).TakePushKey(data), false);
		}

		/// <summary>Once per player, another player's code: both get the reward. Replies the new InHandMoney.</summary>
		static JObject InputReferralCode(Server server, JObject data)
		{
			Player p = server.Http.Auth(data);
			if (p.ReferredBy != 0)
				throw new ApiError("E502", "You have already entered a referral code.");
			Player owner = null;
			foreach (Player x in server.World.Players.Values)
				if (x != p && World.ReferralCode(x) == (string)data["Code"])
					owner = x;
			if (owner == null)
				throw new ApiError("E501", "This referral code is not valid.");
			p.ReferredBy = owner.PlayerID;
			p.InHandMoney += World.ReferralReward;
			owner.InHandMoney += World.ReferralReward;
			return new JObject { ["InHandMoney"] = p.InHandMoney };
		}
	}
}
