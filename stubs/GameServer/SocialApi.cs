// Part of the game-server stand-in: friends, friend requests, messages, block lists and the gift box.
// HTTP actions (besides the player's PlayerID and Session):
//   GetPlayerData {TargetID} -> that player's profile, IsFriend   GetUserFriendRequest -> {Total, Data [{PlayerID, UpdateTime}]}
//   RequestTotalInvite -> {Total}: players who joined with this player's referral (Player.ReferredBy)
//   LoadAllMessages -> {Total, Data [{InboxID, SenderID, SentTime, Message, IsRead, Gender, Nickname}]}, oldest first
//   ReadMessage {InboxID} -> {SenderID, Message[, Gender, Nickname, PersonalMessage, InHandMoney, PlayerEXP, IsBlocked]}
//   DeleteMessages {InboxIDs}, ComposeMessageByNickname {Nickname, Message}, BlockPlayer {TargetID},
//   UnblockPlayers {TargetIDs} -> {IsSucess}       LoadBlockList -> {Total, Data [{BlockID, BlockTime, Gender, Nickname}]}
//   ListMyGift -> {Total, Data [{GiftID, SenderID, GiftType, Value, Gender, SendTime, Nickname[, ExtraMessage]}]}
//   AcceptGift {GiftIDs} -> {IsSucess, InHandMoney}: coins (GiftType 0) are credited, a property (1) is added
// Master commands: "38" some users (always 12, id 0 when none), "39" {5} ask a friend (pushes "40" {5} to the target),
// "41" {5, 19} answer a request, "45" accept all (each pushes "46" {5, 7, 8} to the requester), "42" the friends,
// "44" {7} search by nickname ("5" -1 when none).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X.Entities.Data;

namespace GameServer
{
	public partial class Player
	{
		[JsonIgnore] public readonly Dictionary<int, string> FriendRequests = new Dictionary<int, string>();	// requester -> time asked
		[JsonIgnore] public readonly List<InboxMessage> Inbox = new List<InboxMessage>();
		[JsonIgnore] public readonly Dictionary<int, string> Blocked = new Dictionary<int, string>();			// player -> time blocked

		public int UnreadMessages { get { return Inbox.FindAll(m => m.IsRead == 0).Count; } }
	}

	public class InboxMessage
	{
		public int InboxID;
		public int SenderID;	// 0: from the game
		public string Message;
		public string SentTime;
		public int IsRead;
	}

	public partial class World
	{
		int lastInboxID;

		/// <summary>Delivers unless the receiver blocked the sender.</summary>
		public bool SendMessage(int senderID, Player to, string text)
		{
			if (to.Blocked.ContainsKey(senderID))
				return false;
			to.Inbox.Add(new InboxMessage { InboxID = ++lastInboxID, SenderID = senderID, Message = text, SentTime = Now() });
			return true;
		}
	}

