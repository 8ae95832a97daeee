using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

/// <summary>
/// Keeps the session with the game's servers: the HTTP/JSON requests, the master and game
/// SmartFox connections, and the events that carry each reply to the scenes and popups.
/// </summary>
public class ServerManager : MonoBehaviour
{
	public delegate void OnResponseReceived(string jsonString);

	/// <summary>
	/// Base of the HTTP API until the version check's Redirect replaces it. Each request is a POST to the
	/// base + the action name, with the request JSON in the form field "data".
	/// </summary>
	public const string SERVER_URL = "https://api.game-host.example/";
	// Zone of both SmartFox servers; a user logs in with its PlayerID and the session of the HTTP login.
	const string SFS_ZONE = "Capsa";
	// Seconds to wait for the CHECK_IS_IN_GAME_ROOM reply before offering a reconnect.
	const float SERVER_RESPONSE_TIMEOUT = 10f;

	public static ServerManager m_instance;
	public static bool nowLauncher = false;

	public static ServerManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject go = new GameObject("ServerManager");
				DontDestroyOnLoad(go);
				m_instance = go.AddComponent<ServerManager>();
			}
			return m_instance;
		}
	}

	#region state
	public UserProfileData PlayerData;
	public int PlayerID;
	public Texture2D PlayerPhoto;
	public string ImageURL = SERVER_URL + "images/";
	public SmartFox MServer = new SmartFox();
	public SmartFox GameSmartFox;
	public int CurrentRoomKey;
	public string GameHost;
	public bool tournamentRoom;
	public long LastServerTime;
	public float LastLocalTime;
	public UserBuffList playerBuffList = new UserBuffList();
	public int FriendRequest;
	public int UnreadMessage;
	public int totalInvite;
	// Read from PlayerPrefs each time, so a sign-out (which deletes the key) reaches the next launch.
	public AccountType accountType
	{
		get { return (AccountType)PlayerPrefs.GetInt("AccountType", (int)AccountType.GameServer); }
		set { PlayerPrefs.SetInt("AccountType", (int)value); }
	}
	public Version clientVersion = new Version(1, 0, 0);
	public string gameInternalCode = "1";
	public string loginOS = "Android";
	public string apnsKey;
	public string gcmKey;
	public string testMessage;
	public List<int> RestrictedInviteID = new List<int>();
	public List<int> BlockedChatID = new List<int>();
	public float pingCheckTime;
	public float fetchCheckTime;
	public bool chkPopup;
	public bool isWaitingForServerResponse;

	public bool IsRegistered
	{
		get { return PlayerPrefs.HasKey("CapsaSaveData"); }
	}

	string serverURL = SERVER_URL;
	// Issued by each login; also the SmartFox password.
	string session;
	// Master server "host:port" from the login reply, kept for RestartMasterServer.
	string masterServer;
	List<KeyValuePair<QueuedRequest, RequestData>> requestQueue = new List<KeyValuePair<QueuedRequest, RequestData>>();
	// The request whose reply was an error, kept for Reconnect.
	KeyValuePair<QueuedRequest, RequestData> failedRequest;
	bool isSending;
	#endregion

	#region lifecycle
	void Awake()
	{
		MServer.AddEventListener(SFSEvent.CONNECTION, OnMasterConnection);
		MServer.AddEventListener(SFSEvent.CONNECTION_LOST, OnMasterConnectionLost);
		MServer.AddEventListener(SFSEvent.LOGIN, OnMasterLogin);
		MServer.AddEventListener(SFSEvent.LOGIN_ERROR, OnMasterLoginError);
		MServer.AddEventListener(SFSEvent.EXTENSION_RESPONSE, delegate(BaseEvent evt) { Dispatch(masterHandlers, evt); });
		// The server's announcements come as admin messages.
		MServer.AddEventListener(SFSEvent.ADMIN_MESSAGE, delegate(BaseEvent evt) { PopupManager.ShowServerAnnouncementPopup((string)evt.Params["message"]); });
	}

	void Update()
	{
		MServer.ProcessEvents();
		// Game events wait until RoomScene's GameManager exists, since GameRecv uses it at once.
		if (GameSmartFox != null && GameManager.Instance != null)
			GameSmartFox.ProcessEvents();
	}

	/// <summary>
	/// Scene.cs destroys this instance on a restart, so its connections must not outlive it.
	/// </summary>
	void OnDestroy()
	{
		MServer.RemoveAllEventListeners();
		MServer.Disconnect();
		if (GameSmartFox != null)
		{
			GameSmartFox.RemoveAllEventListeners();
			GameSmartFox.Disconnect();
		}
	}

	/// <summary>
	/// Calls the handlers one at a time, so an exception in one is logged and the others still run.
	/// </summary>
	void Raise(OnResponseReceived handlers, string jsonString)
	{
		if (handlers == null)
			return;
		foreach (OnResponseReceived handler in handlers.GetInvocationList())
		{
			try
			{
				handler(jsonString);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	static string ErrorJson(string errorCode, List<string> errorMessages)
	{
		return JsonConvert.SerializeObject(new ErrorReport { ErrorCode = errorCode, ErrorMessage = errorMessages });
	}
	#endregion

	#region HTTP requests
	/// <summary>
	/// Queues a request; one is in flight at a time. Once logged in, the player's id and session go with
	/// every request.
	/// </summary>
	void SendRequest(string action, JObject sendObject, OnResponseReceived callback)
	{
		if (session != null)
		{
			sendObject["PlayerID"] = PlayerID;
			sendObject["Session"] = session;
		}
		WWWForm form = new WWWForm();
		form.AddField("data", sendObject.ToString(Formatting.None));
		RequestData data = new RequestData { CachedSendObject = sendObject, CachedForm = form };
		requestQueue.Add(new KeyValuePair<QueuedRequest, RequestData>(new QueuedRequest(form, serverURL + action, callback), data));
		if (!isSending)
			StartCoroutine(ProcessRequests());
	}

	IEnumerator ProcessRequests()
	{
		isSending = true;
		while (requestQueue.Count > 0)
		{
			KeyValuePair<QueuedRequest, RequestData> request = requestQueue[0];
			requestQueue.RemoveAt(0);
			request.Value.CachedWebServer = new WWW(request.Key.QueuedServerLocation, request.Value.CachedForm);
			yield return request.Value.CachedWebServer;
			HandleReply(request);
		}
		isSending = false;
	}

	/// <summary>
	/// No answer is E001 and an answer that is not the API's JSON is E002. These and an error reply raise
	/// OnServerError and keep the request for Reconnect; any other reply goes to the request's callback.
	/// </summary>
	void HandleReply(KeyValuePair<QueuedRequest, RequestData> request)
	{
		WWW www = request.Value.CachedWebServer;
		string errorJson = null;
		if (!string.IsNullOrEmpty(www.error))
		{
			errorJson = www.responseHeaders.ContainsKey("STATUS")
				? ErrorJson("E002", Repeat("The server's reply could not be read."))
				: ErrorJson("E001", Repeat("Could not connect to the server. Please check the network connection."));
		}
		else
		{
			try
			{
				JToken reply = JToken.Parse(www.text);
				if (reply is JObject && reply["ErrorCode"] != null)
					errorJson = www.text;
			}
			catch (Exception)
			{
				errorJson = ErrorJson("E002", Repeat("The server's reply could not be read."));
			}
		}

		if (errorJson != null)
		{
			failedRequest = request;
			Raise(OnServerError, errorJson);
			// No answer or no readable one; in the Launcher its own reconnect popup hides this one.
			string code = JsonConvert.DeserializeObject<ErrorReport>(errorJson).ErrorCode;
			if (code == "E001" || code == "E002")
				PopupManager.ShowPopup("RetryFetchPopup");
			return;
		}
		try
		{
			request.Key.ExecuteCallback(www.text);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// One text per language (EN, ID, TH, KR), for errors that have no string table entry.
	/// </summary>
	static List<string> Repeat(string text)
	{
		return new List<string> { text, text, text, text };
	}
	#endregion

	#region events
	public event OnResponseReceived OnServerError;
	public event OnResponseReceived OnCheckClientVersion;
	public event OnResponseReceived OnServerLogin;
	public event Action OnSignInSuccess;
	public event OnResponseReceived OnGetUserData;
	public event OnResponseReceived OnGetPlayerData;
	public event OnResponseReceived OnGetPlayerList;
	public event OnResponseReceived OnGetFriendList;
	public event OnResponseReceived OnGetSearchFriendResult;
	public event OnResponseReceived OnGetFriendRequestList;
	public event OnResponseReceived OnCompleteSendGift;
	public event OnResponseReceived OnGetUserPropertyList;
	public event OnResponseReceived OnGetPlayerProperty;
	public event OnResponseReceived OnGetAchievementList;
	public event OnResponseReceived OnChangeProfilePicture;
	public event OnResponseReceived OnProfilePictureUpdate;
	public event OnResponseReceived OnProfileNickEdit;
	public event OnResponseReceived OnProfilePerEdit;
	public event OnResponseReceived OnGetMyGirlList;
	public event OnResponseReceived OnChangeActiveGirl;
	public event OnResponseReceived OnListMyGift;
	public event OnResponseReceived OnAcceptGift;
	public event OnResponseReceived OnListAllMyFriends;
	public event OnResponseReceived OnLoadAllMessages;
	public event OnResponseReceived OnReadMessage;
	public event OnResponseReceived OnDeleteMessages;
	public event OnResponseReceived OnBlockPlayer;
	public event OnResponseReceived OnUnblockPlayer;
	public event OnResponseReceived OnLoadBlockList;
	public event OnResponseReceived OnComposeMessageByNickname;
	public event OnResponseReceived OnSellProperty;
	public event OnResponseReceived OnInputReferralCodeSuccess;
	public event OnResponseReceived OnGetSpecialEventNumbers;
	public event OnResponseReceived OnGetUseDailySpinResult;
	public event OnResponseReceived OnGetUseDailySpinResultFailed;
	public event Action<BillingResult> OnGoogleInAppSuccessConsume;
	public event Action<BillingResult> OnGoogleInAppFailedConsume;
	#endregion

	#region login, account and version
	public void CheckClientVersion()
	{
		SendRequest("CheckClientVersion", new JObject { ["Version"] = clientVersion.ToString() }, delegate(string json) { Raise(OnCheckClientVersion, json); });
	}

	public void changeUrl(string redirectUrl)
	{
		serverURL = redirectUrl;
		ImageURL = redirectUrl + "images/";
	}

	/// <summary>
	/// Logs in with the credentials saved by the last successful login.
	/// </summary>
	public void LoginToServer()
	{
		JObject saved = JObject.Parse(PlayerPrefs.GetString("CapsaSaveData"));
		LoginToServer((string)saved["LoginID"], (string)saved["Password"], (string)saved["LoginType"]);
	}

	public void LoginToServer(string id, string password, string loginType)
	{
		SendRequest("Login", new JObject { ["LoginID"] = id, ["Password"] = password, ["LoginType"] = loginType, ["PushKey"] = gcmKey }, delegate(string json) { OnLoginReply(json, password, AccountType.GameServer); });
	}

	/// <summary>
	/// The reply also carries the new guest's generated password.
	/// </summary>
	public void RegisterAsGuest()
	{
		SendRequest("RegisterAsGuest", new JObject { ["PushKey"] = gcmKey }, delegate(string json) { OnLoginReply(json, null, AccountType.GameServer); });
	}

	/// <summary>
	/// Keeps the session, saves the credentials for the next start, connects the master server, then
	/// raises OnServerLogin and OnSignInSuccess. A Facebook or Google account signs in through its
	/// provider at the next start, and falls back to a guest, so no credentials are kept for it.
	/// </summary>
	void OnLoginReply(string json, string password, AccountType type)
	{
		JObject reply = JObject.Parse(json);
		PlayerID = (int)reply["PlayerID"];
		session = (string)reply["Session"];

		JObject saved = new JObject { ["LoginID"] = reply["LoginID"], ["Password"] = password ?? (string)reply["Password"], ["LoginType"] = reply["LoginType"] };
		if (type == AccountType.GameServer)
			PlayerPrefs.SetString("CapsaSaveData", saved.ToString(Formatting.None));
		else
			PlayerPrefs.DeleteKey("CapsaSaveData");
		accountType = type;

		ConnectMasterServer((string)reply["MasterServer"]);
		StartCoroutine(LoadPlayerPhoto());
		// Fills BlockedChatID, which room chat is checked against.
		LoadBlockList();
		Raise(OnServerLogin, json);
		if (OnSignInSuccess != null)
			OnSignInSuccess();
	}

	/// <summary>
	/// Signs the player up; a guest keeps its progress. An ID already taken is error E201.
	/// </summary>
	public void RegisterToServer(string id, string password, GenderType gender, string email)
	{
		SendRequest("Register", new JObject { ["LoginID"] = id, ["Password"] = password, ["Gender"] = (int)gender, ["Email"] = email, ["PushKey"] = gcmKey }, delegate(string json) { OnLoginReply(json, password, AccountType.GameServer); });
	}

	/// <summary>
	/// The server finds the account by token_for_business, or makes one (from a guest, which keeps its progress).
	/// </summary>
	public void LoginToServerWithFacebook(string fbId, string firstName, string lastName, string accessToken, string tokenForBusiness, GenderType gender)
	{
		JObject data = new JObject { ["FacebookID"] = fbId, ["FirstName"] = firstName, ["LastName"] = lastName, ["AccessToken"] = accessToken, ["TokenForBusiness"] = tokenForBusiness, ["Gender"] = (int)gender, ["PushKey"] = gcmKey };
		SendRequest("LoginWithFacebook", data, delegate(string json) { OnLoginReply(json, null, AccountType.Facebook); });
	}

	public void LoginToServerWithGoogle(string googleId, string givenName, string familyName, string accessToken, GenderType gender, string imageUrl)
	{
		JObject data = new JObject { ["GoogleID"] = googleId, ["GivenName"] = givenName, ["FamilyName"] = familyName, ["AccessToken"] = accessToken, ["Gender"] = (int)gender, ["ImageURL"] = imageUrl, ["PushKey"] = gcmKey };
		SendRequest("LoginWithGoogle", data, delegate(string json) { OnLoginReply(json, null, AccountType.GoogleAccount); });
	}
	public void GetUserData()
	{
		SendRequest("GetUserData", new JObject(), delegate(string json) {
			// Stored before the event, since the main menu reads PlayerData as soon as it starts.
			PlayerData = JsonConvert.DeserializeObject<UserProfileData>(json);
			PlayerID = PlayerData.PlayerID;
			Raise(OnGetUserData, json);
		});
	}

	/// <summary>
	/// The reply is {"Total": n, "Data": [{"BuffID": id, "Value": text}, ...]}; no event follows.
	/// </summary>
	public void GetUserBuff()
	{
		SendRequest("GetUserBuff", new JObject(), delegate(string json) {
			playerBuffList.buffData.Clear();
			foreach (JToken buff in (JArray)JObject.Parse(json)["Data"])
				playerBuffList.buffData[(int)buff["BuffID"]] = (string)buff["Value"];
		});
	}

	/// <summary>
	/// Sends the request whose reply was an error again, ahead of any waiting ones.
	/// </summary>
	public void Reconnect()
	{
		if (failedRequest.Key == null)
			return;
		requestQueue.Insert(0, failedRequest);
		failedRequest = new KeyValuePair<QueuedRequest, RequestData>();
		if (!isSending)
			StartCoroutine(ProcessRequests());
	}

	/// <summary>
	/// Raises OnServerError with the error, as if the server had sent it.
	/// </summary>
	public void SendServerError(string errorCode, List<string> errorMessages)
	{
		Raise(OnServerError, ErrorJson(errorCode, errorMessages));
	}
	#endregion

	#region player, profile and social
	public void GetPlayerData(int playerID)
	{
		SendRequest("GetPlayerData", new JObject { ["TargetID"] = playerID }, delegate(string json) { Raise(OnGetPlayerData, json); });
	}

	public void GetPlayerPropertyData(int playerID)
	{
		SendRequest("GetPlayerPropertyData", new JObject { ["TargetID"] = playerID }, delegate(string json) { Raise(OnGetPlayerProperty, json); });
	}

	public void GetPlayerAchievement(int playerID)
	{
		SendRequest("GetPlayerAchievement", new JObject { ["TargetID"] = playerID }, delegate(string json) { Raise(OnGetAchievementList, json); });
	}

	public void GetUserPropertyList()
	{
		SendRequest("GetUserPropertyList", new JObject(), delegate(string json) { Raise(OnGetUserPropertyList, json); });
	}

	/// <summary>
	/// The reply's {"Total", "Data"} list goes on as the bare list of {PlayerID, UpdateTime}.
	/// </summary>
	public void GetUserFriendRequest()
	{
		SendRequest("GetUserFriendRequest", new JObject(), delegate(string json) { Raise(OnGetFriendRequestList, JObject.Parse(json)["Data"].ToString(Formatting.None)); });
	}

	public void ListAllMyFriends()
	{
		SendRequest("ListAllMyFriends", new JObject(), delegate(string json) { Raise(OnListAllMyFriends, json); });
	}
	public void RequestTotalInvite()
	{
		SendRequest("RequestTotalInvite", new JObject(), delegate(string json) { totalInvite = (int)JObject.Parse(json)["Total"]; });
	}

	/// <summary>
	/// The first change is free, each later one costs 100 000 coins; a refusal is an E3xx error.
	/// </summary>
	public void ChangeNickname(string nickname)
	{
		SendRequest("ChangeNickname", new JObject { ["Nickname"] = nickname }, delegate(string json) { Raise(OnProfileNickEdit, json); });
	}

	public void ChangePersonalMessage(string message)
	{
		SendRequest("ChangePersonalMessage", new JObject { ["PersonalMessage"] = message }, delegate(string json) { Raise(OnProfilePerEdit, json); });
	}

	/// <summary>
	/// The server then serves the picture at ImageURL + PlayerID + ".jpg" to every client.
	/// </summary>
	public void UploadProfilePicture(Texture2D picture)
	{
		SendRequest("UploadProfilePicture", new JObject { ["Picture"] = Convert.ToBase64String(picture.EncodeToJPG(100)) }, delegate(string json) {
			PlayerPhoto = picture;
			Raise(OnChangeProfilePicture, json);
		});
	}

	/// <summary>
	/// Downloads the player's own picture after a login; a player without one keeps none.
	/// </summary>
	IEnumerator LoadPlayerPhoto()
	{
		WWW www = new WWW(ImageURL + PlayerID + ".jpg");
		yield return www;
		PlayerPhoto = string.IsNullOrEmpty(www.error) ? www.texture : null;
		Raise(OnProfilePictureUpdate, "{}");
	}

	public void GetMyGirlList()
	{
		SendRequest("GetMyGirlList", new JObject(), delegate(string json) { Raise(OnGetMyGirlList, json); });
	}

	public void ChangeActiveGirl(int girlID)
	{
		SendRequest("ChangeActiveGirl", new JObject { ["GirlID"] = girlID }, delegate(string json) { Raise(OnChangeActiveGirl, json); });
	}

	/// <summary>
	/// An unknown code or a second use is an E5xx error; on success the credited coins are fetched.
	/// </summary>
	public void InputReferralCode(string code)
	{
		SendRequest("InputReferralCode", new JObject { ["Code"] = code }, delegate(string json) {
			Raise(OnInputReferralCodeSuccess, json);
			GetUserData();
		});
	}
	/// <summary>
	/// No event follows.
	/// </summary>
	public void SendReportServer(int targetID, string targetNickname, byte reportType)
	{
		SendRequest("SendReport", new JObject { ["TargetID"] = targetID, ["Nickname"] = targetNickname, ["ReportType"] = reportType }, delegate(string json) { });
	}

	public void LoadAllMessages()
	{
		SendRequest("LoadAllMessages", new JObject(), delegate(string json) { Raise(OnLoadAllMessages, json); });
	}

	public void ReadMessage(int inboxID)
	{
		SendRequest("ReadMessage", new JObject { ["InboxID"] = inboxID }, delegate(string json) { Raise(OnReadMessage, json); });
	}

	public void DeleteMessages(List<int> inboxIDs)
	{
		SendRequest("DeleteMessages", new JObject { ["InboxIDs"] = new JArray(inboxIDs) }, delegate(string json) { Raise(OnDeleteMessages, json); });
	}

	/// <summary>
	/// The compose popup shows its loading circle while sending and refuses to send again while it is
	/// on, so the reply turns it off.
	/// </summary>
	public void ComposeMessageByNickname(string receiverNickname, string content)
	{
		SendRequest("ComposeMessageByNickname", new JObject { ["Nickname"] = receiverNickname, ["Message"] = content }, delegate(string json) {
			(PopupManager.GetPopup("ComposeMessagePopup", false) as ComposeMessagePopup).ShowLoadingCircle(false);
			Raise(OnComposeMessageByNickname, json);
		});
	}

	public void RequestSpecialEventNumbers()
	{
		SendRequest("RequestSpecialEventNumbers", new JObject(), delegate(string json) { Raise(OnGetSpecialEventNumbers, json); });
	}

	/// <summary>
	/// An error reply to this request (none left, no connection) raises OnGetUseDailySpinResultFailed with null
	/// after OnServerError.
	/// </summary>
	public void RequestDailySpinResult()
	{
		JObject request = new JObject();
		OnResponseReceived failed = null;
		failed = delegate(string errorJson) {
			if (failedRequest.Value == null || failedRequest.Value.CachedSendObject != request)
				return;
			OnServerError -= failed;
			Raise(OnGetUseDailySpinResultFailed, null);
		};
		OnServerError += failed;
		SendRequest("RequestDailySpinResult", request, delegate(string json) {
			OnServerError -= failed;
			Raise(OnGetUseDailySpinResult, json);
		});
	}

	/// <summary>
	/// BlockedChatID follows the block list, so room chat from blocked players is dropped.
	/// </summary>
	public void BlockPlayer(int playerID)
	{
		SendRequest("BlockPlayer", new JObject { ["TargetID"] = playerID }, delegate(string json) {
			if ((bool)JObject.Parse(json)["IsSucess"] && !BlockedChatID.Contains(playerID))
				BlockedChatID.Add(playerID);
			Raise(OnBlockPlayer, json);
		});
	}

	public void UnblockPlayers(List<int> playerIDs)
	{
		JArray ids = new JArray(playerIDs);
		SendRequest("UnblockPlayers", new JObject { ["TargetIDs"] = ids }, delegate(string json) {
			foreach (JToken id in ids)
				BlockedChatID.Remove((int)id);
			Raise(OnUnblockPlayer, json);
		});
	}

	public void LoadBlockList()
	{
		SendRequest("LoadBlockList", new JObject(), delegate(string json) {
			BlockedChatID.Clear();
			foreach (JToken blocked in (JArray)JObject.Parse(json)["Data"])
				BlockedChatID.Add((int)blocked["BlockID"]);
			Raise(OnLoadBlockList, json);
		});
	}

	/// <summary>
	/// No event of its own: once the server has paid, the profile and the event numbers are asked for again, so the
	/// coins and the buttons show it.
	/// </summary>
	public void ClaimBankrupt()
	{
		SendRequest("ClaimBankrupt", new JObject(), delegate(string json) {
			GetUserData();
			RequestSpecialEventNumbers();
		});
	}
	#endregion

	#region gifts, store and purchases
	public void ListMyGift()
	{
		SendRequest("ListMyGift", new JObject(), delegate(string json) { Raise(OnListMyGift, json); });
	}

	/// <summary>
	/// The reply's coin total is kept in PlayerData as well as shown by the gift box.
	/// </summary>
	public void AcceptGift(List<int> giftIDs)
	{
		SendRequest("AcceptGift", new JObject { ["GiftIDs"] = new JArray(giftIDs) }, delegate(string json) {
			PlayerData.InHandMoney = (long)JObject.Parse(json)["InHandMoney"];
			Raise(OnAcceptGift, json);
		});
	}

	/// <summary>
	/// Only property gifts exist; the reply is {"InHandMoney": n, "Diamonds": n}.
	/// </summary>
	public void SendGiftToFriend(int targetPlayerID, GiftType type, int itemID)
	{
		SendRequest("SendGiftToFriend", new JObject { ["TargetPlayerID"] = targetPlayerID, ["ItemID"] = itemID }, delegate(string json) { Raise(OnCompleteSendGift, json); });
	}
	public void SellProperty(int propertyID)
	{
		SendRequest("SellProperty", new JObject { ["PropertyID"] = propertyID }, delegate(string json) { Raise(OnSellProperty, json); });
	}

	public void BuyProperty(int propertyID, List<int> receiverIDs)
	{
		Buy("BuyProperty", new JObject { ["PropertyID"] = propertyID, ["ReceiverIDs"] = new JArray(receiverIDs) });
	}
	public void BuyPropertyUseDiamond(int propertyID, List<int> receiverIDs)
	{
		Buy("BuyPropertyUseDiamond", new JObject { ["PropertyID"] = propertyID, ["ReceiverIDs"] = new JArray(receiverIDs) });
	}
	/// <summary>
	/// The buff list is asked for after the purchase, so it holds the item's buff.
	/// </summary>
	public void BuyItemUseDiamond(string itemID)
	{
		Buy("BuyItemUseDiamond", new JObject { ["ItemID"] = itemID });
		GetUserBuff();
	}
	public void BuyCoinUseDiamond(string coinStoreID)
	{
		Buy("BuyCoinUseDiamond", new JObject { ["CoinStoreID"] = coinStoreID });
	}
	public void BuyCapsaGirlUseDiamond(int girlStoreID)
	{
		Buy("BuyCapsaGirlUseDiamond", new JObject { ["GirlID"] = girlStoreID });
	}

	/// <summary>
	/// No caller waits for a purchase's reply: on success the user data is fetched again, so OnGetUserData
	/// shows the new coins, and the store shows its new diamond balance. A refusal is an error reply, shown
	/// through OnServerError.
	/// </summary>
	void Buy(string action, JObject request)
	{
		SendRequest(action, request, delegate(string json) {
			GetUserData();
			StoreScene store = SceneManager.CurrentScene as StoreScene;
			if (store != null)
				store.displayDiamond();
		});
	}

	/// <summary>
	/// Credits the consumed purchase's diamonds; the reply's IsSuccess picks the event, raised with the same result.
	/// </summary>
	public void RequestApplyGooglePurchase(BillingResult result)
	{
		SendRequest("ApplyGooglePurchase", new JObject { ["SKU"] = result.purchase.SKU }, delegate(string json) {
			if ((bool)JObject.Parse(json)["IsSuccess"])
			{
				GetUserData();
				if (OnGoogleInAppSuccessConsume != null)
					OnGoogleInAppSuccessConsume(result);
			}
			else if (OnGoogleInAppFailedConsume != null)
				OnGoogleInAppFailedConsume(result);
		});
	}
	public void RequestBuyingDiamond(string diamondAmount)
	{
		Buy("BuyDiamond", new JObject { ["Diamonds"] = diamondAmount });
	}
	public void IOSInApp(string purchaseResult, string productID)
	{
		Buy("ApplyIOSPurchase", new JObject { ["Receipt"] = purchaseResult, ["ProductID"] = productID });
	}
	#endregion

	#region replies built by MasterRecv
	public void getPlayerList(string json) { Raise(OnGetPlayerList, json); }
	public void getFriendList(string json) { Raise(OnGetFriendList, json); }
	public void getSearchFriendResult(string json) { Raise(OnGetSearchFriendResult, json); }
	public void completeSendGift(string json) { Raise(OnCompleteSendGift, json); }
	#endregion

	#region SmartFox connections
	static readonly Dictionary<string, Action<SFSObject>> masterHandlers = new Dictionary<string, Action<SFSObject>>
	{
		{ ServerConstant.ROOM_INFO_CHANGED, MasterRecv.RoomInfoChanged },
		// Creating a room and quick play are answered with the room to enter.
		{ ServerConstant.CREATE_ROOM, MasterRecv.roomToEnter },
		{ ServerConstant.QUICK_PLAY, MasterRecv.roomToEnter },
		{ ServerConstant.ROOM_TO_ENTER, MasterRecv.roomToEnter },
		{ ServerConstant.FIND_ROOM, MasterRecv.findRoom },
		{ ServerConstant.CHECK_IS_IN_GAME_ROOM, MasterRecv.CheckIsInGameRoom },
		{ ServerConstant.FIND_ROOM_WITH_RANGE, MasterRecv.FindRoomWithRange },
		{ ServerConstant.DISPLAY_SOME_USERS, MasterRecv.displaySomeUser },
		{ ServerConstant.GET_FRIEND_REQUEST, MasterRecv.getFriendRequest },
		{ ServerConstant.LIST_MY_FRIENDS, MasterRecv.listMyFriends },
		{ ServerConstant.SEARCH_USER, MasterRecv.searchUser },
		{ ServerConstant.APPROVED_FRIEND_REQUEST, MasterRecv.ApprovedFriendRequest },
		{ ServerConstant.SEND_COIN_TO_USER, MasterRecv.sendCoinToUser },
		{ ServerConstant.PLAY_TOURNAMENT, MasterRecv.playTournament },
		{ ServerConstant.TOURNAMENT_INFO, MasterRecv.tournamentInfo },
		{ ServerConstant.INVITE_GET_USERS, MasterRecv.inviteGetUser },
		{ ServerConstant.INVITE_TO_GAME, MasterRecv.inviteGame },
	};

	static readonly Dictionary<string, Action<SFSObject>> gameHandlers = new Dictionary<string, Action<SFSObject>>
	{
		// A failed join and the room's information answer the join, which ends GameManager's "FETCHING" wait.
		{ ServerConstant.JOIN_ROOM, delegate(SFSObject data) {
			PopupManager.HidePopups("LoadingPopup");
			GameRecv.joinRoom(data);
		} },
		{ ServerConstant.MISSION, GameRecv.mission },
		{ ServerConstant.USER_ENTER_ROOM, GameRecv.enterUserRoom },
		{ ServerConstant.USER_LEAVE_ROOM, GameRecv.userLeaveRoom },
		{ ServerConstant.WAIT_FOR_OTHER_USER, delegate(SFSObject data) { GameRecv.waitForOthderUser(); } },
		{ ServerConstant.ROOM_INFORMATION, delegate(SFSObject data) {
			PopupManager.HidePopups("LoadingPopup");
			GameRecv.roomInfomation(data);
		} },
		{ ServerConstant.COUNTDOWN_START_GAME, GameRecv.countDownStartGame },
		{ ServerConstant.SHUFFLE_CARD, GameRecv.shuffleCard },
		{ ServerConstant.NEW_TURN, GameRecv.newTurn },
		{ ServerConstant.PLAY_CARD, GameRecv.playCard },
		{ ServerConstant.PASS_TURN, GameRecv.passTurn },
		{ ServerConstant.GAIN_MISSION, GameRecv.gainMission },
		{ ServerConstant.BANKRUPT_LEAVE, delegate(SFSObject data) { GameRecv.bankruptLeave(); } },
		{ ServerConstant.CURRENT_GAME_INFO, GameRecv.currentGameInfo },
		{ ServerConstant.BUY_DECO, GameRecv.buyDeco },
		{ ServerConstant.GET_DECO, GameRecv.getDeco },
		{ ServerConstant.GET_ROOM_MESSAGE, GameRecv.getRoomMessage },
		{ ServerConstant.GET_ROOM_EXPRESION, GameRecv.getRoomExpresion },
		{ ServerConstant.GET_SPECIAL_HAND, GameRecv.getSpecialHand },
		// A tournament room's result has a handler of its own.
		{ ServerConstant.GAME_RESULT, delegate(SFSObject data) {
			if (Instance.tournamentRoom)
				GameRecv.tournamentGameResult(data);
			else
				GameRecv.gameResult(data);
		} },
		{ ServerConstant.YOU_GOT_KICKED, delegate(SFSObject data) { GameRecv.youGotKicked(); } },
		{ ServerConstant.COLLECT_TOURNAMENT_FEE, GameRecv.collectTournamentFee },
	};

	static void Dispatch(Dictionary<string, Action<SFSObject>> handlers, BaseEvent evt)
	{
		string cmd = (string)evt.Params["cmd"];
		Action<SFSObject> handler;
		if (!handlers.TryGetValue(cmd, out handler))
		{
			Debug.LogWarning("No handler for server command " + cmd);
			return;
		}
		try
		{
			handler((SFSObject)evt.Params["params"]);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// address is "host:port".
	/// </summary>
	static void Connect(SmartFox sfs, string address)
	{
		int colon = address.LastIndexOf(':');
		sfs.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
	}

	void ConnectMasterServer(string address)
	{
		masterServer = address;
		MServer.Disconnect();
		Connect(MServer, address);
	}

	void OnMasterConnection(BaseEvent evt)
	{
		if ((bool)evt.Params["success"])
			MServer.Send(new LoginRequest(PlayerID.ToString(), session, SFS_ZONE));
		else
			ShowRetryConnection();
	}

	/// <summary>
	/// The server kicks this connection when the same account logs in on another device.
	/// </summary>
	void OnMasterConnectionLost(BaseEvent evt)
	{
		string reason = (string)evt.Params["reason"];
		if (reason == "kick")
		{
			PopupManager.HidePopups("LoadingPopup");
			PopupManager.ShowPopup("LoggedOnAnotherDevicePopup");
		}
		// A disconnect made here (reconnect, teardown) needs no prompt.
		else if (reason != "manual")
			ShowRetryConnection();
	}

	void OnMasterLoginError(BaseEvent evt)
	{
		Debug.LogWarning("Master server login failed: " + evt.Params["errorMessage"]);
		ShowRetryConnection();
	}

	void OnMasterLogin(BaseEvent evt)
	{
		StopCoroutine("CheckIsInGameRoom");
		StartCoroutine("CheckIsInGameRoom");
	}

	/// <summary>
	/// Asks whether a game of this player is still going on, once a scene is up: the reply's handler,
	/// MasterRecv.CheckIsInGameRoom, needs one (the Launcher is none) and ends the wait.
	/// </summary>
	IEnumerator CheckIsInGameRoom()
	{
		while (SceneManager.CurrentScene == null)
			yield return null;
		isWaitingForServerResponse = true;
		StopCoroutine("WaitForServerResponse");
		StartCoroutine("WaitForServerResponse");
		MServer.Send(new ExtensionRequest(ServerConstant.CHECK_IS_IN_GAME_ROOM, new SFSObject()));
	}

	IEnumerator WaitForServerResponse()
	{
		yield return new WaitForSeconds(SERVER_RESPONSE_TIMEOUT);
		isWaitingForServerResponse = false;
		ShowRetryConnection();
	}

	/// <summary>
	/// The popup's Retry calls RestartMasterServer.
	/// </summary>
	void ShowRetryConnection()
	{
		PopupManager.HidePopups("LoadingPopup");
		PopupManager.ShowPopup("RetryConnectionPopup");
	}

	/// <summary>
	/// Connects a new game connection to GameHost ("host:port"), logs in and joins CurrentRoomKey with
	/// JOIN_ROOM. Callers strip the old connection's listeners, so each start makes a new one.
	/// </summary>
	public void StartSFServer()
	{
		if (GameSmartFox != null)
		{
			GameSmartFox.RemoveAllEventListeners();
			GameSmartFox.Disconnect();
		}
		SmartFox sfs = GameSmartFox = new SmartFox();
		sfs.AddEventListener(SFSEvent.CONNECTION, delegate(BaseEvent evt) {
			if ((bool)evt.Params["success"])
				sfs.Send(new LoginRequest(PlayerID.ToString(), session, SFS_ZONE));
			else
				Debug.LogWarning("Game server connection failed: " + evt.Params["errorMessage"]);
		});
		sfs.AddEventListener(SFSEvent.LOGIN, delegate(BaseEvent evt) {
			SFSObject join = new SFSObject();
			join.PutInt(ServerConstant.ROOM_KEY, CurrentRoomKey);
			sfs.Send(new ExtensionRequest(ServerConstant.JOIN_ROOM, join));
		});
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, delegate(BaseEvent evt) { Dispatch(gameHandlers, evt); });
		Connect(sfs, GameHost);
	}

	/// <summary>
	/// Dropped without a game connection, e.g. an automatic pass after the room was left.
	/// </summary>
	public void SendGameRequest(ExtensionRequest request)
	{
		if (GameSmartFox != null)
			GameSmartFox.Send(request);
	}

	public void KeepMasterServerAlive()
	{
		MServer.Send(new ExtensionRequest(ServerConstant.KEEP_ALIVE, new SFSObject()));
	}

	public void KeepGameServerAlive()
	{
		GameSmartFox.Send(new ExtensionRequest(ServerConstant.KEEP_ALIVE, new SFSObject()));
	}

	/// <summary>
	/// Connects and logs in to the master server again; the login is followed by the CHECK_IS_IN_GAME_ROOM
	/// request as after the first one.
	/// </summary>
	public void RestartMasterServer()
	{
		if (masterServer != null)
			ConnectMasterServer(masterServer);
	}
	#endregion
}
