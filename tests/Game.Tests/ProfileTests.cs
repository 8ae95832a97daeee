/*
 * Tests the profile scene and another player's profile popup through the real scenes, against
 * accounts kept in the Harness server's World. Start logs in as the local account after a setup
 * callback has edited it on the server, and the other accounts are made with h.Other. Profile,
 * Search and Shown take the test on from the main menu to the scene or popup under test.
 * Server-side state is read through h.Locked or under World.Lock, so each check compares what the
 * client shows with what the World recorded. The constructor and Dispose reset process-wide state:
 * the popup's static profile cache and the PICK_IMAGE_FILE variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using GameServer;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;
using P = GameServer.Player;

/// <summary>
/// The profile scene and another player's profile popup, through the real scenes and popups; the other players
/// are accounts in the server's World.
/// </summary>
public class ProfileTests : IDisposable
{
	// Pushes are dropped while the news page is open, so it stays closed.
	readonly Harness h = new Harness(o => o.ShowNews = 0);
	/// <summary>
	/// The server's record of the local account, set by Start. Tests read it only under the World
	/// lock.
	/// </summary>
	P me;

	// The popup's cache of profiles by id outlives the engine, and ids start again on each test's server.
	public ProfileTests() { PlayerProfilePopup.g_proFileJson.Clear(); }

	public void Dispose()
	{
		// The picture test sets this variable for the image picker, so it is cleared here before
		// the next test in the process.
		Environment.SetEnvironmentVariable("PICK_IMAGE_FILE", null);
		h.Dispose();
	}

	/// <summary>At the main menu as Alice: an e-mail account when signedIn (sign-up is another issue's, so the World
	/// makes it), else the guest the first start makes; setup changes the account before the login.</summary>
	void Start(Action<P> setup = null, bool signedIn = true)
	{
		// The setup runs on the server's account before the login, so the client loads the changed
		// values the first time.
		me = h.MainMenuAfter(p =>
		{
			if (signedIn) { p.LoginType = "Email"; p.Nickname = "Alice"; }
			setup?.Invoke(p);
		});
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData != null && ServerManager.Instance.MServer.IsConnected));
	}

	ProfileScene Profile(Action<P> setup = null, bool signedIn = true)
	{
		Start(setup, signedIn);
		h.Find<ProfileObject>().OnClick();
		Assert.True(h.RunToScene("ProfileScene"));
		ProfileScene scene = h.Find<ProfileScene>();
		// The user data has come once the diamond display is reset.
		Assert.True(h.Run(() => scene.DiamondAmount.GetComponent<Text>().text != ""));
		return scene;
	}

	/// <summary>
	/// Succeeds only when a fade popup is up and the text is on screen, within the short limit of
	/// 5.
	/// </summary>
	bool Faded(string text) { return h.Run(() => h.Find<FadeMessagePopup>() != null && h.Texts().Contains(text), 5); }

	/// <summary>The player's profile popup, from the search row of the friends scene (J55).</summary>
	PlayerProfilePopup Search(P other)
	{
		// Search starts from the main menu, so Start must have run and no other scene may be open.
		h.Find<MainMenuScene>().GoToFriendsScene();
		Assert.True(h.RunToScene("FriendsScene"));
		FriendsScene scene = h.Find<FriendsScene>();
		scene.SearchFriend_Click();
		scene.SearchPlayerField.text = other.Nickname;
		// Setting the text does not raise onEndEdit, and onEndEdit is what sends the search, so it
		// is raised by hand.
		scene.SearchPlayerField.onEndEdit.Invoke(other.Nickname);
		Assert.True(h.Run(() => scene.SearchFriendStatus.gameObject.activeSelf && scene.SearchFriendStatus.nickname == other.Nickname));
		scene.SearchFriendStatus.On_Click();
		return Shown(other);
	}

	PlayerProfilePopup Shown(P other)
	{
		PlayerProfilePopup popup = (PlayerProfilePopup)PopupManager.GetPopup("PlayerProfilePopup", false);
		// The popup can be reused, so the test also waits until it shows this player's nickname,
		// not one shown before.
		Assert.True(h.Run(() => popup.isShow && popup.Nickname.text == other.Nickname));
		return popup;
	}

	[Fact]
	public void HistoryPropertiesAndAchievementsShowTheRecordAndEarnTheRewardsOnce()
	{
		int[] owned = { 1, 2, 3, 11, 12, 13, 21, 22, 23 };
		ProfileScene scene = Profile(p => { p.WinCount = 10; p.TotalMatchPlayed = 40; foreach (int id in owned) p.Properties[id] = 1; });
		// 10 wins out of 40 matches is 25.00%.
		Assert.Equal("10 (25.00%)", scene.WinCount.text);

		scene.PropertyTab_Click();
		// Nine properties fill two pages: the first holds the store tile and 8 properties, and the
		// second holds the ninth.
		Assert.True(h.Run(() => scene.PropertyGridCount == 2 && scene.PropertyGrid.Count == 2 && scene.PropertyGrid[1].transform.childCount == 1));
		// The first page keeps its store tile before its 8 properties.
		Assert.Equal(9, scene.PropertyGrid[0].transform.childCount);
		Assert.Contains("Get more properties in the store!", h.Texts());
		Assert.Equal(new[] { true, true, false }, scene.PageIndicator.Take(3).Select(i => i.gameObject.activeSelf));
		// Dragging from x 600 to x 100 swipes to the second page, and its indicator turns fully
		// opaque (alpha 255).
		Input.mousePosition = new Vector3(600, 300);
		scene.PropertyGrid[0].OnBeginDrag();
		Input.mousePosition = new Vector3(100, 300);
		scene.PropertyGrid[0].OnEndDrag();
		Assert.Equal(255, ((Color32)scene.PageIndicator[1].color).a);

		scene.ArchiveTab_Click();
		Assert.True(h.Run(() => h.Texts().Contains("Millionaire")));
		List<AchievementItem> items = Engine.ActiveComponents<AchievementItem>();
		Assert.Equal(new[] { "First Victory", "Rising Star", "Card Shark" }, items.Take(3).Select(i => i.AchievementName.text));
		// With 10 wins the first two achievements are earned and drawn at full colour; the third
		// stays faded.
		Assert.Equal(new[] { false, false, true }, items.Take(3).Select(i => i.AchievementIcon.color.a < 1));
		items[1].OnItem_Click();
		Assert.Contains("Win 10 games.", h.Texts());
		Assert.Contains("Rewards : 50K Coins", h.Texts());

		// Asking for the achievements a second time must not grant them again, so the gift box
		// holds just the two rewards, 10000 and 50000 coins, with IDs 0 and 1.
		ServerManager.Instance.GetPlayerAchievement(me.PlayerID);
		h.Wait(1);
		List<Gift> gifts = h.Locked(() => me.Gifts.ToList());
		Assert.Equal(new[] { (0, 0, 10000, 0), (0, 0, 50000, 1) }, gifts.Select(g => (g.SenderID, g.GiftType, g.Value, (int)g.ExtraMessage["ID"])));
	}

	[Fact]
	public void ANicknameNeedsSixToSixteenCharactersIsFreeOnceThenCostsCoins()
	{
		// The first change is free, so the 150000 balance is unchanged after it; the second costs
		// 100000 and leaves 50000.
		ProfileScene scene = Profile(p => p.InHandMoney = 150000);
		scene.ChangeNicknameClick();
		NicknamePopup popup = h.Find<NicknamePopup>();
		popup.NicknameField.text = "Ali";
		popup.OK_Click();
		Assert.Equal("Your nickname needs at least 6 characters.", popup.ErrorText.text);
		popup.NicknameField.text = "AliceOfTheCards20chr";
		popup.OK_Click();
		Assert.Equal("Your nickname can have at most 16 characters.", popup.ErrorText.text);
		popup.NicknameField.text = "AliceCards";
		popup.OK_Click();
		Assert.True(h.Run(() => !popup.isShow && scene.Nickname.text == "AliceCards"));
		Assert.Equal(150000, h.Locked(() => me.InHandMoney));

		scene.ChangeNicknameClick();
		Assert.Equal("Changing your nickname again costs 100,000 coins.", popup.DescriptionText.text);
		popup.NicknameField.text = "AliceCards2";
		popup.OK_Click();
		Assert.True(h.Run(() => !popup.isShow && scene.CurrentCoins.text == "50,000"));
		Assert.Equal(("AliceCards2", 50000L), h.Locked(() => (me.Nickname, me.InHandMoney)));

		scene.ChangeNicknameClick();
		popup.NicknameField.text = "AliceCards3";
		popup.OK_Click();
		// 50000 is under the 100000 price, so both the nickname and the balance stay as they were.
		Assert.True(h.Run(() => popup.ErrorText.text == "You need 100,000 coins to change your nickname."));
		Assert.Equal(("AliceCards2", 50000L), h.Locked(() => (me.Nickname, me.InHandMoney)));
		// The refusal stays on screen, without the loading popup, until the user closes it.
		h.Wait(6);
		Assert.True(popup.isShow);
		Assert.Equal("You need 100,000 coins to change your nickname.", popup.ErrorText.text);
		Assert.False(PopupManager.isShowPopups("LoadingTransactionPopup"));
	}

	[Fact]
	public void AnEmptiedNicknameFieldSendsTheOwnNicknameWhichIsRefusedUncharged()
	{
		// The field is emptied and the edit events are raised as typing would raise them. The name
		// sent is the account's own nickname, which is refused with no charge: both the client
		// display and the server keep 150000.
		ProfileScene scene = Profile(p => { p.InHandMoney = 150000; p.Nickname = "AliceSmith"; p.FreeNickname = 0; });
		scene.ChangeNicknameClick();
		NicknamePopup popup = h.Find<NicknamePopup>();
		popup.NicknameField.text = "";
		popup.OnEditNickChange("");
		popup.OnEditNickEnd("");
		popup.OK_Click();
		Assert.True(h.Run(() => popup.ErrorText.text == "This is already your nickname."));
		Assert.Equal(("150,000", 150000L), (scene.CurrentCoins.text, ServerManager.Instance.PlayerData.InHandMoney));
		Assert.Equal(150000, h.Locked(() => me.InHandMoney));
	}

	[Fact]
	public void TheIntroductionHasAtMostSeventyFiveCharacters()
	{
		ProfileScene scene = Profile();
		scene.ChangePersonalMessageClick();
		PersonalMessagePopup popup = h.Find<PersonalMessagePopup>();
		// 76 characters is one over the limit.
		popup.PMField.text = new string('a', 76);
		popup.OK_Click();
		Assert.Equal("Your introduction can have at most 75 characters.", popup.ErrorText.text);
		popup.PMField.text = "Capsa every night.";
		popup.OK_Click();
		Assert.True(h.Run(() => !popup.isShow && scene.PersonalMessage.text == "Capsa every night."));
		Assert.Equal("Capsa every night.", h.Locked(() => me.PersonalMessage));
	}

	[Fact]
	public void APictureFromTheCameraIsCroppedUploadedAndServedByTheImageURL()
	{
		// A second account with no picture makes the not-found check below possible.
		P bob = h.Other("Bobby");
		ProfileScene scene = Profile();
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
		// A 1024 by 768 image, so 4:3 landscape.
		File.WriteAllBytes(file, new Texture2D(1024, 768).EncodeToPNG());
		Environment.SetEnvironmentVariable("PICK_IMAGE_FILE", file);
		scene.ChangeProfilePictureClick();
		UploadPicturePopup popup = h.Find<UploadPicturePopup>();
		// The gallery path goes straight to the crop view without opening a FileBrowser. It is
		// cancelled so the camera path can be tried next.
		popup.GetImageFromGallery();
		Assert.True(h.Run(() => h.Texts().Contains("Crop")));
		Assert.Null(h.Find<FileBrowser>());
		popup.OnCancel();
		popup.GetImageFromCamera();
		Assert.True(h.Run(() => h.Texts().Contains("Crop")));
		// A 4:3 landscape photo fits the crop view, at most 725 by 512.
		Vector2 view = Field<RectTransform>(popup, "_cropSourceImageRectTransform").sizeDelta;
		Assert.True(view.x <= 725 && view.y <= 512 && view.x >= 682, view.ToString());
		Assert.True(Field<RectTransform>(popup, "_cropHandleRectTransform").sizeDelta.y <= 512);
		popup.OnCrop();
		popup.UsePicture_Click();
		// After the upload the profile photo is 100 pixels wide, and the server has stored the
		// picture bytes.
		Assert.True(h.Run(() => scene.Photo.texture.width == 100 && h.Locked(() => me.Picture) != null));

		var http = new HttpClient();
		// The image URL serves exactly the stored bytes for this account, and answers not found
		// for an account with no picture.
		Assert.Equal(h.Locked(() => me.Picture), http.GetByteArrayAsync(h.Server.HttpURL + "/images/" + me.PlayerID + ".jpg").Result);
		Assert.Equal(HttpStatusCode.NotFound, http.GetAsync(h.Server.HttpURL + "/images/" + bob.PlayerID + ".jpg").Result.StatusCode);
		// After a relaunch the client fetches the uploaded photo at login.
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.PlayerPhoto != null && ServerManager.Instance.PlayerPhoto.width == 100));
	}

	[Fact]
	public void ThePropertiesComingAfterTheProfileIsLeftFindNoHandlerOfIt()
	{
		ProfileScene scene = Profile(p => p.Properties[31] = 1);
		// The server is slow: the properties come after the user has gone on to the friends scene.
		lock (h.Server.World.Lock)
		{
			scene.PropertyTab_Click();
			scene.GoToFriendsScene();
			Assert.True(h.RunToScene("FriendsScene"));
			var handlers = Field<ServerManager.OnResponseReceived>(ServerManager.Instance, "OnGetPlayerProperty");
			Assert.DoesNotContain(handlers == null ? new Delegate[0] : handlers.GetInvocationList(), d => d.Target == (object)scene);
		}
		h.Wait(1);
	}

	[Fact]
	public void TheActiveGirlIsChosenAmongTheGirlsOwned()
	{
		// Girl 2 is owned until ten days from now, since 86400 seconds make a day.
		ProfileScene scene = Profile(p => p.Girls[2] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 10 * 86400);
		scene.ChangeGirl_Click();
		// Six girls are shown, and only the owned one is marked as bought.
		Assert.True(h.Run(() => Engine.ActiveComponents<PopupCapsagirlObjects>().Count == 6));
		PopupCapsagirlObjects girl = Assert.Single(Engine.ActiveComponents<PopupCapsagirlObjects>(), g => g.isBought);
		Assert.Equal("Angelica", girl.txtName.text);
		girl.SelectCapsaGirl();
		Assert.True(h.Run(() => scene.ActiveGirlName.text == "Angelica"));
		Assert.Equal("Time left: 10 days", scene.ActiveGirlExpiryDate.text);
		Assert.Equal(2, h.Locked(() => me.ActiveGirl));
	}

	[Fact]
	public void SellingAPropertyPaysItsSellPrice()
	{
		ProfileScene scene = Profile(p => p.Properties[31] = 1);
		scene.PropertyTab_Click();
		Assert.True(h.Run(() => h.Find<ProfilePropertyItem>() != null));
		h.Find<ProfilePropertyItem>().Property_Click();
		Assert.Contains("Sell for 180,000 Coins", h.Texts());
		h.Find<PropertyPopup>().SellProperty();
		// The sale pays 180000 on top of the starting 100000, which makes 280000, and the property
		// leaves both the list and the account.
		Assert.True(h.Run(() => scene.CurrentCoins.text == "280,000" && h.Find<ProfilePropertyItem>() == null));
		Assert.Equal(280000, h.Locked(() => me.InHandMoney));
		Assert.Empty(h.Locked(() => me.Properties));
	}

	[Fact]
	public void AnOwnedPropertyIsGivenToAFriend()
	{
		P bob = h.Other("Bobby");
		// The account holds two of property 31, so one stays after the gift.
		ProfileScene scene = Profile(p => { p.Properties[31] = 2; Harness.Befriend(p, bob); });
		scene.PropertyTab_Click();
		Assert.True(h.Run(() => h.Find<ProfilePropertyItem>() != null));
		ProfilePropertyItem item = h.Find<ProfilePropertyItem>();
		item.Property_Click();
		h.Find<PropertyPopup>().GiftOwnedPropertyToFriends();
		Assert.True(h.Run(() => h.Find<GiftFriendObject>() != null));
		h.Find<GiftFriendObject>().SelectFriends();
		h.Find<GiftToFriendPopup>().GiveToFriend_Click();
		Assert.True(Faded("Your gift was sent!"));
		Assert.Equal(1, item.Quantity);
		Gift gift = h.Locked(() => Assert.Single(bob.Gifts));
		// Gift type 1 is a property, with the property id as its value; coin gifts use type 0.
		Assert.Equal((me.PlayerID, 1, 31), (gift.SenderID, gift.GiftType, gift.Value));
		// The gift takes one from the held quantity and adds one to GiftsSent.
		Assert.Equal((1, 1), h.Locked(() => (me.Properties[31], me.GiftsSent)));
	}

	[Fact]
	public void AGuestIsAskedToSignInAndSignsInFromTheProfile()
	{
		P account = h.Other("Carla");
		// The credentials are set on the server so that the guest can sign in as this account
		// below.
		lock (h.Server.World.Lock) { account.LoginID = "carla01"; account.Password = "secret1"; }
		ProfileScene scene = Profile(signedIn: false);
		foreach (Action edit in new Action[] { scene.ChangeNicknameClick, scene.ChangePersonalMessageClick, scene.ChangeProfilePictureClick, scene.ChangeGirl_Click })
		{
			edit();
			// Of the five popups, only RestrictPopup may show: a guest cannot reach any of the
			// editors.
			Assert.Equal(new[] { "RestrictPopup" }, new[] { "RestrictPopup", "NicknamePopup", "PersonalMessagePopup", "UploadPicturePopup", "CapsaGirlPopup" }.Where(PopupManager.isShowPopups));
			h.Find<RestrictPopup>().Cancel_Click();
		}

		scene.ChangeNicknameClick();
		h.Find<RestrictPopup>().OK_Click();
		SignInPopup signIn = h.Find<SignInPopup>();
		// Type enters the values into the popup's private fields, as the user would type them.
		Type(signIn, "_ID", "carla01");
		Type(signIn, "_password", "secret1");
		signIn.OnSignIn();
		Assert.True(h.Run(() => scene.PlayerID.text == "carla01" && scene.Nickname.text == "Carla"));
		Assert.True(scene.SignOutButton.gameObject.activeSelf);
		Assert.False(scene.signInText.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AnotherPlayersProfileOpensFromASearchOrAFriendRowAndAsksToBeFriends()
	{
		P bob = h.Other("Bobby"), carol = h.Other("Carol");
		var pushes = new List<string>();
		// A second SmartFox client logs in as the other account, so that account is online and can
		// receive the friend request as a push.
		SmartFox sfs = new SmartFox();
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => pushes.Add((string)e.Params["cmd"]));
		sfs.Connect("127.0.0.1", h.Server.MasterPort);
		Assert.True(h.Run(() => sfs.IsConnected));
		sfs.Send(new LoginRequest(bob.PlayerID.ToString(), bob.Session, "Capsa"));
		Assert.True(h.Run(() => h.Locked(() => h.Server.Master.IsOnline(bob.PlayerID))));
		Start(p => Harness.Befriend(p, carol));

		PlayerProfilePopup popup = Search(bob);
		Assert.True(popup.AddFriendButton.activeSelf);
		popup.AddFriend_Click();
		// The SmartFox client hands out events only when ProcessEvents is called, so it is pumped
		// inside the poll until the push arrives.
		Assert.True(h.Run(() => { sfs.ProcessEvents(); return pushes.Contains("40"); }));
		Assert.True(h.Locked(() => bob.FriendRequests.ContainsKey(me.PlayerID)));
		Assert.False(popup.AddFriendButton.activeSelf);
		popup.Hide();

		FriendsScene scene = h.Find<FriendsScene>();
		scene.OpenFriendListTab();
		Assert.True(h.Run(() => h.Find<FriendStatus>() != null && h.Find<FriendStatus>().nickname == "Carol"));
		h.Find<FriendStatus>().On_Click();
		// The other player is already a friend, so the popup hides its add-friend button.
		Assert.False(Shown(carol).AddFriendButton.activeSelf);
		sfs.Disconnect();
	}

	[Fact]
	public void CoinsGoToThePlayersGiftBoxUpToThirtyPercentOfTheBalance()
	{
		P bob = h.Other("Bobby");
		Start();
		Search(bob).TransferCoins_Click();
		TransferCoinsPopup transfer = h.Find<TransferCoinsPopup>();
		Assert.Equal("20K", transfer.MaxText.text);
		transfer.PlusButton_Click();
		long amount = transfer.GetAmount();
		transfer.SendButton_Click();
		Assert.True(Faded("Coins sent!"));
		Assert.False(PopupManager.isShowPopups("PlayerProfilePopup"));
		// The client's balance drops by exactly the amount sent, from the starting 100000.
		Assert.Equal(100000 - amount, ServerManager.Instance.PlayerData.InHandMoney);
		Gift gift = h.Locked(() => Assert.Single(bob.Gifts));
		Assert.Equal((me.PlayerID, 0, (int)amount), (gift.SenderID, gift.GiftType, gift.Value));

		// Coins spent since the popup showed the balance: the same amount is now over the cap.
		lock (h.Server.World.Lock) me.InHandMoney = 10000;
		h.Find<FriendsScene>().SearchFriendStatus.On_Click();
		Shown(bob).TransferCoins_Click();
		transfer.PlusButton_Click();
		transfer.SendButton_Click();
		Assert.True(h.Run(() => h.Find<NotificationStorePopup>() != null && h.Texts().Contains("You can send at most 30% of your coins.")));
		Assert.Equal(10000, h.Locked(() => me.InHandMoney));
		Assert.Single(bob.Gifts);

		// With 1,000 coins, 30% is under the smallest step: the popup offers that step alone, not the last one's maximum.
		lock (h.Server.World.Lock) me.InHandMoney = 1000;
		h.Find<NotificationStorePopup>().OnClick();
		transfer.CloseButtonClick();
		h.Find<PlayerProfilePopup>().Hide();
		h.Find<FriendsScene>().GoToMainMenuScene();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData.InHandMoney == 1000));
		Search(bob).TransferCoins_Click();
		// 30% of 1000 is 300, under the 500 step.
		Assert.Equal(("500", 0f), (transfer.MaxText.text, transfer.AmountSlider.maxValue));
		transfer.PlusButton_Click();
		Assert.Equal(500, transfer.GetAmount());
	}

	[Fact]
	public void AReportIsSentAtMostOnceAMinute()
	{
		P bob = h.Other("Bobby");
		Start();
		Search(bob).Report_Click();
		h.Find<ReportPlayerPopup>().ReportBehaviour_Click();
		Assert.True(Faded("Thank you. Your report has been sent."));
		Assert.True(h.Run(() => h.Locked(() => h.Server.World.Reports.Count) == 1));
		// The behaviour report is recorded with reporter, target and report type 3.
		Assert.Equal((me.PlayerID, bob.PlayerID, 3), h.Locked(() => { var r = h.Server.World.Reports[0]; return ((int)r["ReporterID"], (int)r["TargetID"], (int)r["ReportType"]); }));

		h.Find<FriendsScene>().SearchFriendStatus.On_Click();
		Shown(bob).Report_Click();
		// A second report right after the first does not open the popup.
		Assert.False(PopupManager.isShowPopups("ReportPlayerPopup"));
		// With ReportTimer set to the current UTC ticks, the popup opens again.
		PlayerPrefs.SetString("ReportTimer", DateTime.UtcNow.Ticks.ToString());
		Shown(bob).Report_Click();
		Assert.True(PopupManager.isShowPopups("ReportPlayerPopup"));
	}

	[Fact]
	public void APropertyGiftGoesToThePlayersGiftBox()
	{
		P bob = h.Other("Bobby");
		Start(p => { p.Properties[21] = 1; p.Properties[31] = 1; });
		Search(bob).SendGift_Click();
		// Both owned properties are offered. Sending gives away property 21 and leaves only 31.
		Assert.True(h.Run(() => Engine.ActiveComponents<PropertyToggle>().Count == 2));
		h.Find<SendGiftPopup>().GiftButton_Click();
		Assert.True(Faded("Your gift was sent!"));
		Gift gift = h.Locked(() => Assert.Single(bob.Gifts));
		Assert.Equal((me.PlayerID, 1, 21), (gift.SenderID, gift.GiftType, gift.Value));
		Assert.Equal(new[] { 31 }, h.Locked(() => me.Properties.Keys.ToArray()));
	}

	[Fact]
	public void APlayerIsBlockedFromTheProfile()
	{
		P bob = h.Other("Bobby");
		Start();
		PlayerProfilePopup popup = Search(bob);
		popup.Block_Click();
		Assert.True(Faded("Bobby has been blocked."));
		Assert.False(popup.BlockButton.activeSelf);
		// The block is recorded both on the server and in the client's blocked chat list.
		Assert.True(h.Locked(() => me.Blocked.ContainsKey(bob.PlayerID)));
		Assert.Contains(bob.PlayerID, ServerManager.Instance.BlockedChatID);
	}

	[Fact]
	public void TheProfileOpensFromATableCardAndASeat()
	{
		P rival = h.Other("Rival");
		Room r = new Room { BaseBet = 1000, Mission = true };
		Start();
		lock (h.Server.World.Lock)
		{
			// The other account sits down first, so card 0 shows it in seat 0, which
			// ShowProfile_Click(0) opens.
			h.Server.World.Sit(rival, h.Server.World.AddRoom(r));
			LobbyCommands.Changed(h.Server, r);
		}
		h.Find<MainMenuScene>().GoToFindRoomScene();
		Assert.True(h.RunToScene("FindRoomScene"));
		FindRoomScene scene = h.Find<FindRoomScene>();
		Assert.True(h.Run(() => scene.tableObjects[0].gameObject.activeSelf && scene.tableObjects[0].roomKey == r.Key));
		scene.tableObjects[0].ShowProfile_Click(0);
		Shown(rival).Hide();

		scene.tableObjects[0].JoinRoom_Click();
		Assert.True(h.RunToScene("RoomScene"));
		Assert.True(h.Run(() => GameManager.Instance != null && GameManager.Instance.Players.Any(p => p.PlayerID == rival.PlayerID)));
		// In the room scene the same profile opens from the other player's seat.
		GameManager.Instance.Players.First(p => p.PlayerID == rival.PlayerID).ShowProfile_Click();
		Shown(rival);
	}
}
