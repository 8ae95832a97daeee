/*
 * Runs the client's lobby flow end to end against the Harness server. Each test starts the client
 * and reaches the main menu, then builds rooms straight in the server's World, clicks through the
 * main menu, room search and room scenes, and checks both the screen and the World. Any change to
 * the World is made under World.Lock. A room is announced to the lobby only once it is fully set
 * up. Waits on the client go through Harness.Run, which polls until its condition holds and
 * reports whether it did.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;
using static Harness;

public class LobbyTests
{
	/// <summary>From a fresh start to the main menu, its master server connected.</summary>
	static Harness ToMainMenu()
	{
		var h = new Harness();
		h.Launch();
		// The menu scene loads before the login finishes, so the next line also waits for the
		// master connection and the player data that later steps read.
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.MServer.IsConnected && ServerManager.Instance.PlayerData != null));
		return h;
	}

	/// <summary>To the find-room scene, once its first search is answered.</summary>
	static FindRoomScene ToFindRoom(Harness h)
	{
		h.Find<MainMenuScene>().GoToFindRoomScene();
		Assert.True(h.RunToScene("FindRoomScene"));
		// BRoomCnt gets its text only once the first search is answered. Waiting for it means a
		// missing card later is really missing, and not just still loading.
		Assert.True(h.Run(() => h.Find<FindRoomScene>().BRoomCnt.text != ""));
		return h.Find<FindRoomScene>();
	}

	/// <summary>Another player's room, with that player seated, as the lobby would list it after a change.</summary>
	static Room OthersRoom(Harness h, long bet, Action<Room> options = null)
	{
		// The World is read and written under this lock here, in MyRoom and in the tests, so none
		// of them sees a room half built.
		lock (h.Server.World.Lock)
		{
			Player other = h.Server.World.CreateGuest();
			other.Nickname = "Rival";
			// The balance is far above twenty times any stake used here, so the owner is never the
			// one held back by money.
			other.InHandMoney = 100000000;
			other.ActiveGirl = 1;
			// Every room starts as a Mission room. The options run afterwards, so a test can
			// override that, as the winner-only rooms do by clearing Mission.
			Room r = new Room { BaseBet = bet, Mission = true };
			options?.Invoke(r);
			// The other player sits down first, which gives them seat 0. The friends and join
			// tests rely on that through Seats[0] and the local player's seat 1.
			h.Server.World.Sit(other, h.Server.World.AddRoom(r));
			// Changed is called only after the options and the seating, so the lobby lists the
			// room as it finally stands.
			LobbyCommands.Changed(h.Server, r);
			return r;
		}
	}

	static Room MyRoom(Harness h)
	{
		// Returns null when the local player sits in no room, which the store test asserts.
		lock (h.Server.World.Lock)
			return h.Server.World.Rooms.Values.FirstOrDefault(r => r.SeatOf(ServerManager.Instance.PlayerID) != -1);
	}

	static bool Listed(FindRoomScene scene, Room r)
	{
		// Inactive cards are kept in tableObjects but hidden, so only an active card with the
		// room's key counts as listed.
		return scene.tableObjects.Any(t => t.gameObject.activeSelf && t.roomKey == r.Key);
	}

	static bool InRoomScene(Harness h)
	{
		// In the room scene the local player is always Players[0], so this also proves the joined
		// room was entered as its own player.
		return h.RunToScene("RoomScene") && h.Run(() => GameManager.Instance != null && GameManager.Instance.Players[0].PlayerID == ServerManager.Instance.PlayerID);
	}

	static bool Shows(Harness h, string table, string key)
	{
		// The text is looked up by localization table and key, and Run gets the shorter limit of
		// 5.
		return h.Run(() => h.Texts().Contains(StringDataManager.GetString(table, key)), 5);
	}

	[Fact]
	public void QuickPlaySeatsThePlayerInARoomThatGoesAwayWhenItLeaves()
	{
		using var h = ToMainMenu();
		h.Find<MainMenuScene>().GoToPlayScene();
		Assert.True(InRoomScene(h));
		Assert.True(Shows(h, "NOTIFICATION", "WAITING_OTHER_PLAYERS"));
		Assert.True(h.Run(() => !PopupManager.isShowPopups("LoadingPopup"), 5));
		// With the starting balance, quick play picks a room at stake 5000.
		Assert.Equal(5000, MyRoom(h).BaseBet);

		// Relaunching drops the old client's connection. Since no game is running, the lone
		// player's room is removed, unlike in the resume test at the end.
		h.Launch();
		Assert.True(h.Run(() => { lock (h.Server.World.Lock) return h.Server.World.Rooms.Count == 0; }));
	}

	[Fact]
	public void QuickPlayWithLessThanTheMinimumBetOffersTheStore()
	{
		using var h = ToMainMenu();
		// The balance is changed on the server, and the relaunch below makes the client load it
		// again; the next assertions wait until the client shows 9999.
		lock (h.Server.World.Lock)
			h.Server.World.Players[ServerManager.Instance.PlayerID].InHandMoney = 9999;
		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(h.Run(() => ServerManager.Instance.PlayerData != null && ServerManager.Instance.PlayerData.InHandMoney == 9999 && ServerManager.Instance.MServer.IsConnected));
		h.Find<MainMenuScene>().GoToPlayScene();
		Assert.True(Shows(h, "NOTIFICATION", "ROOM_NO_COIN"));
		Assert.Null(MyRoom(h));
	}

	[Fact]
	public void RecommendedRoomsListAnotherPlayersTableAndFollowItsChanges()
	{
		using var h = ToMainMenu();
		Room r = OthersRoom(h, 1000);
		FindRoomScene scene = ToFindRoom(h);
		Assert.True(h.Run(() => Listed(scene, r)));
		// "(1)" is the count on the beginner tier: one room at stake 1000.
		Assert.Equal("(1)", scene.BRoomCnt.text);
		Assert.Contains("Rival", h.Texts());

		lock (h.Server.World.Lock)
			LobbyCommands.Leave(h.Server, r, 0);
		Assert.True(h.Run(() => !Listed(scene, r)));
	}

	[Fact]
	public void TheFriendsTabListsOnlyTheRoomsWhereAFriendSits()
	{
		using var h = ToMainMenu();
		// The two rooms are alike; only the second one's owner is made a friend, after the scene
		// has loaded.
		Room stranger = OthersRoom(h, 1000), friend = OthersRoom(h, 1000);
		FindRoomScene scene = ToFindRoom(h);
		Assert.True(h.Run(() => Listed(scene, friend) && Listed(scene, stranger)));
		lock (h.Server.World.Lock)
			Befriend(h.Server.World.Players[ServerManager.Instance.PlayerID], h.Server.World.Players[friend.Seats[0].PlayerID]);
		scene.FriendButton_Click();
		Assert.True(h.Run(() => !Listed(scene, stranger)));
		Assert.True(Listed(scene, friend));
	}

	[Fact]
	public void StakeTiersAndSlidersSearchTheirRange()
	{
		using var h = ToMainMenu();
		// The two stakes fall in different tiers: the BtnI tier lists the 10000 room and not the
		// 1000 one.
		Room low = OthersRoom(h, 1000), mid = OthersRoom(h, 10000);
		FindRoomScene scene = ToFindRoom(h);
		Assert.True(h.Run(() => Listed(scene, low)));

		scene.BtnIClick();
		Assert.True(h.Run(() => Listed(scene, mid) && !Listed(scene, low)));
		Assert.Equal("(1)", scene.IRoomCnt.text);
		// A second tap on the open tier changes nothing: the list stays, with no "search failed".
		scene.BtnIClick();
		// The wait is long enough for a failed-search message to have appeared if the second tap
		// had started a search.
		h.Wait(11);
		Assert.True(Listed(scene, mid));
		Assert.False(scene.FindFailedText.gameObject.activeSelf);

		scene.BtnBClick();
		Assert.True(h.Run(() => Listed(scene, low)));
		// Moving the beginner slider to its lowest position narrows the range until the 1000 room
		// is no longer in it.
		scene.BeginerSliderBet.value = 0;
		scene.OnBeginerSliderEDEvent();
		Assert.True(h.Run(() => !Listed(scene, low)));
	}

	[Fact]
	public void AdvancedSearchFindsOnlyTheRoomsThatPassItsFilters()
	{
		using var h = ToMainMenu();
		// Both rooms have the same stake and differ only in WinnerOnly and Mission, so only the
		// filter can tell them apart.
		Room regular = OthersRoom(h, 3000), winnerOnly = OthersRoom(h, 3000, r => { r.WinnerOnly = true; r.Mission = false; });
		FindRoomScene scene = ToFindRoom(h);
		scene.ShowSearchPanel_Click();
		// While the bet slider is dragged its value is shown above the handle.
		scene.OnDragTooltipBet();
		Assert.True(scene.highlighter.activeSelf);
		Assert.Same(scene.HandleBet.transform, scene.highlighter.transform.parent);
		scene.EndDragTooltipBet();
		Assert.False(scene.highlighter.activeSelf);
		scene.thisSliderBet.value = 2;
		scene.WinnerOnlyToggle.isOn = true;
		scene.SearchRooms_Click();
		Assert.True(h.Run(() => Listed(scene, winnerOnly)));
		Assert.False(Listed(scene, regular));
	}

	[Fact]
	public void AnAdvancedSearchInTheOpenTierIsSentToo()
	{
		using var h = ToMainMenu();
		Room regular = OthersRoom(h, 10000), winnerOnly = OthersRoom(h, 10000, r => { r.WinnerOnly = true; r.Mission = false; });
		FindRoomScene scene = ToFindRoom(h);
		scene.BtnIClick();
		Assert.True(h.Run(() => Listed(scene, regular) && Listed(scene, winnerOnly)));
		scene.ShowSearchPanel_Click();
		scene.thisSliderBet.value = 6;
		scene.WinnerOnlyToggle.isOn = true;
		scene.SearchRooms_Click();
		Assert.True(h.Run(() => !Listed(scene, regular)));
		Assert.True(Listed(scene, winnerOnly));
	}

	[Fact]
	public void ASearchThatFindsNothingLeavesOnlyTheInstantCreateTable()
	{
		using var h = ToMainMenu();
		OthersRoom(h, 250000);
		FindRoomScene scene = ToFindRoom(h);
		// One second is allowed for any late answer before the test checks that no card is
		// showing.
		h.Wait(1);
		Assert.DoesNotContain(scene.tableObjects, t => t.gameObject.activeSelf);
		Assert.True(scene.endTable.gameObject.activeSelf);
		// With no rooms found, the end table's instant-create card is the only one shown, and it
		// is counted.
		Assert.Equal("(1)", scene.ERoomCnt.text);
	}

	[Fact]
	public void JoiningAListedTableSeatsThePlayerBesideItsOwner()
	{
		using var h = ToMainMenu();
		Room r = OthersRoom(h, 1000);
		FindRoomScene scene = ToFindRoom(h);
		Assert.True(h.Run(() => Listed(scene, r)));
		// The room is the only one listed, so card 0 is its card.
		scene.tableObjects[0].JoinRoom_Click();
		Assert.True(InRoomScene(h));
		Assert.True(h.Run(() => GameManager.Instance.Players.Any(p => p.NameLabel.text == "Rival")));
		// The owner holds seat 0, so the joiner takes seat 1.
		Assert.Equal(1, r.SeatOf(ServerManager.Instance.PlayerID));
	}

	[Fact]
	public void ATableNeedsTwentyTimesItsStakeInHand()
	{
		using var h = ToMainMenu();
		// Twenty times 10000 is 200000, more than the starting balance.
		Room r = OthersRoom(h, 10000);
		FindRoomScene scene = ToFindRoom(h);
		scene.BtnIClick();
		Assert.True(h.Run(() => Listed(scene, r)));
		scene.tableObjects[0].JoinRoom_Click();
		Assert.True(Shows(h, "NOTIFICATION", "ROOM_NOT_ENOUGH_COIN"));
		h.Wait(3);
		// The refusal leaves the client on the room search scene.
		Assert.Equal("FindRoomScene", Engine.SceneName);
	}

	[Fact]
	public void AVipTableNeedsAGirl()
	{
		using var h = ToMainMenu();
		// The local account has no active girl, so the VIP room refuses it.
		Room r = OthersRoom(h, 250000, o => o.Vip = true);
		FindRoomScene scene = ToFindRoom(h);
		scene.BtnVClick();
		Assert.True(h.Run(() => Listed(scene, r)));
		scene.tableObjects[0].JoinRoom_Click();
		Assert.True(Shows(h, "POPUPS", "NOT_ENTER_VIPROOM"));
	}

	[Fact]
	public void AHiddenTableIsOnlyForInvitedPlayers()
	{
		using var h = ToMainMenu();
		// A hidden room is still listed, but joining it only shows the invite-only message; the
		// seat check shows no seat was taken.
		Room r = OthersRoom(h, 1000, o => o.Hidden = true);
		FindRoomScene scene = ToFindRoom(h);
		Assert.True(h.Run(() => Listed(scene, r)));
		scene.tableObjects[0].JoinRoom_Click();
		Assert.True(Shows(h, "SCENES", "FIND_ROOM_ENTER_SCERIPT"));
		Assert.Equal(-1, r.SeatOf(ServerManager.Instance.PlayerID));
	}

	[Fact]
	public void InstantCreateOpensARoomAtTheEndTablesStake()
	{
		using var h = ToMainMenu();
		FindRoomScene scene = ToFindRoom(h);
		scene.CreateInstantButton_Click();
		Assert.True(InRoomScene(h));
		Room r = MyRoom(h);
		// Instant create uses the stake shown on the end table's card, here 5000, and makes a fast
		// four-player room that is not VIP.
		Assert.Equal(5000, r.BaseBet);
		Assert.True(r.Fast && r.MaxPlayers == 4 && !r.Vip);
		// The room has what the end table's card showed (a fresh scene: Mission, Regular).
		Assert.True(r.Mission && !r.WinnerOnly);
	}

	[Fact]
	public void CreateRoomPopupOpensARoomWithTheChosenOptions()
	{
		using var h = ToMainMenu();
		FindRoomScene scene = ToFindRoom(h);
		scene.ShowCreateRoomPopup();
		CreateRoomPopup popup = h.Find<CreateRoomPopup>();
		popup.BetSlider.value = 2;
		popup.Player3Toggle.isOn = true;
		popup.HiddenToggle.isOn = true;
		// Slider position 2 reads "3K" and gives a base bet of 3000.
		Assert.Equal("3K", popup.BetText.text);
		popup.Create_Click();
		Assert.True(InRoomScene(h));
		Assert.True(Shows(h, "NOTIFICATION", "INVITE_FRIENDS_OR_PLAYERS"));
		Room r = MyRoom(h);
		Assert.True(r.BaseBet == 3000 && r.MaxPlayers == 3 && r.Hidden && !r.WinnerOnly);
	}

	[Fact]
	public void AGameInProgressIsResumedAfterTheNextLogin()
	{
		using var h = ToMainMenu();
		h.Find<MainMenuScene>().GoToPlayScene();
		Assert.True(InRoomScene(h));
		Room r = MyRoom(h);
		lock (h.Server.World.Lock)
			r.Playing = true;

		h.Launch();
		Assert.True(h.RunToScene("MainMenuScene"));
		Assert.True(InRoomScene(h));
		// After the login lands on the main menu, the client goes on by itself to the very same
		// room object.
		Assert.Same(r, MyRoom(h));
	}
}
