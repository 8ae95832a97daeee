/*
 * Handles server replies and pushes that arrive as SFSObjects. Each static method reads keys from
 * the payload and then updates the current scene, opens a popup, or passes JSON to ServerManager.
 * Most replies report failure the same way: an ERROR_CODE key and an ERROR_MESSAGE string array
 * indexed by the active language. To enter a room, the code stores CurrentRoomKey and GameHost on
 * ServerManager before it calls StartSFServer, and most paths load RoomScene on the way. Handlers
 * tied to a particular scene check the scene type and return quietly when a different scene is
 * showing.
 */
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

public class MasterRecv
{

	#region RoomFunction

	/// <summary>
	/// Every E701 branch uses this one static field, and each call overwrites it, so it holds only
	/// the callback most recently given to a popup.
	/// </summary>
	static NotificationPopup.OnFinished enterRoomOnClose;

	/// <summary>
	/// Reply to a room-entry request. When there is no error, it waits 2 seconds, then loads
	/// RoomScene, records the room key and host, and connects. The delayed closure reads dataObject
	/// when it runs, not at the time of this call.
	/// </summary>
	public static void roomToEnter(SFSObject dataObject)
	{
		// On error, ERROR_MESSAGE is indexed by the integer value of ActiveLanguages, so the array
		// needs an entry for every language value in use.
		if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
		{
			string errorCode = dataObject.GetUtfString(ServerConstant.ERROR_CODE);
			// An E701 reply still carries a room key and host. They are stored at once, but the
			// room is entered only when the popup's button runs enterRoomOnClose.
			if (errorCode == "E701")
			{
				int currentRoomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);
				ServerManager.Instance.CurrentRoomKey = currentRoomKey;
				string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
				ServerManager.Instance.GameHost = gameHost;
				NotificationPopup popup = PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]) as NotificationPopup;
				// This callback does not read the payload again. It relies on the CurrentRoomKey
				// and GameHost already stored above.
				enterRoomOnClose = delegate {
					SceneManager.LoadScene("RoomScene");
					ServerManager.Instance.StartSFServer();
				};
				popup.SetButton(enterRoomOnClose);
			}
			else {
				PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]);
			}
		}
		else
		{
			// The 2-second delay comes before any scene change. Inside it, the key and host are
			// written after LoadScene but before StartSFServer.
			CapsaUtilities.CallDelayedMethod(2f, delegate {
				SceneManager.LoadScene("RoomScene");
				int currentRoomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);
				ServerManager.Instance.CurrentRoomKey = currentRoomKey;
				string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
				ServerManager.Instance.GameHost = gameHost;
				ServerManager.Instance.StartSFServer();
			});
		}
	}

	/// <summary>
	/// Room-list reply. It is ignored unless FindRoomScene is the current scene.
	/// </summary>
	public static void findRoom(SFSObject dataObject)
	{
		FindRoomScene findRoomScene = SceneManager.CurrentScene as FindRoomScene;
		if (findRoomScene == null) {
			return;
		}
		// The loading circle is hidden before the branch, so it clears for both error replies and
		// results.
		findRoomScene.LoadingCircle.SetActive(false);
		if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
		{
			string errorCode = dataObject.GetUtfString(ServerConstant.ERROR_CODE);
			if (errorCode == "E701")
			{
				int currentRoomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);
				ServerManager.Instance.CurrentRoomKey = currentRoomKey;
				string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
				ServerManager.Instance.GameHost = gameHost;
				NotificationPopup popup = PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]) as NotificationPopup;
				enterRoomOnClose = delegate {
					SceneManager.LoadScene("RoomScene");
					ServerManager.Instance.StartSFServer();
				};
				popup.SetButton(enterRoomOnClose);
			}
			else {
				PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]);
			}
		}
		else {
			// LIST_ROOM_KEYS sets the table order. Each key, turned into a string, names a
			// sub-object that holds that table's fields. For example, keys [3, 7] read sub-objects
			// "3" and "7" and build two TableObjects in that order.
			int[] TableListIDs = dataObject.GetIntArray(ServerConstant.LIST_ROOM_KEYS);
			List<TableObject> tables = new List<TableObject>();
			for (int i = 0; i < TableListIDs.Length; i++) {
				ISFSObject tableObject = dataObject.GetSFSObject(TableListIDs[i].ToString());
				TableObject tableOb = new TableObject();

				// Only the 18 basic fields are passed; the rest keep AssignTableValue's defaults.
				// FindRoomWithRange passes 17 more for levels, room and rule flags.
				tableOb.AssignTableValue(
					TableListIDs[i],
					tableObject.GetUtfString(ServerConstant.GAME_SERVER_HOST),
					tableObject.GetLong(ServerConstant.BASE_BET),
					tableObject.GetBool(ServerConstant.HAS_MISSION),
					tableObject.GetBool(ServerConstant.WINNER_ONLY),
					tableObject.GetBool(ServerConstant.IS_ROOM_PLAYING),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_1),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_2),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_3),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_4),
					tableObject.GetInt(ServerConstant.USER_SEAT_1),
					tableObject.GetInt(ServerConstant.USER_SEAT_2),
					tableObject.GetInt(ServerConstant.USER_SEAT_3),
					tableObject.GetInt(ServerConstant.USER_SEAT_4),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_1),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_2),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_3),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_4)
				);
				tables.Add(tableOb);
			}

		
			// An empty key array still reaches CreateTables, as an empty list.
			findRoomScene.CreateTables(tables);
		}
	}


	/// <summary>
	/// A fuller form of findRoom that also reports room counts. Unlike findRoom, it leaves
	/// LoadingCircle alone, and its scene check comes after the error branch, so its error popups
	/// appear in any scene.
	/// </summary>
	public static void FindRoomWithRange(SFSObject dataObject)
	{
		if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
		{
			string errorCode = dataObject.GetUtfString(ServerConstant.ERROR_CODE);
			if (errorCode == "E701")
			{
				int currentRoomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);
				ServerManager.Instance.CurrentRoomKey = currentRoomKey;
				string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
				ServerManager.Instance.GameHost = gameHost;
				NotificationPopup popup = PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]) as NotificationPopup;
				enterRoomOnClose = delegate {
					SceneManager.LoadScene("RoomScene");
					ServerManager.Instance.StartSFServer();
				};
				popup.SetButton(enterRoomOnClose);
			}
			else {
                PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]);
			}
		}
		else
		{
			// Both count arrays are passed to RoomCount unchanged, before the tables are rebuilt.
			int[] roomCounts = dataObject.GetIntArray(ServerConstant.TOTAL_ROOMS);
			int[] vipRoomCounts = dataObject.GetIntArray(ServerConstant.TOTAL_VIP_ROOM);

			FindRoomScene findRoomScene = SceneManager.CurrentScene as FindRoomScene;
			if (findRoomScene == null) {
				return;
			}
			findRoomScene.RoomCount(roomCounts, vipRoomCounts);

			int[] TableListIDs = dataObject.GetIntArray(ServerConstant.LIST_ROOM_KEYS);
			List<TableObject> tables = new List<TableObject>();
			for (int i = 0; i < TableListIDs.Length; i++)
			{
				ISFSObject tableObject = dataObject.GetSFSObject(TableListIDs[i].ToString());
				TableObject tableOb = new TableObject();

				// The arguments must follow AssignTableValue's parameter order. Many neighbouring
				// arguments share a type, so swapping two seat keys, for example, still compiles
				// and silently misplaces data.
				tableOb.AssignTableValue(
					TableListIDs[i],
					tableObject.GetUtfString(ServerConstant.GAME_SERVER_HOST),
					tableObject.GetLong(ServerConstant.BASE_BET),
					tableObject.GetBool(ServerConstant.HAS_MISSION),
					tableObject.GetBool(ServerConstant.WINNER_ONLY),
					tableObject.GetBool(ServerConstant.IS_ROOM_PLAYING),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_1),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_2),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_3),
					tableObject.GetUtfString(ServerConstant.NICKNAME_SEAT_4),
					tableObject.GetInt(ServerConstant.USER_SEAT_1),
					tableObject.GetInt(ServerConstant.USER_SEAT_2),
					tableObject.GetInt(ServerConstant.USER_SEAT_3),
					tableObject.GetInt(ServerConstant.USER_SEAT_4),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_1),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_2),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_3),
					tableObject.GetInt(ServerConstant.GENDER_SEAT_4),
					tableObject.GetInt(ServerConstant.LEVEL_SEAT_1),
					tableObject.GetInt(ServerConstant.LEVEL_SEAT_2),
					tableObject.GetInt(ServerConstant.LEVEL_SEAT_3),
					tableObject.GetInt(ServerConstant.LEVEL_SEAT_4),
					tableObject.GetBool(ServerConstant.IS_HIDDEN_ROOM),
					tableObject.GetBool(ServerConstant.IS_EXTRA_RULE),
					tableObject.GetBool(ServerConstant.VIP_ROOM),
					tableObject.GetBool(ServerConstant.FAST_ROOM),
					tableObject.GetInt(ServerConstant.MAXIMUM_ROOM_PLAYER),
					tableObject.GetBool(ServerConstant.VIP_1),
					tableObject.GetBool(ServerConstant.VIP_2),
					tableObject.GetBool(ServerConstant.VIP_3),
					tableObject.GetBool(ServerConstant.VIP_4),
					tableObject.GetBool(ServerConstant.SA_1),
					tableObject.GetBool(ServerConstant.SA_2),
					tableObject.GetBool(ServerConstant.SA_3),
					tableObject.GetBool(ServerConstant.SA_4)
				);
				tables.Add(tableOb);
			}
			findRoomScene.CreateTables(tables);
		}

	}

	/// <summary>
	/// Push update for one room. The keys are written as raw numeric strings here, not ServerConstant
	/// constants. Flag "12" removes the room; otherwise sub-object "154" replaces its fields.
	/// </summary>
	public static void RoomInfoChanged(SFSObject dataObject)
	{
		// IS_ROOM_DELETED chooses between removing the room and updating it from the
		// ROOM_INFORMATION sub-object. The update passes the same 35 values, in the same order, as
		// FindRoomWithRange passes per table. The push is ignored unless FindRoomScene is current.
		int roomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);

		FindRoomScene findRoomScene = SceneManager.CurrentScene as FindRoomScene;
		if (findRoomScene == null) {
			return;
		}
		if(dataObject.GetBool(ServerConstant.IS_ROOM_DELETED))
		{
			findRoomScene.DeleteRoom(roomKey);
		}
		else {
			ISFSObject rooms = dataObject.GetSFSObject(ServerConstant.ROOM_INFORMATION);
			findRoomScene.UpdateRoom(
				roomKey,
				rooms.GetUtfString(ServerConstant.GAME_SERVER_HOST),
				rooms.GetLong(ServerConstant.BASE_BET),
				rooms.GetBool(ServerConstant.HAS_MISSION),
				rooms.GetBool(ServerConstant.WINNER_ONLY),
				rooms.GetBool(ServerConstant.IS_ROOM_PLAYING),
				rooms.GetUtfString(ServerConstant.NICKNAME_SEAT_1),
				rooms.GetUtfString(ServerConstant.NICKNAME_SEAT_2),
				rooms.GetUtfString(ServerConstant.NICKNAME_SEAT_3),
				rooms.GetUtfString(ServerConstant.NICKNAME_SEAT_4),
				rooms.GetInt(ServerConstant.USER_SEAT_1),
				rooms.GetInt(ServerConstant.USER_SEAT_2),
				rooms.GetInt(ServerConstant.USER_SEAT_3),
				rooms.GetInt(ServerConstant.USER_SEAT_4),
				rooms.GetInt(ServerConstant.GENDER_SEAT_1),
				rooms.GetInt(ServerConstant.GENDER_SEAT_2),
				rooms.GetInt(ServerConstant.GENDER_SEAT_3),
				rooms.GetInt(ServerConstant.GENDER_SEAT_4),
				rooms.GetInt(ServerConstant.LEVEL_SEAT_1),
				rooms.GetInt(ServerConstant.LEVEL_SEAT_2),
				rooms.GetInt(ServerConstant.LEVEL_SEAT_3),
				rooms.GetInt(ServerConstant.LEVEL_SEAT_4),
				rooms.GetBool(ServerConstant.IS_HIDDEN_ROOM),
				rooms.GetBool(ServerConstant.IS_EXTRA_RULE),
				rooms.GetBool(ServerConstant.VIP_ROOM),
				rooms.GetBool(ServerConstant.FAST_ROOM),
				rooms.GetInt(ServerConstant.MAXIMUM_ROOM_PLAYER),
				rooms.GetBool(ServerConstant.VIP_1),
				rooms.GetBool(ServerConstant.VIP_2),
				rooms.GetBool(ServerConstant.VIP_3),
				rooms.GetBool(ServerConstant.VIP_4),
				rooms.GetBool(ServerConstant.SA_1),
				rooms.GetBool(ServerConstant.SA_2),
				rooms.GetBool(ServerConstant.SA_3),
				rooms.GetBool(ServerConstant.SA_4)
			);
		}
	}

	/// <summary>
	/// Reply saying whether the player still has a game room. It first clears the waiting flag and
	/// stops WaitForServerResponse by name. Stopping by string affects only a coroutine that was
	/// started with that string name.
	/// </summary>
	public static void CheckIsInGameRoom(SFSObject dataObject)
	{
		ServerManager.Instance.isWaitingForServerResponse = false;
		ServerManager.Instance.StopCoroutine("WaitForServerResponse");
		if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
		{
			PopupManager.HidePopups(new string[] { "LoadingPopup" });
			PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]);
		}
		else {
			int roomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);
			// A room key of -1 skips rejoining. In RoomScene that returns the player to
			// MainMenuScene; in any other scene it only hides the loading popup.
			if (roomKey != -1)
			{
				
				// From the main menu, the rejoin waits 2 seconds and is skipped entirely while the
				// game connection is connected or still connecting. From any other scene, the key
				// and host are stored and StartSFServer runs at once, with no scene load.
				if (SceneManager.CurrentScene.GetType() == typeof(MainMenuScene))
				{
					if (ServerManager.Instance.GameSmartFox != null) {
						if (ServerManager.Instance.GameSmartFox.IsConnected == false &&
							ServerManager.Instance.GameSmartFox.IsConnecting == false) {

							CapsaUtilities.CallDelayedMethod(2f, delegate {
								SceneManager.LoadScene("RoomScene");
								ServerManager.Instance.CurrentRoomKey = roomKey;
								string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
								ServerManager.Instance.GameHost = gameHost;
								ServerManager.Instance.StartSFServer();
							});
						}
					}
					else {
						CapsaUtilities.CallDelayedMethod(2f, delegate {
							SceneManager.LoadScene("RoomScene");
							ServerManager.Instance.CurrentRoomKey = roomKey;
							string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
							ServerManager.Instance.GameHost = gameHost;
							ServerManager.Instance.StartSFServer();
						});
					}
				}
				else {
					ServerManager.Instance.CurrentRoomKey = roomKey;
					string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
					ServerManager.Instance.GameHost = gameHost;
					ServerManager.Instance.StartSFServer();
				}
			}
			else if (SceneManager.CurrentScene != null) {
				if (SceneManager.CurrentScene.GetType() == typeof(RoomScene)) {
					SceneManager.LoadScene("MainMenuScene");
				}
				else {
					PopupManager.HidePopups(new string[] {"LoadingPopup"});
				}
			}
		}
	}

	/// <summary>
	/// Fills the invite popup with candidate players. The popup fetched below is used without a
	/// null check, so it must already exist.
	/// </summary>
	public static void inviteGetUser(SFSObject dataObject)
	{
		if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
		{
			string errorCode = dataObject.GetUtfString(ServerConstant.ERROR_CODE);
			PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]);
		}
		else
		{
			int[] playerKeys = dataObject.GetIntArray(ServerConstant.USER_LIST);
			InvitePopup invitePopup = (InvitePopup)PopupManager.GetPopup("InvitePopup", false);
			// The no-player notice shows only for an empty list. Entries are appended, and nothing
			// here clears earlier ones.
			if (playerKeys.Length > 0) {
				invitePopup.NoPlayerNotification.gameObject.SetActive(false);
			}
			else {
				invitePopup.NoPlayerNotification.gameObject.SetActive(true);
			}

			for (int i = 0; i < playerKeys.Length; i++)
			{
				ISFSObject playerObject = dataObject.GetSFSObject(playerKeys[i].ToString());
				int playerID = playerObject.GetInt(ServerConstant.USER_ID);
				int gender = playerObject.GetInt(ServerConstant.GENDER);
				int exp = playerObject.GetInt(ServerConstant.EXP);
				int level = playerObject.GetInt(ServerConstant.LEVEL);
				string name = playerObject.GetUtfString(ServerConstant.NICKNAME);

				invitePopup.AddNewProfileObject(playerID, gender, name, level);
			}
			// The loading icon is hidden only on success; the error branch leaves it as it is.
			invitePopup.LoadingIcon.SetActive(false);
		}
	}

	/// <summary>
	/// On error, the whole message list goes to SendServerError, and the active language's entry is
	/// shown in the store notification popup. On success, the new coin balance is wrapped in a
	/// one-field JSON object for completeSendGift. For example, 1500 becomes {"InHandMoney":1500}.
	/// </summary>
	public static void sendCoinToUser(SFSObject dataObject)
	{
		if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
		{
			List<string> tmpErrorMessage = new List<string>();
			// The messages are copied into a List so that SendServerError receives every language,
			// not just the one shown.
			tmpErrorMessage.AddRange(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE));

			ServerManager.Instance.SendServerError(
				dataObject.GetUtfString(ServerConstant.ERROR_CODE),
				tmpErrorMessage);

			string errorMessage = tmpErrorMessage[(int)StringDataManager.ActiveLanguages];

			PopupManager.ShowNotificationStorePopup(errorMessage);
		}
		else
		{
			long inHandMoney = dataObject.GetLong(ServerConstant.COINS);
			string newProfile = "{\"InHandMoney\":" + inHandMoney.ToString() + "}";
			ServerManager.Instance.completeSendGift(newProfile);
		}
	}

	/// <summary>
	/// Incoming game invitation. It is dropped while WebViewPopup is open, and it is handled only
	/// while the BlockInvite preference equals 1, which is also the default when unset. Any other
	/// value suppresses both invitations and their errors.
	/// </summary>
	public static void inviteGame(SFSObject dataObject)
	{
		if (PopupManager.isShowPopups("WebViewPopup") == true) {
			return;
		}
		if (PlayerPrefs.GetInt("BlockInvite", 1) == 1)
		{
			if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
			{
				string errorCode = dataObject.GetUtfString(ServerConstant.ERROR_CODE);
				PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]);
			}
			else if (SceneManager.CurrentScene.GetType() != typeof(RoomScene))
			{
				int id = dataObject.GetInt(ServerConstant.USER_ID);
				int gender = dataObject.GetInt(ServerConstant.GENDER);
				int roomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);
				string nickName = dataObject.GetUtfString(ServerConstant.NICKNAME);

				string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
				long baseBet = dataObject.GetLong(ServerConstant.BASE_BET);
				bool hasMission = dataObject.GetBool(ServerConstant.HAS_MISSION);
				bool winnerOnly = dataObject.GetBool(ServerConstant.WINNER_ONLY);
				bool hiddenRoom = dataObject.GetBool(ServerConstant.IS_HIDDEN_ROOM);
				bool isFriend = dataObject.GetBool(ServerConstant.IS_FRIEND);
				bool isTournament = dataObject.GetBool(ServerConstant.TOURNAMENT_ROOM);
				int TournamentRound = dataObject.GetInt(ServerConstant.TOURNAMENT_ROUND);

				// The key and host are overwritten even when the new ordinary invitation is not
				// shown because a previous one is still open.
				ServerManager.Instance.CurrentRoomKey = roomKey;
				ServerManager.Instance.GameHost = gameHost;

				if (isTournament == false)
				{
					ReceiveInvitationPopup receiveInvitePopup = (ReceiveInvitationPopup)PopupManager.GetPopup("ReceiveInvitationPopup", false);
					var showInvitation = true;
					// A new ordinary invitation is not shown while the previous invitation popup
					// is still active.
					if (receiveInvitePopup != null && receiveInvitePopup.gameObject.activeSelf)
					{
						showInvitation = false;
					}

					if (showInvitation)
					{
						PopupManager.ShowReceiveInvitationPopup(id, gender, nickName, baseBet, winnerOnly, hasMission, hiddenRoom, isFriend);
					}
				}
				else {
					TournamentRecvInvitePopup recvInvite = PopupManager.ShowPopup("TournamentRecvInvitePopup") as TournamentRecvInvitePopup;
					// thisRound receives the server round plus one before setLocalize runs; for
					// example, 2 becomes 3.
					recvInvite.thisRound = TournamentRound + 1;
					recvInvite.setLocalize();
				}
			}
		}
	}
	#endregion

	#region MyFriendCheckHere

	/// <summary>
	/// Reads exactly 12 sub-objects keyed "0" to "11". The loop never checks Size, so the payload
	/// must contain all 12.
	/// </summary>
	public static void displaySomeUser(SFSObject dataObject)
	{
		List<PlayerListData> displayList = new List<PlayerListData>();
		for (int i = 0; i < 12; i++)
		{
			ISFSObject Player = dataObject.GetSFSObject(i.ToString());
			int id = Player.GetInt(ServerConstant.USER_ID);
			bool online = Player.GetBool(ServerConstant.IS_ONLINE);
			GenderType gender = (GenderType)Player.GetInt(ServerConstant.GENDER);

			PlayerListData podata = new PlayerListData(id, online, gender);
			displayList.Add(podata);
		}

		ServerManager.Instance.getPlayerList(JsonConvert.SerializeObject(displayList));
	}

	/// <summary>
	/// Friend entries are keyed "0" up to Size() minus 1, so every top-level key is expected to be
	/// one friend. Online friends are listed first, then offline ones, and each group keeps the
	/// server's order. For example, entries [A offline, B online, C offline] serialize as [B, A,
	/// C].
	/// </summary>
	public static void listMyFriends(SFSObject dataObject)
	{
		List<FriendStatusData> FriendOnline = new List<FriendStatusData>();
		List<FriendStatusData> FriendOffline = new List<FriendStatusData>();

		for (int i = 0; i < dataObject.Size(); i++)
		{
			ISFSObject friendObject = dataObject.GetSFSObject(i.ToString());
			FriendStatusData friendStatus = new FriendStatusData();
			friendStatus.PlayerID = friendObject.GetInt(ServerConstant.USER_ID);
			friendStatus.nickname = friendObject.GetUtfString(ServerConstant.NICKNAME);
			friendStatus.isOnline = friendObject.GetBool(ServerConstant.IS_ONLINE);
			friendStatus.isInGame = friendObject.GetBool(ServerConstant.IS_PLAYING_GAME);
			if (friendStatus.isOnline)
			{
				FriendOnline.Add(friendStatus);
			}
			else
			{
				FriendOffline.Add(friendStatus);
			}
		}
		FriendOnline.AddMany(FriendOffline);

		ServerManager.Instance.getFriendList(JsonConvert.SerializeObject(FriendOnline));
	}

	/// <summary>
	/// Gated like inviteGame: nothing happens while WebViewPopup is open, and the popup appears
	/// only when the BlockRequest preference is 1, its default.
	/// </summary>
	public static void getFriendRequest(SFSObject dataObject)
	{
		if (PopupManager.isShowPopups("WebViewPopup") == true) {
			return;
		}
		if (PlayerPrefs.GetInt("BlockRequest", 1) == 1)
		{
			int playerID = dataObject.GetInt(ServerConstant.USER_ID);
			PopupManager.ShowFriendRequestPopup(playerID, true);
		}
	}

	// Display search friends result by ID
	public static void searchUser(SFSObject dataObject)
	{
		// Nickname is not read here, so that field keeps its default in the serialized result.
		FriendStatusData friendStatus = new FriendStatusData();
		friendStatus.PlayerID = dataObject.GetInt(ServerConstant.USER_ID);
		friendStatus.isOnline = dataObject.GetBool(ServerConstant.IS_ONLINE);
		friendStatus.isInGame = dataObject.GetBool(ServerConstant.IS_PLAYING_GAME);

		ServerManager.Instance.getSearchFriendResult(JsonConvert.SerializeObject(friendStatus));
	}

	/// <summary>
	/// Suppressed while WebViewPopup is open. Unlike friend requests, it is not gated by a
	/// preference.
	/// </summary>
	public static void ApprovedFriendRequest(SFSObject dataObject)
	{
		if (PopupManager.isShowPopups("WebViewPopup") == true) {
			return;
		}
		PopupManager.ShowRequestAcceptedPopup(dataObject.GetInt(ServerConstant.USER_ID), dataObject.GetUtfString(ServerConstant.NICKNAME), (GenderType)dataObject.GetInt(ServerConstant.GENDER));
	}
	#endregion

	#region Tournament
	/// <summary>
	/// Same flow as roomToEnter, except that the E701 callback and the delayed success path both
	/// set tournamentRoom to true after StartSFServer.
	/// </summary>
	public static void playTournament(SFSObject dataObject)
	{
		if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
		{
			string errorCode = dataObject.GetUtfString(ServerConstant.ERROR_CODE);
			if (errorCode == "E701")
			{
				int currentRoomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);
				ServerManager.Instance.CurrentRoomKey = currentRoomKey;

				string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
				ServerManager.Instance.GameHost = gameHost;

				NotificationPopup popup = PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]) as NotificationPopup;
				enterRoomOnClose = delegate {

					SceneManager.LoadScene("RoomScene");
					ServerManager.Instance.StartSFServer();

					ServerManager.Instance.tournamentRoom = true;
				};
				popup.SetButton(enterRoomOnClose);
			}
			else {
				PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[(int)StringDataManager.ActiveLanguages]);
			}
		}
		else {
			CapsaUtilities.CallDelayedMethod(2f, delegate {
				SceneManager.LoadScene("RoomScene");
				ServerManager.Instance.CurrentRoomKey = dataObject.GetInt(ServerConstant.ROOM_KEY);

				string gameHost = dataObject.GetUtfString(ServerConstant.GAME_SERVER_HOST);
				ServerManager.Instance.GameHost = gameHost;

				ServerManager.Instance.StartSFServer();

				ServerManager.Instance.tournamentRoom = true;
			});
		}
	}

	/// <summary>
	/// Passes the first three CURRENT_TOURNAMENT_PLAYER values, in order, to roundCurrentCount, so
	/// the array needs at least three entries. Nothing happens unless TournamentScene is current.
	/// </summary>
	public static void tournamentInfo(SFSObject dataObject) {

		int[] tournamentRegion = dataObject.GetIntArray(ServerConstant.CURRENT_TOURNAMENT_PLAYER);
		int thisTurnament = dataObject.GetInt(ServerConstant.TOURNAMENT_ROUND);
		bool tournamentIsFinish = dataObject.GetBool(ServerConstant.HAS_TOURNAMENT_BUFF);
		TournamentScene findTournament = SceneManager.CurrentScene as TournamentScene;
		if (findTournament == null) {
			return;
		}

		findTournament.roundCurrentCount(tournamentRegion[0], tournamentRegion[1], tournamentRegion[2]);
	}
	#endregion
}
