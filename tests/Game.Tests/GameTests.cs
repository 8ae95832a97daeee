/*
 * Plays the game client against the in-process master and game servers to check whole rounds,
 * table features and card rules. Other stands in as a second human: it makes a guest account in
 * the server's World and joins over its own SmartFox connections. Everything those connections
 * receive is recorded so tests can answer turns and check what reached them. GameTests helpers go
 * from a fresh launch to the main menu, then to a quick-play table or a hidden invited table,
 * taking World.Lock whenever server state is read or changed. The last tests need no server: they
 * load RoomScene alone and compare CapsaUtilities with CardRules, or call CardRules.NextTurn and
 * Settle directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

/// <summary>A second player on SmartFox connections of its own (the engine runs one client): a new account in the
/// server's World that records what the servers send it.</summary>
sealed class Other : IDisposable
{
	/// <summary>
	/// Created together with its session under World.Lock, so the server never sees a guest without
	/// a session.
	/// </summary>
	public readonly GameServer.Player Account;
	/// <summary>
	/// Every extension response from both connections, in arrival order, as command and parameters.
	/// </summary>
	public readonly List<KeyValuePair<string, ISFSObject>> Got = new List<KeyValuePair<string, ISFSObject>>();
	readonly Harness h;
	/// <summary>
	/// master is set only by ToMaster and game only by Join; either may stay null, which is why
	/// Last and Dispose use null-conditional calls.
	/// </summary>
	SmartFox master, game;

	public Other(Harness h, string nickname)
	{
		this.h = h;
		lock (h.Server.World.Lock)
		{
			Account = h.Server.World.CreateGuest();
			Account.Nickname = nickname;
			h.Server.World.StartSession(Account);
		}
	}

	SmartFox Connect(int port, Action<SmartFox> loggedIn)
	{
		SmartFox sfs = new SmartFox();
		// Logs in as soon as the connection opens, with the player id as user name and the session
		// from StartSession as password, in the Capsa zone.
		sfs.AddEventListener(SFSEvent.CONNECTION, e => sfs.Send(new LoginRequest(Account.PlayerID.ToString(), Account.Session, "Capsa")));
		sfs.AddEventListener(SFSEvent.LOGIN, e => loggedIn(sfs));
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => Got.Add(new KeyValuePair<string, ISFSObject>((string)e.Params["cmd"], (ISFSObject)e.Params["params"])));
		sfs.Connect("127.0.0.1", port);
		return sfs;
	}

	bool online;

	/// <summary>Logged in on the master server, after handling what came.</summary>
	public bool Online { get { Last(null); return online; } }

	/// <summary>
	/// online becomes true only in the master login callback.
	/// </summary>
	public void ToMaster() { master = Connect(h.Server.MasterPort, s => online = true); }

	/// <summary>Sits down at the room with that key, as StartSFServer does.</summary>
	public void Join(int key)
	{
		// The join request goes from the login callback, so it is never sent before the game
		// server has logged the player in.
		game = Connect(h.Server.GamePort, s =>
		{
			SFSObject o = new SFSObject();
			o.PutInt("50", key);
			s.Send(new ExtensionRequest("33", o));
		});
	}

	/// <summary>
	/// Needs Join first; game is null otherwise.
	/// </summary>
	public void Send(string cmd, SFSObject p) { game.Send(new ExtensionRequest(cmd, p)); }

	/// <summary>The last message cmd received so far (after handling what came), or null.</summary>
	public ISFSObject Last(string cmd)
	{
		master?.ProcessEvents();
		game?.ProcessEvents();
		// Pumps both connections before looking. With a null cmd it matches no recorded command,
		// so it returns null and serves only to handle pending messages.
		return Got.LastOrDefault(g => g.Key == cmd).Value;
	}

	public void Dispose()
	{
		master?.Disconnect();
		game?.Disconnect();
	}
}

public class GameTests
{
	/// <summary>A fresh start to the main menu.</summary>
	static Harness ToMainMenu(long coins = 0, Action<Options> options = null)
	{
		// A null options passes straight to Harness.
		var h = new Harness(options).OnGameTime();
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		// Later helpers read ServerManager.Instance.PlayerID, so this waits until player data has
		// arrived and the master connection is up.
		Assert.True(h.Run(() => ServerManager.Instance.MServer.IsConnected && ServerManager.Instance.PlayerData != null));
		// With a positive amount, the server account is given those coins and the client
		// relaunches so that its login loads them. Zero keeps the new account's coins.
		if (coins > 0)
		{
			lock (h.Server.World.Lock)
				h.Server.World.Players[ServerManager.Instance.PlayerID].InHandMoney = coins;
			h.Launch();
			Assert.True(h.RunToScene("MainMenuScene"));
			Assert.True(h.Run(() => ServerManager.Instance.PlayerData != null && ServerManager.Instance.PlayerData.InHandMoney == coins && ServerManager.Instance.MServer.IsConnected));
		}
		return h;
	}

	/// <summary>Quick play to a table, and the bots sitting down at it.</summary>
	static Room ToTable(Harness h)
	{
		h.Find<MainMenuScene>().GoToPlayScene();
		Assert.True(h.RunToScene("RoomScene"));
		// Three seats hold a player id other than -1: the local player and the bots.
		Assert.True(h.Run(() => GameManager.Instance != null && GameManager.Instance.Players.Count(p => p.PlayerID != -1) == 3));
		return MyRoom(h);
	}

	/// <summary>A host alone at a hidden table invites the player, who accepts and sits down at it.</summary>
	static Room ToHiddenTable(Harness h, out GameServer.Player host)
	{
		Room room;
		lock (h.Server.World.Lock)
		{
			host = h.Server.World.CreateGuest();
			// A hidden room with a base bet of 1000, where the host sits alone before inviting.
			room = h.Server.World.AddRoom(new Room { BaseBet = 1000, Hidden = true });
			h.Server.World.Sit(host, room);
			TableCommands.Invite(h.Server, host, ServerManager.Instance.PlayerID);
		}
		Assert.True(h.Run(() => h.Find<ReceiveInvitationPopup>() != null));
		h.Find<ReceiveInvitationPopup>().Accept_Click();
		Assert.True(h.RunToScene("RoomScene"));
		return room;
	}

	static Room MyRoom(Harness h)
	{
		// Null when the local player sits in no room, since SeatOf gives -1 for a player not
		// seated.
		lock (h.Server.World.Lock)
			return h.Server.World.Rooms.Values.FirstOrDefault(r => r.SeatOf(ServerManager.Instance.PlayerID) != -1);
	}

	static GameServer.Player Me(Harness h) { return h.Server.World.Players[ServerManager.Instance.PlayerID]; }

	/// <summary>
	/// Dealt means the local hand, always Players[0], holds 13 cards; waits up to 40.
	/// </summary>
	static bool Dealt(Harness h) { return h.Run(() => GameManager.Instance.IsPlaying && GameManager.Instance.Players[0].HandCardObject.Count == 13, 40); }

	/// <summary>
	/// The pass button's text colour is full red only when the button is live. The round test
	/// treats a red channel below 1 as greyed out.
	/// </summary>
	static bool MyTurn() { return GameManager.Instance.CurrentTurn == 0 && GameManager.Instance.PassButtonText.color.r == 1f; }

	static bool Shows(Harness h, string table, string key)
	{
		// The localized string is looked up in that table and key, then awaited for up to 10.
		return h.Run(() => h.Texts().Contains(StringDataManager.GetString(table, key)), 10);
	}

	/// <summary>The other player's seat at the table, once shown.</summary>
	static PlayerObject Seated(Harness h, Other other)
	{
		// Calling other.Last(null) inside the condition pumps the rival's connections on every
		// poll while waiting for its seat to show.
		Assert.True(h.Run(() => other.Last(null) == null && GameManager.Instance.Players.Any(p => p.PlayerID == other.Account.PlayerID)));
		return GameManager.Instance.Players.First(p => p.PlayerID == other.Account.PlayerID);
	}

	/// <summary>
	/// CardObjects with only CardCode set, enough for the comparison and combo helpers.
	/// </summary>
	static List<CardObject> Cards(params string[] codes) { return codes.Select(c => new CardObject { CardCode = c }).ToList(); }

	[Fact]
	public void ARoundWithBotsIsPlayedThroughToTheResultAndCreditedToTheAccount()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		GameManager gm = GameManager.Instance;
		Assert.True(Dealt(h));
		Func<List<CardObject>> hand = () => gm.Players[0].HandCardObject;

		// Each combo picker picks the hand's first combo of its kind, when it holds one.
		PlayerObject mine = gm.Players[0];
		// Each picker is paired with the dictionary it picks from. A null dictionary means no
		// combo of that kind, and the pick should be empty.
		foreach (var picker in new (Action pick, Func<List<List<CardObject>>> combos)[] { (gm.TriplePick_Click, () => mine.TripleDictionary),
			(gm.StraightPick_Click, () => mine.StraightDictionary), (gm.FlushPick_Click, () => mine.FlushDictionary), (gm.FullHousePick_Click, () => mine.FullHouseDictionary) })
		{
			picker.pick();
			// A picker picks as many cards as the first combo of its kind holds.
			Assert.Equal(picker.combos() == null ? 0 : picker.combos()[0].Count, gm.PickedCards.Count);
			gm.ClearPick_Click(true);
			Assert.Empty(gm.PickedCards);
		}
		// A picker's label shows only with its button.
		RoomScene scene = h.Find<RoomScene>();
		Assert.Equal(new[] { gm.TripleButton, gm.StraightButton, gm.FlushButton, gm.FullHouseButton, gm.SpecialButton }.Select(b => b.activeSelf),
			new[] { scene.triBtnText, scene.straBtnText, scene.flsBtnText, scene.fhsBtnText, scene.spcBtnText }.Select(t => t.gameObject.activeInHierarchy));

		// Two cards picked show the group button; grouped, they pick together; ungrouped again.
		hand()[0].Card_Click();
		hand()[1].Card_Click();
		h.Find<GroupButtonObject>().Group_Click();
		// Grouping marks both cards with a GroupIndex above 0, and clicking either then picks
		// both.
		Assert.Equal(2, hand().Count(c => c.GroupIndex > 0));
		hand().First(c => c.GroupIndex > 0).Card_Click();
		Assert.Equal(2, gm.PickedCards.Count);
		h.Find<GroupButtonObject>().Group_Click();
		Assert.DoesNotContain(hand(), c => c.GroupIndex > 0);
		gm.ClearPick_Click(true);
		gm.Tips_Click();
		Assert.False(gm.TipsActivated.activeSelf);

		// On its turn: four cards never make a play, so the button stays grey and nothing goes; the hint's pick goes
		// to the table, or with nothing to play the auto-pass passes.
		Assert.True(h.Run(MyTurn, 60));
		Assert.False(gm.swCtDnText.gameObject.activeInHierarchy);
		// ToList snapshots the first four cards before clicking them.
		foreach (CardObject c in hand().Take(4).ToList())
			c.Card_Click();
		Assert.False(gm.IsPickedCardsPlayable());
		Assert.True(gm.PlayButtonText.color.r < 1f);
		// The rejected play leaves all 13 cards in the hand.
		gm.PlayCards_Click();
		Assert.Equal(13, hand().Count);
		gm.ClearPick_Click(true);
		gm.Hint_Click();
		int picked = gm.PickedCards.Count;
		// Whatever the hint picked is played. An empty hint means no play beats the table, and the
		// auto-pass notice must be showing.
		if (picked > 0)
			gm.PlayCards_Click();
		else
			Assert.True(gm.AutoPassNotificationText.gameObject.activeSelf);
		// The server took the move: it would have given the turn back with the whole hand.
		Assert.True(h.Run(() => gm.CurrentTurn != 0));
		// The hand shrinks by the cards played: by 0 after a pass.
		Assert.Equal(13 - picked, hand().Count);

		// A later turn with cards to beat, passed.
		Assert.True(h.Run(() => MyTurn() && !gm.FirstTurn, 100));
		Assert.False(mine.PassText.gameObject.activeInHierarchy);
		gm.Pass_Click();
		Assert.True(mine.PassObject.activeSelf);
		Assert.True(h.Run(() => gm.CurrentTurn != 0));

		// The rest in auto mode, the exit reserved: the result, the account credited, then back to the menu.
		Assert.DoesNotContain(StringDataManager.GetString("SCENES", "ROOM_RESERVE_TEXT"), h.Texts());
		// During play the exit is only reserved, and auto play then finishes the round.
		gm.ExitRoom_Click();
		Assert.True(gm.ReserveExit.activeSelf);
		gm.AutoPlay_Click(true);
		Assert.True(h.Run(() => h.Find<NewResultPopup>() != null, 200));
		NewResultPopup result = h.Find<NewResultPopup>();
		GameServer.Player me = Me(h);
		string[] names = result.WNickname.Concat(result.LNickname).Select(t => t.text).ToArray();
		Assert.Contains(me.Nickname, names);
		Assert.Equal(1, me.TotalMatchPlayed);
		// One match played gives 30 experience for a win and 10 otherwise.
		Assert.Equal(me.WinCount == 1 ? 30 : 10, me.PlayerEXP);
		Assert.Equal(me.InHandMoney, ServerManager.Instance.PlayerData.InHandMoney);
		Assert.True(h.RunToScene("MainMenuScene"));
		// Once back at the menu, the server has cleared the room key to -1.
		Assert.True(h.Run(() => { lock (h.Server.World.Lock) return me.RoomKey == -1; }));
	}

	/// <summary>GAME_RESULT as the server sends it after a dealt dragon: the local player first, with those cards.</summary>
	static SFSObject DragonResult(Harness h, Room room, params string[] cards)
	{
		SFSObject o = new SFSObject();
		// Four rank entries under consecutive keys starting at 195. Only the first carries the
		// local player's id; the others carry -1 and share the same seat, coins and name.
		for (int k = 0; k < 4; k++)
		{
			SFSObject rank = new SFSObject();
			rank.PutInt("5", k == 0 ? ServerManager.Instance.PlayerID : -1);
			rank.PutInt("115", h.Locked(() => room.SeatOf(ServerManager.Instance.PlayerID)));
			rank.PutLong("194", 5000);
			rank.PutLong("3", 105000);
			rank.PutUtfString("7", "Me");
			o.PutSFSObject((195 + k).ToString(), rank);
		}
		o.PutInt("202", 5);
		o.PutUtfStringArray("187", cards);
		return o;
	}

	[Fact]
	public void ADragonResultShowsOnlyItsOwnCardsAfterAnEarlierOne()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		// first takes each deck index i where i mod 4 equals (i / 4) mod 4: 0, 5, 10, 15, 16, 21
		// and so on, one entry from each run of four. second takes every code starting with H.
		string[] first = CardRules.Deck.Where((c, i) => i % 4 == (i / 4) % 4).ToArray(), second = CardRules.Deck.Where(c => c[0] == 'H').ToArray();
		h.Server.Game.Push(ServerManager.Instance.PlayerID, "200", DragonResult(h, room, first));
		Assert.True(h.Run(() => h.Find<NewResultPopup>() != null && h.Find<NewResultPopup>().isDragon()));
		Transform shown = h.Find<NewResultPopup>().DragonCardPn.transform;
		Func<IEnumerable<string>> cards = () => Enumerable.Range(0, shown.childCount).Select(i => shown.GetChild(i).GetComponent<CardObject>().CardCode);
		h.Server.Game.Push(ServerManager.Instance.PlayerID, "200", DragonResult(h, room, second));
		// Waits until the second result's first card shows, then half a second more, and requires
		// exactly the second set so that no card of the first remains.
		Assert.True(h.Run(() => cards().Contains(second[0])));
		h.Wait(0.5f);
		Assert.Equal(second, cards());
	}

	[Fact]
	public void APlayerAloneAtTheTableLeavesAtOnce()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		GameManager.Instance.ExitRoom_Click();
		Assert.True(h.RunToScene("MainMenuScene"));
		// A room left by its only human is removed, and its bots' room keys are reset to -1 in the
		// line below.
		Assert.True(h.Run(() => { lock (h.Server.World.Lock) return !h.Server.World.Rooms.ContainsKey(room.Key); }));
		Assert.All(room.Seats.Where(s => s.Bot), s => Assert.Equal(-1, h.Server.World.Players[s.PlayerID].RoomKey));
	}

	[Fact]
	public void AGameLeftWhileItIsPlayedIsTakenUpAgainWithTheCardsLeft()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		Assert.True(Dealt(h));
		// Relaunching mid-round returns the client to the menu. The server then brings it back
		// into the still-running room.
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.RunToScene("RoomScene"));
		// Reads the value the server's room information keeps under 121 for the local seat, the
		// count the restored hand must match.
		Func<int> left = () =>
		{
			lock (h.Server.World.Lock)
				return LobbyCommands.RoomInformation(h.Server.World, room, true).GetSFSObject(room.SeatOf(ServerManager.Instance.PlayerID).ToString()).GetInt("121");
		};
		Assert.True(h.Run(() => GameManager.Instance.IsPlaying && GameManager.Instance.Players[0].HandCardObject.Count == left()));
		// Both other seated players still hold cards in the restored view.
		Assert.Equal(2, GameManager.Instance.Players.Count(p => p.PlayerID != -1 && p.HandCardObject.Count > 0 && p != GameManager.Instance.Players[0]));
	}

	[Fact]
	public void TwoPlayersAtOneTableSeeEachOthersPlays()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		using var other = new Other(h, "Rival");
		other.Join(room.Key);
		PlayerObject seated = Seated(h, other);
		Assert.True(Dealt(h));
		GameManager.Instance.AutoPlay_Click(false);
		int seat;
		lock (h.Server.World.Lock)
			seat = room.SeatOf(other.Account.PlayerID);
		// The rival plays as a bot would, 1.5 s into each of its turns, until each has seen the other's cards.
		ISFSObject came = null, answered = null;
		// came and cameAt track the latest turn message and when it arrived. answered ensures each
		// turn message is answered at most once.
		float cameAt = 0;
		string[] rivalPlayed = null, mine = null;
		bool seen = false;
		Assert.True(h.Run(() =>
		{
			ISFSObject turn = other.Last("157");
			if (turn != came)
			{
				came = turn;
				cameAt = Time.time;
			}
			// Answers only when the turn names the rival's seat, flag 203 is false and 1.5 s have
			// passed since the message came.
			if (turn != null && turn != answered && turn.GetInt("164") == seat && !turn.GetBool("203") && Time.time >= cameAt + 1.5f)
			{
				answered = turn;
				string[] table = new string[0];
				// Looks back up to three seats for the latest non-empty played cards, only when
				// 171 is above 0. From seat 2 it reads key 166, then 165, then 168.
				for (int k = 1; k < 4 && turn.GetInt("171") > 0 && table.Length == 0; k++)
					table = turn.GetUtfStringArray((165 + (seat - k + 4) % 4).ToString());
				// A null play from BotPlay means pass, sent as 159; otherwise the cards go as 158
				// and are kept in rivalPlayed.
				string[] play = CardRules.BotPlay(turn.GetUtfStringArray("170").ToList(), table, false);
				SFSObject p = new SFSObject();
				if (play != null)
					p.PutUtfStringArray("2", rivalPlayed = play);
				other.Send(play != null ? "158" : "159", p);
			}
			// The latest message naming the local player with 192 set to 1 carries, under 193, the
			// cards the local player played.
			ISFSObject my = other.Got.Select(g => g.Value).LastOrDefault(v => v.GetInt("190") == ServerManager.Instance.PlayerID && v.GetInt("192") == 1);
			mine = my?.GetUtfStringArray("193") ?? mine;
			seen |= rivalPlayed != null && rivalPlayed.All(c => seated.PlayedCard.Any(k => k.CardCode == c));
			return mine != null && seen;
		}, 120));
		// Every card the server reported as played by the local player has left the local hand.
		Assert.Equal(mine.Length, mine.Count(c => !GameManager.Instance.Players[0].HandCardObject.Any(k => k.CardCode == c)));
	}

	[Fact]
	public void InvitingListsAPlayerInTheLobbyAndSendsHimTheInvitation()
	{
		using var h = ToMainMenu();
		using var other = new Other(h, "Friendless");
		other.ToMaster();
		Room room = ToTable(h);
		// The rival must be logged in on the master server before the invite list is opened, or it
		// would not be listed.
		Assert.True(h.Run(() => other.Online));
		GameManager.Instance.Invite_Click();
		Assert.True(h.Run(() => h.Find<ProfileInviteObject>() != null));
		ProfileInviteObject row = h.Find<ProfileInviteObject>();
		Assert.Equal("Friendless", row.Nickname.text);
		row.Invite_Click();
		Assert.True(h.Run(() => other.Last("174") != null));
		// The invitation carries the table's room key and the inviter's id.
		Assert.Equal(room.Key, other.Last("174").GetInt("50"));
		Assert.Equal(ServerManager.Instance.PlayerID, other.Last("174").GetInt("5"));

		// With no friends, the friends tab shows the no-friend notification.
		h.Find<InvitePopup>().Friends_Click(true);
		Assert.True(Shows(h, "NOTIFICATION", "NO_FRIEND_TO_JOIN"));
	}

	[Fact]
	public void AnInvitationIsIgnoredOrAcceptedIntoTheInvitersTable()
	{
		using var h = ToMainMenu(0, o => o.ShowNews = 0);
		GameServer.Player inviter;
		Room room;
		lock (h.Server.World.Lock)
		{
			inviter = h.Server.World.CreateGuest();
			inviter.Nickname = "Host";
			room = h.Server.World.AddRoom(new Room { BaseBet = 1000, Hidden = true });
			h.Server.World.Sit(inviter, room);
			SFSObject tournament = new SFSObject();
			// Keys 5, 8 and 50 are set to 0 and key 70 to 1, with flag 71 true, pushed from the
			// master server as command 174.
			foreach (string k in new[] { "5", "8", "50", "70" })
				tournament.PutInt(k, k == "70" ? 1 : 0);
			tournament.PutUtfString("7", "Host");
			tournament.PutUtfString("6", h.Server.Game.Address);
			tournament.PutLong("51", 0);
			tournament.PutBool("71", true);
			h.Server.Master.Push(ServerManager.Instance.PlayerID, "174", tournament);
		}
		Assert.True(h.Run(() => h.Find<TournamentRecvInvitePopup>() != null));
		Assert.Contains("2", h.Find<TournamentRecvInvitePopup>().contentInviteText.text);
		// The first invitation is rejected, and a table invitation follows from the same host.
		h.Find<TournamentRecvInvitePopup>().OnRecjeckClick();

		lock (h.Server.World.Lock)
			TableCommands.Invite(h.Server, inviter, ServerManager.Instance.PlayerID);
		Assert.True(h.Run(() => h.Find<ReceiveInvitationPopup>() != null));
		// Hiding the popup does not join; the invitation is sent again below.
		h.Find<ReceiveInvitationPopup>().Hide();
		lock (h.Server.World.Lock)
			TableCommands.Invite(h.Server, inviter, ServerManager.Instance.PlayerID);
		Assert.True(h.Run(() => h.Find<ReceiveInvitationPopup>() != null));
		Assert.Equal("Host", h.Find<ReceiveInvitationPopup>().SenderNickname.text);
		// The lock icon shows because the room was created hidden.
		Assert.True(h.Find<ReceiveInvitationPopup>().LockIcon.activeSelf);
		h.Find<ReceiveInvitationPopup>().Accept_Click();
		Assert.True(h.RunToScene("RoomScene"));
		Assert.Null(h.Find<ReceiveInvitationPopup>());
		Assert.True(h.Run(() => GameManager.Instance.Players.Any(p => p.NameLabel.text == "Host")));
		// The client sits in the very room the host created, not in a new one.
		Assert.Same(room, MyRoom(h));
	}

	[Fact]
	public void ATurnLetRunOutIsAPassOnAFreeLeadToo()
	{
		using var h = ToMainMenu(0, o => o.ShowNews = 0);
		Room room = ToHiddenTable(h, out _);
		Assert.True(Dealt(h));
		// Neither of the two plays: each free lead runs out as a pass, and the next trick starts with no card played.
		Assert.True(h.Run(() => GameManager.Instance.ServerRound >= 1, 120));
		lock (h.Server.World.Lock)
			Assert.All(new[] { "0", "1" }, k => Assert.Equal(13, LobbyCommands.RoomInformation(h.Server.World, room, true).GetSFSObject(k).GetInt("121")));
		Assert.Equal(13, GameManager.Instance.Players[0].HandCardObject.Count);
	}

	[Fact]
	public void WhenTheOtherPlayerLeavesTheTableWaitsAgainAndForgetsHisKickMark()
	{
		using var h = ToMainMenu(0, o => o.ShowNews = 0);
		Room room = ToHiddenTable(h, out GameServer.Player host);
		Assert.True(h.Run(() => GameManager.Instance.Players.Any(p => p.PlayerID == host.PlayerID)));
		// Marks the host as kicked on the client before he leaves.
		GameManager.Instance.userKickData(host.PlayerID, true);
		lock (h.Server.World.Lock)
			LobbyCommands.Leave(h.Server, room, room.SeatOf(host.PlayerID));
		Assert.True(h.Run(() => GameManager.Instance.Players.All(p => p.PlayerID != host.PlayerID)));
		h.Wait(2);
		Assert.Contains(StringDataManager.GetString("NOTIFICATION", "INVITE_FRIENDS_OR_PLAYERS"), h.Texts());
		// The departed player's kick mark is cleared along with his seat.
		Assert.False(GameManager.Instance.isKickUser(host.PlayerID));
	}

	[Fact]
	public void ChatGoesToTheTableButNotBlankTextOrABlockedPlayers()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		using var other = new Other(h, "Talker");
		other.Join(room.Key);
		PlayerObject seated = Seated(h, other);
		GameManager.Instance.Chat_Click();
		ChatPopup chat = h.Find<ChatPopup>();
		chat.OnAndroidChatClick();
		// A blank message reaches nobody: after 2 s the rival has received no chat.
		AndroidKeyboard.Submit("   ");
		h.Wait(2);
		Assert.Null(other.Last("181"));
		chat.OnAndroidChatClick();
		AndroidKeyboard.Submit("good luck");
		Assert.True(h.Run(() => h.Find<ChatItem>() != null));
		Assert.Equal("good luck", h.Find<ChatItem>().Message.text);
		// The loading icon is off once the sent message shows.
		Assert.False(chat.LoadingIcon.activeSelf);
		Assert.True(h.Run(() => other.Last("181") != null));
		Assert.Equal("good luck", other.Last("181").GetUtfString("14"));

		SFSObject say = new SFSObject();
		say.PutUtfString("14", "thanks");
		other.Send("180", say);
		Assert.True(h.Run(() => h.Texts().Contains("thanks")));
		// Blocking is held only on the client. The server still relays, and the sender gets its
		// own message back, but the local view drops it.
		ServerManager.Instance.BlockedChatID.Add(other.Account.PlayerID);
		say.PutUtfString("14", "blocked words");
		other.Send("180", say);
		Assert.True(h.Run(() => other.Last("181").GetUtfString("14") == "blocked words"));
		h.Wait(1);
		Assert.DoesNotContain("blocked words", h.Texts());
	}

	[Fact]
	public void AnEmoticonShowsAtOnceAndReachesTheOthers()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		using var other = new Other(h, "Smiler");
		other.Join(room.Key);
		PlayerObject seated = Seated(h, other);
		GameManager.Instance.Chat_Click();
		h.Find<EmoticonItem>().Emoticon_Click();
		// The local emoticon shows at once, before any reply from the server.
		Assert.True(GameManager.Instance.Players[0].Emoticon.gameObject.activeSelf);
		Assert.True(h.Run(() => other.Last("183") != null));
		Assert.Equal(ServerManager.Instance.PlayerID, other.Last("183").GetInt("13"));

		SFSObject smile = new SFSObject();
		smile.PutInt("15", (int)Emoticon.Love);
		other.Send("182", smile);
		// Pumps the rival's connections while waiting for its emoticon to show at its seat.
		Assert.True(h.Run(() => other.Last(null) == null && seated.Emoticon.gameObject.activeSelf));
	}

	[Fact]
	public void AnEmoticonIsSentAndKeptAsRecentWhenTheStoredRecentsLackTheEmoticons()
	{
		using var h = ToMainMenu();
		// A stored recents record with decorations only and no RecentEmoticon entry.
		PlayerPrefs.SetString("RecentItem", "{\"RecentDecoration\":[1,2,3,4,5,6]}");
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.MServer.IsConnected && ServerManager.Instance.PlayerData != null));
		ToTable(h);
		GameManager.Instance.Chat_Click();
		EmoticonItem item = h.Find<EmoticonItem>();
		item.Emoticon_Click();
		Assert.True(h.Run(() => !PopupManager.isShowPopups("ChatPopup")));
		// Sending adds a RecentEmoticon list holding just the sent emoticon's id.
		Assert.Contains("\"RecentEmoticon\":[" + (int)item.ID + "]", PlayerPrefs.GetString("RecentItem"));
	}

	[Fact]
	public void ADecorationIsBoughtForOnePlayerButNotForAllWithTooFewCoins()
	{
		// Starts with 10,000 coins, too few to give fireworks to everyone.
		using var h = ToMainMenu(10000);
		Room room = ToTable(h);
		GameManager.Instance.Players[1].Decoration_Click(1);
		DecorationPopup popup = h.Find<DecorationPopup>();
		popup.CategoryList.First(c => c.Category == DecorationCategory.Item).Category_Click();
		h.Find<DecorationItem>().Item_Click();
		Assert.Equal(DecorationID.Fireworks, popup.SelectedItemID);
		popup.All_Click();
		Assert.True(Shows(h, "NOTIFICATION", "NO_COIN_TO_BUY"));
		h.Find<NotificationPopup>().Hide();

		popup.CategoryList.First(c => c.Category == DecorationCategory.Thing).Category_Click();
		h.Find<DecorationItem>().Item_Click();
		popup.Give_Click();
		// Tissue for one player costs 1000 here: 10,000 less 1000 leaves 9000.
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData.InHandMoney == 9000));
		Assert.False(PopupManager.isShowPopups("DecorationPopup"));
		lock (h.Server.World.Lock)
		{
			Assert.Equal(9000, Me(h).InHandMoney);
			// The chosen player's seat in the server's room now carries the tissue decoration.
			Assert.Equal((int)DecorationID.Tissue, room.Seats[room.SeatOf(GameManager.Instance.Players[1].PlayerID)].Decoration);
		}

		// Another player's purchase changes his coins, not the local player's.
		using var other = new Other(h, "Giver");
		other.Join(room.Key);
		PlayerObject seated = Seated(h, other);
		SFSObject buy = new SFSObject();
		buy.PutInt("177", (int)DecorationID.Tissue);
		buy.PutIntArray("11", new[] { ServerManager.Instance.PlayerID });
		other.Send("178", buy);
		// The buyer's seat label must match the buyer's own server coins, read under the lock.
		Assert.True(h.Run(() => other.Last("179") != null && seated.CoinLabel.text == CapsaUtilities.ConvertDisplayNumber(h.Locked(() => other.Account.InHandMoney))));
		// The local player's coins stay at 9000.
		Assert.Equal(9000, ServerManager.Instance.PlayerData.InHandMoney);
	}

	[Fact]
	public void ASeatedPlayersProfileOpens()
	{
		using var h = ToMainMenu();
		ToTable(h);
		// Its figures come with the profile's own jobs.
		Record.Exception(() => GameManager.Instance.Players[1].ShowProfile_Click());
		Assert.True(PopupManager.isShowPopups("PlayerProfilePopup"));
	}

	[Fact]
	public void ASuperAdminsKickSendsThePlayerBackToTheMenu()
	{
		using var h = ToMainMenu();
		Room room = ToTable(h);
		using var admin = new Other(h, "Admin");
		lock (h.Server.World.Lock)
			admin.Account.Buffs[13] = "2099-01-01 00:00:00";
		admin.Join(room.Key);
		PlayerObject seated = Seated(h, admin);
		SFSObject kick = new SFSObject();
		kick.PutInt("5", ServerManager.Instance.PlayerID);
		admin.Send("204", kick);
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(Shows(h, "OTHER", "SUPER_ADMIN_KICK_ROOM"));
		Assert.True(h.Run(() => { lock (h.Server.World.Lock) return room.SeatOf(ServerManager.Instance.PlayerID) == -1; }));
	}

	[Fact]
	public void AKickIsToldAlsoOnADayTheNewsWasPutAway()
	{
		using var h = ToMainMenu();
		Assert.True(h.Run(() => h.Find<UniWebView>() != null && h.Find<UniWebView>().Visible));
		// Puts the news away for the day before the kick.
		h.Find<UniWebView>().Navigate("uniwebview://todayshow");
		Assert.True(h.Run(() => h.Find<WebViewPopup>() == null));
		Room room = ToTable(h);
		using var admin = new Other(h, "Admin");
		lock (h.Server.World.Lock)
			admin.Account.Buffs[13] = "2099-01-01 00:00:00";
		admin.Join(room.Key);
		Seated(h, admin);
		SFSObject kick = new SFSObject();
		kick.PutInt("5", ServerManager.Instance.PlayerID);
		admin.Send("204", kick);
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(Shows(h, "OTHER", "SUPER_ADMIN_KICK_ROOM"));
		// No news popup opens when returning after the kick.
		Assert.Null(h.Find<WebViewPopup>());
	}

	/// <summary>CapsaUtilities against a table built from the scene files (GameManager.roundSpec is its special round).</summary>
	static GameManager Table()
	{
		// Loads RoomScene with no server connection and steps 0.1 s so GameManager.Instance
		// exists.
		Engine.Reset();
		Engine.LoadFirstScene("RoomScene");
		Engine.Step(0.1f);
		return GameManager.Instance;
	}

	static void Judged(int expected, bool special, string[] play, string[] table)
	{
		// The client reads roundSpec from GameManager, while the server takes special as an
		// argument, so both are set to the same case.
		GameManager.Instance.roundSpec = special;
		// Only the signs are compared, so any positive, zero or negative result agrees.
		Assert.Equal(expected, Math.Sign(CapsaUtilities.CompareCards(Cards(play), Cards(table))));
		Assert.Equal(expected, Math.Sign(CardRules.Compare(play, table, special)));
	}

	[Fact]
	public void TheClientAndTheServerRecogniseAndRankHandsAlike()
	{
		Table();
		string[][] fives = {
			new[] { "D3", "C4", "H5", "S6", "D7" }, new[] { "D3", "D5", "D8", "D10", "D12" }, new[] { "D4", "C4", "H4", "S9", "D9" },
			new[] { "D5", "C5", "H5", "S5", "D3" }, new[] { "H8", "H9", "H10", "H11", "H12" }, new[] { "S11", "S12", "S13", "S1", "S2" } };
		// fives is in rising rank order, so each combo value must be greater than the one before,
		// and the server's value must equal the client's.
		int last = -1;
		foreach (string[] five in fives)
		{
			Assert.True(CapsaUtilities.GetComboValue(Cards(five)) > last);
			last = CapsaUtilities.GetComboValue(Cards(five));
			Assert.Equal(last, CardRules.Combo(five));
		}
		foreach (string[] none in new[] { new[] { "D1", "C2", "H3", "S4", "D5" }, new[] { "D3", "C4", "H5", "S6", "D8" } })
			Assert.Equal(-1, Math.Max(CapsaUtilities.GetComboValue(Cards(none)), CardRules.Combo(none)));

		Judged(1, false, new[] { "S3" }, new[] { "H3" });
		Judged(1, false, new[] { "D2" }, new[] { "S1" });
		Judged(-1, false, new[] { "S13" }, new[] { "D1" });
		Judged(1, false, new[] { "D9", "S9" }, new[] { "H9", "C9" });
		Judged(-1, false, new[] { "D9", "C10" }, new[] { "D3", "C3" });
		Judged(-1, false, new[] { "D5", "C5" }, new[] { "D3" });
		Judged(1, false, new[] { "D7", "C7", "H7" }, new[] { "D6", "C6", "S6" });
		Judged(1, false, fives[2], fives[1]);
		Judged(-1, false, fives[0], fives[3]);
		Judged(-1, false, new[] { "D2", "C2" }, fives[3]);
		// In a special round the pair of twos beats the four of a kind that beats it otherwise.
		Judged(1, true, new[] { "D2", "C2" }, fives[3]);

		// The special hands the pickers find, and what each multiplies on the server.
		List<CardObject> hand = Cards("D5", "C5", "H5", "S5", "D3", "H8", "H9", "H10", "H11", "H12", "S11", "S12", "S13", "S1", "S2");
		Assert.Equal(new[] { "D5", "C5", "H5", "S5", "D3" }, CapsaUtilities.GetFourOfAKindList(hand)[0].Select(c => c.CardCode));
		Assert.Contains(CapsaUtilities.GetStraightFlushList(hand), f => f[0].CardCode == "H8");
		Assert.Equal("S11", CapsaUtilities.GetRoyalFlushList(hand).Single()[0].CardCode);
		// The server multiplies four of a kind by 2, the straight flush by 3, the royal flush by 4
		// and the full house by 1.
		Assert.Equal(new[] { 2, 3, 4, 1 }, new[] { fives[3], fives[4], fives[5], fives[2] }.Select(CardRules.Special));
		Assert.Equal(5, CardRules.Dragon(CardRules.Deck.Where((c, i) => i % 4 == (i / 4) % 4).ToList()));
		Assert.Equal(10, CardRules.Dragon(CardRules.Deck.Where(c => c[0] == 'H').ToList()));
	}

	[Fact]
	public void APickIsPlayableOnlyOnTheTurnAndWhenItBeatsTheTable()
	{
		GameManager gm = Table();
		gm.CurrentTurn = 0;
		gm.FirstTurn = true;
		// On the first turn four cards are no valid play, while a pair is.
		gm.PickedCards = Cards("D3", "C3", "H4", "S4");
		Assert.False(gm.IsPickedCardsPlayable());
		gm.PickedCards = Cards("D3", "C3");
		Assert.True(gm.IsPickedCardsPlayable());

		gm.FirstTurn = false;
		gm.CurrentCardPlay = 2;
		gm.LastTurn = 1;
		// Seat 1 last played a pair of threes, so the picked pair of threes no longer beats the
		// table and a pair of fours does.
		gm.Players[1].PlayedCard = Cards("H3", "S3");
		Assert.False(gm.IsPickedCardsPlayable());
		gm.PickedCards = Cards("D4", "C4");
		Assert.True(gm.IsPickedCardsPlayable());
		// The same beating pair is not playable on another seat's turn.
		gm.CurrentTurn = 2;
		Assert.False(gm.IsPickedCardsPlayable());
	}

	[Fact]
	public void AfterASpecialHandAFiveCardPlayIsAnsweredByAPairOfTwosOrElseTheJoker()
	{
		GameManager gm = Table();
		gm.roundSpec = true;
		gm.FirstTurn = false;
		gm.CurrentCardPlay = 5;
		gm.LastTurn = 1;
		gm.Players[1].PlayedCard = Cards("D5", "C5", "H5", "S5", "D3");
		// Harness.Field reads the private field the turn fills with offered cards.
		Func<IEnumerable<string>> offered = () => Harness.Field<List<CardObject>>(gm, "m_recommendedCards").Select(c => c.CardCode);
		gm.Players[0].HandCardObject = Cards("J99", "H2", "D2");
		// With five cards on the table in a special round, the pair of twos is offered over the
		// joker.
		gm.NewTurn(0, 15f);
		Assert.Equal(new[] { "H2", "D2" }, offered());
		// Two cards left, the joker on top: no pair of 2s, so the joker is offered.
		gm.Players[0].HandCardObject = Cards("J99", "D2");
		gm.NewTurn(0, 15f);
		Assert.Equal(new[] { "J99" }, offered());
	}

	[Fact]
	public void AfterAPassTheTurnSkipsThePassedUntilTheLastToPlayLeadsAgain()
	{
		bool[] dealt = { true, true, true, false }, passed = new bool[4];
		bool newTrick;
		// Seat 3 was not dealt. From seat 0 the turn goes to 1, then past passed seat 1 from 1 to
		// 2, then from 2 over seat 3 back to 0.
		Assert.Equal(1, CardRules.NextTurn(dealt, passed, 0, 0, 4, out newTrick));
		passed[1] = true;
		Assert.Equal(2, CardRules.NextTurn(dealt, passed, 1, 0, 4, out newTrick));
		Assert.False(newTrick);
		Assert.Equal(0, CardRules.NextTurn(dealt, passed, 2, 2, 4, out newTrick));
		Assert.False(newTrick);
		passed[0] = true;
		// With seats 0 and 1 passed, the turn skips them and seat 3 and returns to 2, the last to
		// play. It starts a new trick.
		Assert.Equal(2, CardRules.NextTurn(dealt, passed, 0, 2, 4, out newTrick));
		Assert.True(newTrick);
		// With three seats and seats 1 and 3 not dealt, the turn goes from seat 2 to seat 0.
		Assert.Equal(0, CardRules.NextTurn(new[] { true, false, true, false }, new bool[4], 2, 0, 3, out newTrick));
	}

	[Fact]
	public void TheResultPaysTheCardsLeftAsTheRoomRewards()
	{
		int[] left = { 0, 3, 10, -1 };
		long[] coins = { 0, 1000000, 1000000, 0 };
		// Winner only: 3 and 10 cards (doubled) pay the winner 3 and 20 bets.
		Assert.Equal(new long[] { 23000, -3000, -20000, 0 }, CardRules.Settle(1000, true, 0, 1, left, coins));
		// Regular: the second also takes the difference from the third; the winner's share doubles.
		Assert.Equal(new long[] { 46000, 11000, -57000, 0 }, CardRules.Settle(1000, false, 0, 2, left, coins));
		// Thirteen cards triple; nobody pays more than it holds.
		Assert.Equal(new long[] { 5000, 0, -5000, 0 }, CardRules.Settle(1000, true, 0, 1, new[] { 0, -1, 13, -1 }, new long[] { 0, 0, 5000, 0 }));
		Assert.Equal(39, CardRules.Points(13));
	}
}