	static class SocialApi
	{
		public static void Register(Server server)
		{
			World w = server.World;
			Func<JObject, Player> auth = d => server.Http.Auth(d);
			server.Actions["GetPlayerData"] = (d, r) => {
				Player me = auth(d);
				JObject o = HttpApi.Other(w, (int)d["TargetID"]).Profile();
				o["IsFriend"] = me.Friends.Contains((int)d["TargetID"]) ? 1 : 0;
				return o;
			};
			server.Actions["GetUserFriendRequest"] = (d, r) => {
				JArray list = new JArray();
				foreach (KeyValuePair<int, string> q in auth(d).FriendRequests)
					list.Add(new JObject { ["PlayerID"] = q.Key, ["UpdateTime"] = q.Value });
				return HttpApi.List(list);
			};
			server.Actions["RequestTotalInvite"] = (d, r) => {
				Player p = auth(d);
				int n = 0;
				foreach (Player q in w.Players.Values)
					if (q.ReferredBy == p.PlayerID)
						n++;
				return new JObject { ["Total"] = n };
			};
			server.Actions["LoadAllMessages"] = (d, r) => {
				JArray list = new JArray();
				foreach (InboxMessage m in auth(d).Inbox)
				{
					Player s = Sender(w, m.SenderID);
					list.Add(new JObject { ["InboxID"] = m.InboxID, ["SenderID"] = m.SenderID, ["SentTime"] = m.SentTime, ["Message"] = m.Message,
						["IsRead"] = m.IsRead, ["Gender"] = s.Gender, ["Nickname"] = s.Nickname });
				}
				return HttpApi.List(list);
			};
			server.Actions["ReadMessage"] = (d, r) => {
				Player p = auth(d);
				InboxMessage m = p.Inbox.Find(x => x.InboxID == (int)d["InboxID"]);
				if (m == null)
					throw new ApiError("E401", "The message was not found.");
				m.IsRead = 1;
				JObject reply = new JObject { ["SenderID"] = m.SenderID, ["Message"] = m.Message };
				Player s = Sender(w, m.SenderID);
				if (m.SenderID != 0)
				{
					reply["Gender"] = s.Gender;
					reply["Nickname"] = s.Nickname;
					reply["PersonalMessage"] = s.PersonalMessage;
					reply["InHandMoney"] = s.InHandMoney;
					reply["PlayerEXP"] = s.PlayerEXP;
					reply["IsBlocked"] = p.Blocked.ContainsKey(m.SenderID);
				}
				return reply;
			};
			server.Actions["DeleteMessages"] = (d, r) => {
				List<int> ids = d["InboxIDs"].ToObject<List<int>>();
				return HttpApi.Done(auth(d).Inbox.RemoveAll(m => ids.Contains(m.InboxID)) > 0);
			};
			server.Actions["ComposeMessageByNickname"] = (d, r) => {
				Player p = auth(d), to = w.FindNickname((string)d["Nickname"]);
				return HttpApi.Done(to != null && to != p && w.SendMessage(p.PlayerID, to, (string)d["Message"]));
			};
			server.Actions["BlockPlayer"] = (d, r) => {
				Player p = auth(d), q = HttpApi.Other(w, (int)d["TargetID"]);
				if (q != p)
					p.Blocked[q.PlayerID] = World.Now();
				return HttpApi.Done(q != p);
			};
			server.Actions["UnblockPlayers"] = (d, r) => {
				Player p = auth(d);
				bool any = false;
				foreach (int id in d["TargetIDs"].ToObject<List<int>>())
					any |= p.Blocked.Remove(id);
				return HttpApi.Done(any);
			};
			server.Actions["LoadBlockList"] = (d, r) => {
				JArray list = new JArray();
				foreach (KeyValuePair<int, string> b in auth(d).Blocked)
				{
					Player q = w.Players[b.Key];
					list.Add(new JObject { ["BlockID"] = b.Key, ["BlockTime"] = b.Value, ["Gender"] = q.Gender, ["Nickname"] = q.Nickname });
				}
				return HttpApi.List(list);
			};
			server.Actions["ListMyGift"] = (d, r) => {
				JArray list = new JArray();
				foreach (Gift g in auth(d).Gifts)
				{
					Player s = Sender(w, g.SenderID);
					JObject o = new JObject { ["GiftID"] = g.GiftID, ["SenderID"] = g.SenderID, ["GiftType"] = g.GiftType, ["Value"] = g.Value,
						["Gender"] = s.Gender, ["SendTime"] = g.SendTime, ["Nickname"] = s.Nickname };
					if (g.ExtraMessage != null)
						o["ExtraMessage"] = g.ExtraMessage;
					list.Add(o);
				}
				return HttpApi.List(list);
			};
			server.Actions["AcceptGift"] = (d, r) => {
				Player p = auth(d);
				List<int> ids = d["GiftIDs"].ToObject<List<int>>();
				int n = p.Gifts.RemoveAll(g => {
					if (!ids.Contains(g.GiftID))
						return false;
					if (g.GiftType == 0)
						p.InHandMoney += g.Value;
					else
						p.AddProperty(g.Value, 1);
					return true;
				});
				return new JObject { ["IsSucess"] = n > 0, ["InHandMoney"] = p.InHandMoney };
			};

			SfsServer master = server.Master;
			master.Commands["38"] = (c, p) => SomeUsers(server, c);
			master.Commands["39"] = (c, p) => AskFriend(server, w.Players[c.PlayerID], p.GetInt("5"));
			master.Commands["41"] = (c, p) => Answer(server, w.Players[c.PlayerID], p.GetInt("5"), p.GetBool("19"));
			master.Commands["45"] = (c, p) => {
				Player me = w.Players[c.PlayerID];
				foreach (int id in new List<int>(me.FriendRequests.Keys))
					Answer(server, me, id, true);
			};
			master.Commands["42"] = (c, p) => {
				SFSObject reply = new SFSObject();
				int i = 0;
				foreach (int id in w.Players[c.PlayerID].Friends)
					reply.PutSFSObject((i++).ToString(), Status(server, w.Players[id]));
				c.Send("42", reply);
			};
			master.Commands["44"] = (c, p) => {
				Player q = w.FindNickname(p.GetUtfString("7"));
				SFSObject reply = q != null ? Status(server, q) : new SFSObject();
				if (q == null)
					reply.PutInt("5", -1);
				c.Send("44", reply);
			};
		}

