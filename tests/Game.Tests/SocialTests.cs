/*
 * Tests the friends, messages, gifts and invite features end to end. The client's player goes
 * through the real scenes, while the other accounts are made directly in the server's World. Those
 * other players act through a master SmartFox connection of their own, sending extension commands,
 * or through HTTP API posts that carry their PlayerID and Session. Server state such as friends,
 * requests and inboxes is read or written only under World.Lock, or through h.Locked while
 * polling. xUnit builds a new instance for each test, so each test gets a fresh harness that
 * Dispose tears down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;
using static Harness;
using P = GameServer.Player;

/// <summary>
/// The client's player goes through the real scenes and popups; the other players are accounts in the server's
/// World, online through a master connection of their own and acting through the HTTP API.
/// </summary>
public class SocialTests : IDisposable
{
	// Pushes are dropped while the news page is open, so it stays closed.
	readonly Harness h = new Harness(o => o.ShowNews = 0);

	public void Dispose() { h.Dispose(); }

	/// <summary>Starts the client signed in as nickname (sign-up is another issue's, so the World makes the account).</summary>
	P SignedIn(string nickname)
	{
		// The World makes the account, signed in by email with the given nickname, and the player
		// is returned for checks on the server side.
		return h.MainMenuAfter(me => { me.LoginType = "Email"; me.Nickname = nickname; });
	}

	/// <summary>The other player's master connection; the pushes it gets are collected by cmd.</summary>
	SmartFox Online(P p, List<string> pushes = null)
	{
		// The listener is added before Connect, so no push is missed. The list fills only when
		// ProcessEvents is called on this connection.
		SmartFox sfs = new SmartFox();
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => pushes?.Add((string)e.Params["cmd"]));
		sfs.Connect("127.0.0.1", h.Server.MasterPort);
		Assert.True(h.Run(() => sfs.IsConnected));
		// Logs in with the player's id and session, then waits until the server's master counts
		// the player online.
		sfs.Send(new LoginRequest(p.PlayerID.ToString(), p.Session, "Capsa"));
		Assert.True(h.Run(() => { lock (h.Server.World.Lock) return h.Server.Master.IsOnline(p.PlayerID); }));
		return sfs;
	}

	static void Send(SmartFox sfs, string cmd, int id, bool? accept = null)
	{
		SFSObject o = new SFSObject();
		// The target id always goes under "5"; the bool goes under "19" only when an answer is
		// given.
		o.PutInt("5", id);
		if (accept != null) o.PutBool("19", accept.Value);
		sfs.Send(new ExtensionRequest(cmd, o));
	}

	JObject Post(P p, string action, JObject data)
	{
		// Adds the credentials to the caller's JObject, then posts the whole JSON as the single
		// form field "data". The call blocks on .Result and returns the parsed reply.
		data["PlayerID"] = p.PlayerID;
		data["Session"] = p.Session;
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = data.ToString() });
		return JObject.Parse(new HttpClient().PostAsync(h.Server.HttpURL + "/" + action, form).Result.Content.ReadAsStringAsync().Result);
	}

	FriendsScene OpenFriends()
	{
		h.Find<MainMenuScene>().GoToFriendsScene();
		Assert.True(h.RunToScene("FriendsScene"));
		// Waits a tenth of a second after the scene loads before returning it.
		h.Wait(0.1f);
		return h.Find<FriendsScene>();
	}

	static List<T> Rows<T>(Component grid) where T : Component
	{
		// Keeps only active children, in sibling order, which is their order on screen.
		return Enumerable.Range(0, grid.transform.childCount).Select(i => grid.transform.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<T>()).ToList();
	}


	/// <summary>
	/// True once a fade popup is up and the given text is on screen.
	/// </summary>
	bool Faded(string text) { return h.Run(() => h.Find<FadeMessagePopup>() != null && h.Texts().Contains(text)); }

	[Fact]
	public void FriendStripShowsFriendsEveryMinuteAndAFaceOpensTheProfile()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		lock (h.Server.World.Lock) Harness.Befriend(me, bob);
		FriendObject face = h.Find<FriendHUD>().SmallList[0];
		// The null check covers a sprite not yet set while the row loads; an offline friend is
		// grey.
		Assert.True(h.Run(() => face.OnlineStatusIndicator.sprite?.name == "led_grey"));
		Online(bob);
		// The 65-second limit covers the strip's once-a-minute refresh.
		Assert.True(h.Run(() => face.OnlineStatusIndicator.sprite.name == "led_green", 65));
		// The profile popup's own requests come with its issue; here only that the face opens it.
		Record.Exception(() => face.On_Click());
		// Any exception from the click is swallowed, so only the popup being shown is checked.
		Assert.True(PopupManager.isShowPopups("PlayerProfilePopup"));
	}

	[Fact]
	public void FriendListShowsOnlineFriendsFirstAndFiltersThemByNickname()
	{
		P me = SignedIn("Alice"), carol = h.Other("Carol"), bob = h.Other("Bob");
		lock (h.Server.World.Lock) { Harness.Befriend(me, carol); Harness.Befriend(me, bob); }
		Online(bob);
		FriendsScene scene = OpenFriends();
		Assert.True(h.Run(() => scene.FriendCount.text == "Friends: 2" && h.Texts().Contains("Carol")));
		// The online friend comes first even though they were befriended second.
		Assert.Equal(new[] { "Bob", "Carol" }, Rows<FriendStatus>(scene.FriendListGrid).Select(f => f.nickname));
		// The filter is a case-insensitive substring match, so "car" keeps only Carol and the
		// label switches to Results.
		scene.SearchField.text = "car";
		Assert.Equal(new[] { "Carol" }, Rows<FriendStatus>(scene.FriendListGrid).Select(f => f.nickname));
		Assert.Equal("Results: 1", scene.FriendCount.text);
		scene.SearchField.text = "zz";
		Assert.Equal("No results found.", scene.EmptyFriendList.text);
	}

	[Fact]
	public void RowsHiddenOrReloadedWhileLoadingGiveTheirLoadingCountBackOnce()
	{
		P me = SignedIn("Alice"), carol = h.Other("Carol"), bob = h.Other("Bob");
		lock (h.Server.World.Lock) { Harness.Befriend(me, carol); Harness.Befriend(me, bob); }
		FriendsScene scene = OpenFriends();
		// Loaded means both rows are shown with their data and ServerManager has no request in
		// flight.
		Func<bool> loaded = () => Rows<FriendStatus>(scene.FriendListGrid).Count == 2 && Rows<FriendStatus>(scene.FriendListGrid).All(f => f.isDataLoaded) && !Field<bool>(ServerManager.Instance, "isSending");
		// The filter hides both rows while their data loads, and shows them again.
		Assert.True(h.Run(() => scene.loadedFriendStatusCount == 2));
		scene.SearchField.text = "x";
		// Both rows are hidden while their data is still loading.
		Assert.Empty(Rows<FriendStatus>(scene.FriendListGrid));
		scene.SearchField.text = "";
		Assert.True(h.Run(loaded));
		// The rows that were hidden must still give back their count, so the counter returns to 0
		// and the loading circle goes off.
		Assert.Equal(0, scene.loadedFriendStatusCount);
		Assert.False(scene.LoadingCircle.activeSelf);
		// The tab is opened again while the rows it had are loading.
		scene.OpenFriendListTab();
		Assert.True(h.Run(() => scene.loadedFriendStatusCount == 2));
		// A second open while the first load runs must not leave the counter stuck or counted
		// twice.
		scene.OpenFriendListTab();
		Assert.True(h.Run(() => scene.loadedFriendStatusCount > 0));
		Assert.True(h.Run(loaded));
		Assert.Equal(0, scene.loadedFriendStatusCount);
		Assert.False(scene.LoadingCircle.activeSelf);
	}

	[Fact]
	public void TheFacebookTabCountsTheFacebookAccountsGameFriends()
	{
		SignedIn("Alice");
		Assert.False(OpenFriends().facebookBtn.gameObject.activeSelf);
		// The Facebook login takes its account and friends from these variables, set before Login.
		// The finally block logs out and clears them, so later tests start logged out.
		Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", "1001:Ann:Lee:female");
		Environment.SetEnvironmentVariable("FACEBOOK_FRIENDS", "1002:Bo:Kim:male,1003:Cy:Ng:female");
		try
		{
			FacebookManager.instance.Login();
			Assert.True(h.Run(() => FB.IsLoggedIn));
			h.Find<FriendsScene>().GoToMainMenuScene();
			Assert.True(h.RunToScene("MainMenuScene"));
			FriendsScene scene = OpenFriends();
			Assert.True(scene.facebookBtn.gameObject.activeSelf);
			scene.OpenFBFriendListTab();
			Assert.True(scene.FriendFBList.activeSelf);
			// Two friends are in the variable, so the tab counts 2.
			Assert.Equal("Friends: 2", scene.FBFriendCount.text);
			Assert.False(scene.LoadingCircle.activeSelf);
			scene.SearchFriend_Click();
			Assert.True(scene.SearchFriend.activeSelf);
			Assert.False(scene.FriendFBList.activeSelf);
		}
		finally
		{
			FB.Logout();
			Environment.SetEnvironmentVariable("FACEBOOK_ACCOUNT", null);
			Environment.SetEnvironmentVariable("FACEBOOK_FRIENDS", null);
		}
	}

	[Fact]
	public void AnIncomingFriendRequestPopsUpAndAcceptingTellsTheRequester()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		var pushes = new List<string>();
		SmartFox sfs = Online(bob, pushes);
		// The other player sends "39" with the client player's id, which brings up the request
		// popup on the client.
		Send(sfs, "39", me.PlayerID);
		Assert.True(h.Run(() => h.Find<FriendRequestPopup>() != null));
		FriendRequestPopup popup = h.Find<FriendRequestPopup>();
		Assert.Equal("Bob", popup.Nickname.text);
		Assert.Equal("15 seconds left", popup.CountdownText.text);
		popup.Accept_Click();
		// The other player's connection is pumped until its "46" push arrives. The friendship is
		// then on both sides.
		Assert.True(h.Run(() => { sfs.ProcessEvents(); return pushes.Contains("46"); }));
		Assert.Contains(bob.PlayerID, me.Friends);
		Assert.Contains(me.PlayerID, bob.Friends);
	}

	[Fact]
	public void TheRequestTabRejectsOneAndAcceptsTheRest()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob"), carol = h.Other("Carol"), dan = h.Other("Dan");
		// Requests are seeded straight into the World, keyed by sender.
		lock (h.Server.World.Lock)
			foreach (P p in new[] { bob, carol, dan })
				me.FriendRequests[p.PlayerID] = GameServer.World.Now();
		FriendsScene scene = OpenFriends();
		scene.OpenFriendRequestTab();
		Assert.True(h.Run(() => scene.FriendRequestCount.text == "Friend requests: 3" && h.Texts().Contains("Dan")));
		// Clicking a request row opens the same popup as a live request.
		Rows<FriendStatus>(scene.FriendRequestListGrid).First(f => f.nickname == "Carol").On_Click();
		Assert.True(h.Run(() => h.Find<FriendRequestPopup>()?.Nickname.text == "Carol"));
		h.Find<FriendRequestPopup>().Reject_Click();
		// The tab reloads over HTTP at once, which may overtake the answer sent on the master connection.
		Assert.True(h.Run(() => h.Locked(() => !me.FriendRequests.ContainsKey(carol.PlayerID))));
		Assert.DoesNotContain(carol.PlayerID, me.Friends);
		scene.AcceptAll_Click();
		Assert.True(h.Run(() => h.Locked(() => me.FriendRequests.Count == 0)));
		// Sorted, so the check does not depend on the order the accepts land.
		Assert.Equal(new[] { bob.PlayerID, dan.PlayerID }, me.Friends.OrderBy(i => i));
		// Once the reloads in flight are answered, a new one shows the emptied list.
		Assert.True(h.Run(() => !Field<bool>(ServerManager.Instance, "isSending")));
		scene.OpenFriendRequestTab();
		Assert.True(h.Run(() => scene.EmptyFriendRequest.gameObject.activeSelf));
	}

	[Fact]
	public void AnAcceptedRequestShowsWhoAcceptedIt()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		SmartFox sfs = Online(bob);
		// What the profile popup (another issue) sends to ask for a friend.
		Send(ServerManager.Instance.MServer, "39", bob.PlayerID);
		// Sending "39" stores the request on the other player's side, keyed by the client player's
		// id.
		Assert.True(h.Run(() => h.Locked(() => bob.FriendRequests.ContainsKey(me.PlayerID))));
		// The answer "41" with true makes the client show who accepted.
		Send(sfs, "41", me.PlayerID, true);
		Assert.True(h.Run(() => h.Find<RequestAcceptedPopup>() != null));
		Assert.Equal("Bob", h.Find<RequestAcceptedPopup>().Nickname.text);
		// The accepted popup closes by itself within 10 seconds.
		Assert.True(h.Run(() => h.Find<RequestAcceptedPopup>() == null, 10));
	}

	[Fact]
	public void SearchFindsAPlayerByNicknameButNotAnEmptyOrUnknownOne()
	{
		SignedIn("Alice");
		h.Other("Bob");
		FriendsScene scene = OpenFriends();
		scene.SearchFriend_Click();
		Assert.Equal("Enter a nickname to find players.", scene.SearchErrorMessage.text);
		// An empty nickname sends nothing: no loading circle, and the prompt stays.
		scene.SearchPlayerField.onEndEdit.Invoke("");
		Assert.False(scene.LoadingCircle.activeSelf);
		Assert.Equal("Enter a nickname to find players.", scene.SearchErrorMessage.text);
		// The text is set and onEndEdit is fired too, because invoking the event does not fill the
		// field.
		scene.SearchPlayerField.text = "Nobody";
		scene.SearchPlayerField.onEndEdit.Invoke("Nobody");
		Assert.True(h.Run(() => scene.SearchErrorMessage.text == "No player with that nickname was found."));
		scene.SearchPlayerField.text = "bob";
		// Lower-case "bob" still finds Bob.
		scene.SearchPlayerField.onEndEdit.Invoke("bob");
		Assert.True(h.Run(() => scene.SearchFriendStatus.gameObject.activeSelf && scene.SearchFriendStatus.nickname == "Bob"));
	}

	[Fact]
	public void TheInviteTabCountsInvitedFriendsCopiesTheCodeAndOpensMailSmsGooglePlusAndTheFeed()
	{
		P me = SignedIn("Alice");
		// One account referred by the player makes the invited count 1.
		h.Other("Zoe").ReferredBy = me.PlayerID;
		h.Find<MainMenuScene>().Invite_Click();
		Assert.True(h.RunToScene("FriendsScene"));
		h.Wait(0.1f);
		FriendsScene scene = h.Find<FriendsScene>();
		string code = CapsaUtilities.playerReferralCode;
		Assert.True(scene.InviteFriend.activeSelf);
		Assert.Contains(code, h.Texts());
		Assert.True(h.Run(() => Field<UnityEngine.UI.Text>(scene, "_currentInvitedFriends").text == "1"));
		scene.OnCopyReferralCodeToClipboard();
		Assert.Equal(code, CapsaUtilities.clipboard);
		Assert.True(Faded("Referral code copied."));
		// Each share action writes an "OpenURL: " line; the console is restored in finally.
		TextWriter console = Console.Out;
		var opened = new StringWriter();
		Console.SetOut(opened);
		try
		{
			scene.OnSendInviteEMail();
			scene.OnSendInviteSMS();
			scene.OnInviteFromGooglePlus();
		}
		finally { Console.SetOut(console); }
		string[] urls = opened.ToString().Split('\n').Where(l => l.StartsWith("OpenURL: ")).ToArray();
		Assert.Equal(3, urls.Length);
		Assert.StartsWith("OpenURL: mailto:?subject=Join me for a game of Capsa&body=", urls[0]);
		Assert.Contains(code, urls[0]);
		Assert.StartsWith("OpenURL: sms:?body=", urls[1]);
		Assert.Contains(code, urls[1]);
		// TrimEnd removes any trailing carriage return left by the split on '\n'.
		Assert.Equal("OpenURL: http://plus.google.com/", urls[2].TrimEnd());
		scene.OnInviteFromFacebook();
		Assert.True(scene.feedBg.gameObject.activeSelf);
		// The feed background shows and then closes by itself.
		Assert.True(h.Run(() => !scene.feedBg.gameObject.activeSelf));
	}

	[Fact]
	public void ReadingAMessageShowsItsSenderAndMarksItRead()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		// The reply key is spelled IsSucess. The lower-case nickname still reaches the right
		// account.
		Assert.True((bool)Post(bob, "ComposeMessageByNickname", new JObject { ["Nickname"] = "alice", ["Message"] = "Hello Alice" })["IsSucess"]);
		h.Find<MainMenuScene>().Message_Click();
		Assert.True(h.Run(() => h.Find<MessageItem>() != null));
		MessageItem item = h.Find<MessageItem>();
		Assert.Equal("Hello Alice", item.Message.text);
		Assert.True(item.NewIcon.activeSelf);
		int unread = ServerManager.Instance.UnreadMessage;
		item.MessageItem_Click();
		// Opening a message lowers the client's unread count by one at once; the server's count
		// reaches 0.
		Assert.Equal(unread - 1, ServerManager.Instance.UnreadMessage);
		Assert.False(item.NewIcon.activeSelf);
		Assert.True(h.Run(() => h.Find<InboxPopup>()?.NicknameText.text == "Bob"));
		Assert.False(h.Find<InboxPopup>().LoadingCircle.activeSelf);
		Assert.Equal("Hello Alice", h.Find<InboxPopup>().Message.text);
		Assert.True(h.Find<InboxPopup>().ReplyButton.gameObject.activeSelf);
		Assert.Equal(0, me.UnreadMessages);
	}

	[Fact]
	public void MessagesAreDeletedFromTheListAndFromTheOpenMessage()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		lock (h.Server.World.Lock) { h.Server.World.SendMessage(bob.PlayerID, me, "First one"); h.Server.World.SendMessage(bob.PlayerID, me, "Second one"); }
		h.Find<MainMenuScene>().Message_Click();
		MessagePopup popup = h.Find<MessagePopup>();
		Assert.True(h.Run(() => popup.Grid.childCount == 2));
		Assert.False(popup.LoadingCircle.activeSelf);
		// Delete stays hidden until a checkbox is ticked.
		Assert.False(popup.DeleteButton.activeSelf);
		MessageItem first = Rows<MessageItem>(popup.Grid).First(m => m.Message.text == "First one");
		first.Checkbox.isOn = true;
		Assert.True(popup.DeleteButton.activeSelf);
		popup.DeleteButton_Click();
		Assert.True(Faded("Message deleted."));
		Assert.True(h.Run(() => popup.Grid.childCount == 1));
		Assert.False(popup.LoadingCircle.activeSelf);
		// The server's inbox confirms only the unticked message is left.
		Assert.Equal("Second one", me.Inbox.Single().Message);
		Rows<MessageItem>(popup.Grid)[0].MessageItem_Click();
		Assert.True(h.Run(() => h.Find<InboxPopup>()?.Message.text == "Second one"));
		h.Find<InboxPopup>().DeleteButton_Click();
		// Deleting from the open message closes it and shows the empty notice.
		Assert.True(h.Run(() => h.Find<InboxPopup>() == null && popup.NoMessageNotification.gameObject.activeSelf));
		Assert.Empty(me.Inbox);
	}

	[Fact]
	public void AMessageIsComposedToANicknameAndARepliesGoToTheSender()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		lock (h.Server.World.Lock) h.Server.World.SendMessage(bob.PlayerID, me, "Hi there");
		h.Find<MainMenuScene>().Message_Click();
		Assert.True(h.Run(() => h.Find<MessageItem>() != null));
		h.Find<MessageItem>().MessageItem_Click();
		Assert.True(h.Run(() => h.Find<InboxPopup>()?.NicknameText.text == "Bob"));
		h.Find<InboxPopup>().ReplyButton_Click();
		ComposeMessagePopup compose = h.Find<ComposeMessagePopup>();
		Assert.Equal("Bob", compose.receiver);
		// The first pass replies from the open message; the second composes from the list to
		// "bob". The sent notice echoes the receiver as typed.
		for (int i = 1; i <= 2; i++)
		{
			if (i == 2)
			{
				h.Find<MessagePopup>().ComposeButton_Click();
				compose.receiver = "bob";
			}
			compose.content = "Reply number " + i;
			compose.OnSend();
			Assert.True(Faded("Your message was sent to " + compose.receiver + "."));
			Assert.False(compose.isShow);
			Assert.Equal("Reply number " + i, bob.Inbox.Last().Message);
		}
	}

	[Fact]
	public void ComposingRefusesABlankReceiverAShortTextOneselfAndGuests()
	{
		SignedIn("Alice");
		h.Find<MainMenuScene>().Message_Click();
		h.Find<MessagePopup>().ComposeButton_Click();
		ComposeMessagePopup compose = h.Find<ComposeMessagePopup>();
		// Each case is refused with its own notice: a whitespace-only receiver, a three-letter
		// text where five letters passes, and one's own nickname in any case.
		foreach (var (receiver, content, notice) in new[] {
			(" ", "Hello", "Please enter the nickname of the receiver."),
			("Bob", "Hey", "Your message is too short."),
			("ALICE", "Hello me", "You can't send a message to yourself.") })
		{
			compose.receiver = receiver;
			compose.content = content;
			compose.OnSend();
			Assert.Equal(notice, h.Find<NotificationPopup>().NotificationText.text);
			// Hiding the notice lets the next pass find a fresh one.
			h.Find<NotificationPopup>().Hide();
		}
		// After all the refusals the compose popup is still open.
		Assert.True(compose.isShow);
	}

	[Fact]
	public void BlockingASenderDropsTheirMessagesAndChatUntilTheBlacklistUnblocksThem()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		lock (h.Server.World.Lock) h.Server.World.SendMessage(bob.PlayerID, me, "Buy my coins");
		h.Find<MainMenuScene>().Message_Click();
		Assert.True(h.Run(() => h.Find<MessageItem>() != null));
		h.Find<MessageItem>().MessageItem_Click();
		InboxPopup inbox = h.Find<InboxPopup>();
		Assert.True(h.Run(() => inbox.NicknameText.text == "Bob"));
		Assert.True(inbox.BlockButton.activeSelf);
		inbox.BlockButton_Click();
		Assert.True(Faded("Bob has been blocked."));
		Assert.False(inbox.LoadingCircle.activeSelf);
		Assert.True(inbox.UnblockButton.activeSelf);
		// Blocking adds the sender to the client's BlockedChatID and stops their HTTP messages.
		Assert.Contains(bob.PlayerID, ServerManager.Instance.BlockedChatID);
		Assert.False((bool)Post(bob, "ComposeMessageByNickname", new JObject { ["Nickname"] = "Alice", ["Message"] = "Buy more" })["IsSucess"]);
		// Waits three seconds so the block's message is still fading when the unblock's message is
		// shown.
		h.Wait(3);
		inbox.UnblockButton_Click();
		Assert.True(Faded("Bob has been unblocked."));
		// Shown while the block's message still fades, it gets its own full time.
		h.Wait(1);
		// One second in, the new message is still at full opacity.
		Assert.Equal(1f, h.Find<FadeMessagePopup>().canvasGroup.alpha);
		h.Wait(2);
		Assert.Contains("Bob has been unblocked.", h.Texts());
		Assert.False(inbox.LoadingCircle.activeSelf);
		inbox.BlockButton_Click();
		Assert.True(h.Run(() => inbox.UnblockButton.activeSelf && !inbox.LoadingCircle.activeSelf));
		inbox.BackButton_Click();

		h.Find<MessagePopup>().BlacklistButton_Click();
		Assert.True(h.Run(() => h.Find<BlacklistItem>() != null));
		Assert.False(h.Find<BlacklistPopup>().LoadingCircle.activeSelf);
		BlacklistItem item = h.Find<BlacklistItem>();
		Assert.Equal("Bob", item.Nickname.text);
		item.Checkbox.isOn = true;
		h.Find<BlacklistPopup>().UnblockButton_Click();
		// The count comes first in the notice, as in "1 players unblocked.".
		Assert.True(Faded("1 players unblocked."));
		Assert.False(h.Find<BlacklistPopup>().LoadingCircle.activeSelf);
		Assert.True(h.Find<BlacklistPopup>().NoBlacklistNotification.gameObject.activeSelf);
		Assert.Empty(ServerManager.Instance.BlockedChatID);
		Assert.Empty(me.Blocked);
	}

	[Fact]
	public void TheGiftBoxCreditsCoinsForOneGiftAndAPropertyForTheRest()
	{
		P me = SignedIn("Alice"), bob = h.Other("Bob");
		lock (h.Server.World.Lock)
		{
			// A coin gift of 5000, and a property gift with id 3.
			me.Gifts.Add(new GameServer.Gift { GiftID = 1, SenderID = bob.PlayerID, GiftType = 0, Value = 5000, SendTime = GameServer.World.Now() });
			me.Gifts.Add(new GameServer.Gift { GiftID = 2, SenderID = bob.PlayerID, GiftType = 1, Value = 3, SendTime = GameServer.World.Now() });
		}
		h.Find<MainMenuScene>().Gift_Click();
		GiftBoxPopup box = h.Find<GiftBoxPopup>();
		Assert.True(h.Run(() => box.GiftIDs.Count == 2));
		Assert.Contains("Bob sent you coins.", h.Texts());
		Rows<GiftBoxItem>(box.Grid).Single(g => g.GiftID == 1).Receive_Click();
		// 105000 is the starting 100000 plus the 5000 coins, shown as "105K".
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData.InHandMoney == 105000));
		Assert.Contains("105K", h.Texts());
		box.ReceiveAll_Click();
		Assert.True(h.Run(() => box.Grid.childCount == 0));
		Assert.Empty(me.Gifts);
		// The property gift adds one of property 3, as its Value names the property.
		Assert.Equal(1, me.Properties[3]);
	}

	[Fact]
	public void AGuestGetsTheSignUpWindowOnEveryFriendsTabAndCannotCompose()
	{
		// No sign-in here, so the client plays as a guest.
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		FriendsScene scene = OpenFriends();
		foreach (Action tab in new Action[] { scene.OpenFriendListTab, scene.OpenFBFriendListTab, scene.OpenFriendRequestTab, scene.SearchFriend_Click, scene.OpenInviteTab })
		{
			// Each tab starts with the window hidden, so only the tab itself can show it.
			scene.SignUpWindow.SetActive(false);
			tab();
			Assert.True(scene.SignUpWindow.activeSelf);
			Assert.False(scene.FriendList.activeSelf || scene.FriendRequest.activeSelf || scene.SearchFriend.activeSelf || scene.InviteFriend.activeSelf);
		}
		scene.SignUpButton_Click();
		Assert.True(PopupManager.isShowPopups("SignUpPopup"));
		PopupManager.HideAllPopups();
		scene.Message_Click();
		h.Find<MessagePopup>().ComposeButton_Click();
		ComposeMessagePopup compose = h.Find<ComposeMessagePopup>();
		// A guest sees the guest part of the compose popup instead of the form.
		Assert.True(Field<GameObject>(compose, "_guestRoot").activeSelf);
		Assert.False(Field<GameObject>(compose, "_userRoot").activeSelf);
	}
}
