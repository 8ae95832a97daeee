using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Requests;

/// <summary>
/// Keeps the session with the game's servers: the HTTP/JSON requests, the master and game
/// SmartFox connections, and the events that carry each reply to the scenes and popups.
/// </summary>
public class ServerManager : MonoBehaviour
{
	public delegate void OnResponseReceived(string jsonString);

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
	public string ImageURL;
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
	public AccountType accountType;
	public Version clientVersion;
	public string gameInternalCode;
	public string loginOS;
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
		get { throw new NotImplementedException(); }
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
	public void CheckClientVersion() { throw new NotImplementedException(); }
	public void changeUrl(string redirectUrl) { throw new NotImplementedException(); }
	public void LoginToServer() { throw new NotImplementedException(); }
	public void LoginToServer(string id, string password, string loginType) { throw new NotImplementedException(); }
	public void RegisterAsGuest() { throw new NotImplementedException(); }
	public void RegisterToServer(string id, string password, GenderType gender, string email) { throw new NotImplementedException(); }
	public void LoginToServerWithFacebook(string fbId, string firstName, string lastName, string accessToken, string tokenForBusiness, GenderType gender) { throw new NotImplementedException(); }
	public void LoginToServerWithGoogle(string googleId, string givenName, string familyName, string accessToken, GenderType gender, string imageUrl) { throw new NotImplementedException(); }
	public void GetUserData() { throw new NotImplementedException(); }
	public void GetUserBuff() { throw new NotImplementedException(); }
	public void Reconnect() { throw new NotImplementedException(); }
	public void SendServerError(string errorCode, List<string> errorMessages) { throw new NotImplementedException(); }
	#endregion

	#region player, profile and social
	public void GetPlayerData(int playerID) { throw new NotImplementedException(); }
	public void GetPlayerPropertyData(int playerID) { throw new NotImplementedException(); }
	public void GetPlayerAchievement(int playerID) { throw new NotImplementedException(); }
	public void GetUserPropertyList() { throw new NotImplementedException(); }
	public void GetUserFriendRequest() { throw new NotImplementedException(); }
	public void ListAllMyFriends() { throw new NotImplementedException(); }
	public void RequestTotalInvite() { throw new NotImplementedException(); }
	public void ChangeNickname(string nickname) { throw new NotImplementedException(); }
	public void ChangePersonalMessage(string message) { throw new NotImplementedException(); }
	public void UploadProfilePicture(Texture2D picture) { throw new NotImplementedException(); }
	public void GetMyGirlList() { throw new NotImplementedException(); }
	public void ChangeActiveGirl(int girlID) { throw new NotImplementedException(); }
	public void InputReferralCode(string code) { throw new NotImplementedException(); }
	public void SendReportServer(int targetID, string targetNickname, byte reportType) { throw new NotImplementedException(); }
	public void LoadAllMessages() { throw new NotImplementedException(); }
	public void ReadMessage(int inboxID) { throw new NotImplementedException(); }
	public void DeleteMessages(List<int> inboxIDs) { throw new NotImplementedException(); }
	public void ComposeMessageByNickname(string receiverNickname, string content) { throw new NotImplementedException(); }
	public void BlockPlayer(int playerID) { throw new NotImplementedException(); }
	public void UnblockPlayers(List<int> playerIDs) { throw new NotImplementedException(); }
	public void LoadBlockList() { throw new NotImplementedException(); }
	public void RequestSpecialEventNumbers() { throw new NotImplementedException(); }
	public void RequestDailySpinResult() { throw new NotImplementedException(); }
	public void ClaimBankrupt() { throw new NotImplementedException(); }
	#endregion

	#region gifts, store and purchases
	public void ListMyGift() { throw new NotImplementedException(); }
	public void AcceptGift(List<int> giftIDs) { throw new NotImplementedException(); }
	public void SendGiftToFriend(int targetPlayerID, GiftType type, int itemID) { throw new NotImplementedException(); }
	public void SellProperty(int propertyID) { throw new NotImplementedException(); }
	public void BuyProperty(int propertyID, List<int> receiverIDs) { throw new NotImplementedException(); }
	public void BuyPropertyUseDiamond(int propertyID, List<int> receiverIDs) { throw new NotImplementedException(); }
	public void BuyItemUseDiamond(string itemID) { throw new NotImplementedException(); }
	public void BuyCoinUseDiamond(string coinStoreID) { throw new NotImplementedException(); }
	public void BuyCapsaGirlUseDiamond(int girlStoreID) { throw new NotImplementedException(); }
	public void RequestApplyGooglePurchase(BillingResult result) { throw new NotImplementedException(); }
	public void RequestBuyingDiamond(string diamondAmount) { throw new NotImplementedException(); }
	public void IOSInApp(string purchaseResult, string productID) { throw new NotImplementedException(); }
	#endregion

	#region replies built by MasterRecv
	public void getPlayerList(string json) { throw new NotImplementedException(); }
	public void getFriendList(string json) { throw new NotImplementedException(); }
	public void getSearchFriendResult(string json) { throw new NotImplementedException(); }
	public void completeSendGift(string json) { throw new NotImplementedException(); }
	#endregion

	#region SmartFox connections
	public void StartSFServer() { throw new NotImplementedException(); }
	public void SendGameRequest(ExtensionRequest request) { throw new NotImplementedException(); }
	public void KeepMasterServerAlive() { throw new NotImplementedException(); }
	public void KeepGameServerAlive() { throw new NotImplementedException(); }
	public void RestartMasterServer() { throw new NotImplementedException(); }
	#endregion
}