		/// <summary>The game (id 0, or a player no longer there) sends with an empty name.</summary>
		static Player Sender(World w, int id)
		{
			Player p;
			return w.Players.TryGetValue(id, out p) ? p : new Player { Nickname = "" };
		}

		/// <summary>"5" id, "7" nickname, "16" online (on the master server), "20" in a game room.</summary>
		static SFSObject Status(Server server, Player p)
		{
			SFSObject o = new SFSObject();
			o.PutInt("5", p.PlayerID);
			o.PutUtfString("7", p.Nickname);
			o.PutBool("16", server.Master.IsOnline(p.PlayerID));
			o.PutBool("20", p.RoomKey != -1);
			return o;
		}

		/// <summary>The friends, online ones first, then other players online; the client reads exactly 12.</summary>
		static void SomeUsers(Server server, SfsClient c)
		{
			Player me = server.World.Players[c.PlayerID];
			List<Player> shown = new List<Player>();
			foreach (bool online in new[] { true, false })
				foreach (int id in me.Friends)
					if (server.Master.IsOnline(id) == online)
						shown.Add(server.World.Players[id]);
			foreach (Player p in server.World.Players.Values)
				if (p != me && !me.Friends.Contains(p.PlayerID) && server.Master.IsOnline(p.PlayerID))
					shown.Add(p);
			SFSObject reply = new SFSObject();
			for (int i = 0; i < 12; i++)
			{
				Player p = i < shown.Count ? shown[i] : null;
				SFSObject o = new SFSObject();
				o.PutInt("5", p != null ? p.PlayerID : 0);
				o.PutBool("16", p != null && server.Master.IsOnline(p.PlayerID));
				o.PutInt("8", p != null ? p.Gender : 0);
				reply.PutSFSObject(i.ToString(), o);
			}
			c.Send("38", reply);
		}

		static void AskFriend(Server server, Player me, int targetID)
		{
			Player to;
			if (!server.World.Players.TryGetValue(targetID, out to) || to == me || to.Friends.Contains(me.PlayerID) || to.FriendRequests.ContainsKey(me.PlayerID))
				return;
			to.FriendRequests[me.PlayerID] = World.Now();
			SFSObject push = new SFSObject();
			push.PutInt("5", me.PlayerID);
			server.Master.Push(to.PlayerID, "40", push);
		}

		static void Answer(Server server, Player me, int requesterID, bool accept)
		{
			if (!me.FriendRequests.Remove(requesterID) || !accept)
				return;
			Player from = server.World.Players[requesterID];
			me.Friends.Add(from.PlayerID);
			from.Friends.Add(me.PlayerID);
			from.FriendRequests.Remove(me.PlayerID);
			server.World.CheckAchievements(me);
			server.World.CheckAchievements(from);
			SFSObject push = new SFSObject();
			push.PutInt("5", me.PlayerID);
			push.PutUtfString("7", me.Nickname);
			push.PutInt("8", me.Gender);
			server.Master.Push(from.PlayerID, "46", push);
		}
	}
}
