// Part of the game-server stand-in: the store. Buying coins, VIP girls, game items and properties with diamonds or
// coins, priced from the client's own PreData tables; applying a Google Play purchase (other diamond purchases are
// refused); the friend list a gift goes to and giving an owned property; and the diamond-balance page the client's
// DiamondDisplay asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class World
	{
		// What a new account holds: enough to try each kind of store purchase once. More diamonds come only
		// from a Google Play purchase.
		public const long StartDiamonds = 500;
	}

	static class StoreApi
	{
		// Game items grant these buffs (the client's CapsaUtilities.PLAYER_BUFF_INDEX), by the ItemID before "_".
		static readonly Dictionary<string, int> ItemBuffs = new Dictionary<string, int> { ["jump"] = 11, ["joker"] = 12, ["superadmin"] = 13 };

		public static void Register(Server server)
		{
			Func<JObject, Player> auth = d => server.Http.Auth(d);
			server.Actions["BuyCoinUseDiamond"] = (d, r) => BuyCoins(auth(d), (int)d["CoinStoreID"]);
			server.Actions["BuyCapsaGirlUseDiamond"] = (d, r) => BuyGirl(auth(d), (int)d["GirlID"]);
			server.Actions["BuyItemUseDiamond"] = (d, r) => BuyItem(auth(d), (string)d["ItemID"]);
			server.Actions["BuyProperty"] = (d, r) => BuyProperty(server.World, auth(d), d, "Coin");
			server.Actions["BuyPropertyUseDiamond"] = (d, r) => BuyProperty(server.World, auth(d), d, "Cash");
			server.Actions["ApplyGooglePurchase"] = (d, r) => ApplyGooglePurchase(auth(d), (string)d["SKU"]);
			// Diamonds bought outside Google Play, and an App Store receipt: there is no payment behind either here.
			server.Actions["BuyDiamond"] = server.Actions["ApplyIOSPurchase"] = (d, r) => { auth(d); throw new ApiError("E065", "This purchase could not be completed."); };
			server.Actions["ListAllMyFriends"] = (d, r) => ListAllMyFriends(server.World, auth(d));
			server.Actions["SendGiftToFriend"] = (d, r) => SendGiftToFriend(server.World, auth(d), (int)d["TargetPlayerID"], (int)d["ItemID"]);
			server.Pages["/diaGame/1_0/getDiaById.json"] = r => Diamonds(server.World, r);
		}

		/// <summary>Assets/Resources/JSON Data/PreData/&lt;name&gt;.txt, the Assets folder found upward from the
		/// current directory or the program's folder.</summary>
		internal static JArray Table(string name)
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string f = Path.Combine(d.FullName, "Assets", "Resources", "JSON Data", "PreData", name + ".txt");
					if (File.Exists(f))
						return JArray.Parse(File.ReadAllText(f));
				}
			throw new FileNotFoundException("no PreData table " + name);
		}

		internal static JObject Row(string table, string key, JToken value)
		{
			foreach (JObject row in Table(table))
				if (JToken.DeepEquals(row[key], value))
					return row;
			throw new ApiError("E062", "This item is not for sale.");
		}

		static void PayDiamonds(Player p, long price)
		{
			if (p.Diamonds < price)
				throw new ApiError("E060", "You don't have enough diamonds.");
			p.Diamonds -= price;
		}

		static JObject Balance(Player p)
		{
			return new JObject { ["InHandMoney"] = p.InHandMoney, ["Diamonds"] = p.Diamonds };
		}

		/// <summary>The price the store shows: the discount rounded down, computed as the client does.</summary>
		static JObject BuyCoins(Player p, int coinID)
		{
			JObject row = Row("CoinData", "ID", coinID);
			PayDiamonds(p, (long)Math.Floor((int)row["price"] * (1f - ((int)row["discountPercentage"] / 100f))));
			p.InHandMoney += (long)row["coins"];
			return Balance(p);
		}

		/// <summary>The girl's days are added to what is left of her time; her bonus coins are paid at once.
		/// The GirlData rows are in the order of the client's CapsaGirl (None = 0, then 1, 2, ...).</summary>
		static JObject BuyGirl(Player p, int girlID)
		{
			JArray girls = Table("GirlData");
			if (girlID < 1 || girlID >= girls.Count)
				throw new ApiError("E062", "This item is not for sale.");
			JToken row = girls[girlID];
			PayDiamonds(p, (int)row["Price"]);
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			long expiry;
			p.Girls[girlID] = Math.Max(now, p.Girls.TryGetValue(girlID, out expiry) ? expiry : 0) + (int)row["Duration"] * 86400L;
			p.InHandMoney += (int)row["BonusCoin"];
			return Balance(p);
		}

		/// <summary>An item's BonusCoin is its discount in percent; its days extend the buff it grants.</summary>
		static JObject BuyItem(Player p, string itemID)
		{
			JObject row = Row("PropertyData", "ItemID", itemID);
			int buff;
			if (!ItemBuffs.TryGetValue(itemID.Split('_')[0], out buff))
				throw new ApiError("E062", "This item is not for sale.");
			int price = (int)row["Price"], discount = (int)row["BonusCoin"];
			PayDiamonds(p, discount > 0 ? (int)(price - price * (discount / 100f)) : price);
			string expiry;
			DateTime from = p.Buffs.TryGetValue(buff, out expiry) ? DateTime.Parse(expiry) : DateTime.Now;
			p.Buffs[buff] = (from > DateTime.Now ? from : DateTime.Now).AddDays((int)row["UseDay"]).ToString("yyyy-MM-dd HH:mm:ss");
			return Balance(p);
		}

		/// <summary>One of the property for each receiver: the buyer keeps his own, a friend's goes to the friend's
		/// gift box. The buyer pays all and gets the bonus coins.</summary>
		static JObject BuyProperty(World world, Player p, JObject data, string priceType)
		{
			int id = (int)data["PropertyID"];
			JObject row = Row("PropertyData", "PropertyID", id);
			List<int> receivers = data["ReceiverIDs"].ToObject<List<int>>();
			if ((string)row["PriceType"] != priceType || (int)row["Price"] <= 0 || receivers.Count == 0)
				throw new ApiError("E062", "This item is not for sale.");
			foreach (int r in receivers)
				if (r != p.PlayerID && !p.Friends.Contains(r))
					throw new ApiError("E063", "You can only send gifts to your friends.");
			long price = (long)row["Price"] * receivers.Count;
			if (priceType == "Cash")
				PayDiamonds(p, price);
			else if (p.InHandMoney < price)
				throw new ApiError("E061", "You don't have enough coins.");
			else
				p.InHandMoney -= price;
			foreach (int r in receivers)
			{
				if (r == p.PlayerID)
					p.AddProperty(id, 1);
				else
					Give(world, p, world.Players[r], id);
			}
			p.InHandMoney += (long)row["BonusCoin"] * receivers.Count;
			return Balance(p);
		}

		/// <summary>A property gift (GiftType 1) in the receiver's gift box; it counts towards the sender's achievements.</summary>
		static void Give(World world, Player from, Player to, int propertyID)
		{
			world.AddGift(to, from.PlayerID, 1, propertyID, null);
			from.GiftsSent++;
			world.CheckAchievements(from);
		}

		/// <summary>The diamonds of the SKU's pack, and its bonus coins.</summary>
		static JObject ApplyGooglePurchase(Player p, string sku)
		{
			foreach (JObject row in Table("DiamondData"))
				if ((string)row["ID"] == sku)
				{
					p.Diamonds += (int)row["diamonds"];
					p.InHandMoney += (int)row["bonusCoins"];
					return new JObject { ["IsSuccess"] = true, ["Diamonds"] = p.Diamonds };
				}
			return new JObject { ["IsSuccess"] = false };
		}

		static JObject ListAllMyFriends(World world, Player p)
		{
			JArray list = new JArray();
			foreach (int id in p.Friends)
			{
				Player f = world.Players[id];
				list.Add(new JObject { ["PlayerID"] = f.PlayerID, ["Nickname"] = f.Nickname, ["Gender"] = f.Gender });
			}
			return new JObject { ["TotalFriend"] = list.Count, ["Data"] = list };
		}

		/// <summary>Gives one owned property to a friend's gift box, or from a player's profile to that player's.</summary>
		static JObject SendGiftToFriend(World world, Player p, int targetID, int propertyID)
		{
			int owned;
			if (!p.Properties.TryGetValue(propertyID, out owned) || owned < 1)
				throw new ApiError("E064", "You don't own this property.");
			if (targetID == p.PlayerID || !world.Players.ContainsKey(targetID))
				throw new ApiError("E402", "The player was not found.");
			p.AddProperty(propertyID, -1);
			Give(world, p, world.Players[targetID], propertyID);
			return Balance(p);
		}

		/// <summary>The diamond shop's balance page: ?id=&lt;LoginID&gt;&amp;svcCd=..&amp;account_type=F|G|T|N.
		/// An unknown id answers a code other than S000.</summary>
		static JObject Diamonds(World world, HttpListenerRequest req)
		{
			Player p = world.FindLogin(req.QueryString["id"]);
			JObject result = p == null ? new JObject { ["resultCode"] = "E100" } : new JObject { ["resultCode"] = "S000", ["totDia"] = p.Diamonds };
			return new JObject { ["result"] = result };
		}
	}
}
