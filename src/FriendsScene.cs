/*
 * Drives the friends screen, where five panels (friend list, Facebook friends, incoming requests,
 * player search and invites) share one content area. Each Open...Tab method hides the other
 * panels, resets the tab art through SetInactive and, for registered players, asks the server for
 * data; guest logins get the sign-up window instead. The list and request handlers subscribe to
 * ServerManager events just before their request and remove themselves on the first reply. They
 * then start coroutines that build rows a few per frame. Rows receive this scene through SetData
 * or SetupForRequest, and the IsVisible...Object checks report whether a rect sits fully inside
 * the mask-based visible area while its grid is still.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Newtonsoft.Json;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendsScene : Scene
{
    /// <summary>
    /// Seconds a grid must stay unmoved before IsVisibleFriendListObject or
    /// IsVisibleFriendRequestListObject can return true; Update resets the countdown to this value
    /// on any frame the grid moves.
    /// </summary>
    private const float STOP_CHECK_TIME_SEC = 0.1f;

    /// <summary>
    /// Batch size for the row-building coroutines; see the note inside CreateFriendStatus for how
    /// the first batch of the friend list ends up one row larger.
    /// </summary>
    private const int MAX_GENERATE_FRIEND_STATUS_PER_FRAME = 4;

    /// <summary>
    /// Download link placed into the email, SMS and Facebook feed invite texts.
    /// </summary>
    private static string DOWNLOAD_PAGE = "http://www.cardclub.example/banting";

    public Image friendRoomBG;

    [SerializeField] private RectTransform _friendListGridRectTransform;

    [SerializeField] private RectTransform _friendRequestListGridRectTransform;

    /// <summary>
    /// Grid positions seen on the previous Update, compared each frame to detect scrolling.
    /// </summary>
    private Vector3 _storedFriendListGridPosition;

    private Vector3 _storedFriendRequestListPosition;

    public GridLayoutGroup FriendListGrid;

    public GridLayoutGroup FriendRequestListGrid;

    public GameObject FriendList;

    public GameObject FriendFBList;

    public GameObject FriendRequest;

    public GameObject SearchFriend;

    public GameObject InviteFriend;

    public GameObject SignUpWindow;

    public Text EmptyFriendList;

    public Text EmptyFriendRequest;

    public GameObject InviteButton;

    public InputField SearchField;

    public InputField SearchPlayerField;

    private GameObject prefabFriendObject;

    public ScrollRect FriendListScroll;

    public ScrollRect FBFriendListScroll;

    public ScrollRect FriendRequestScroll;

    public Text FriendCount;

    public Text FBFriendCount;

    public Text FriendRequestCount;

    public FriendStatus SearchFriendStatus;

    public Text SearchErrorMessage;

    public GameObject ActiveFriendListTab;

    public GameObject ActiveFBFriendListTab;

    public GameObject ActiveFriendRequestTab;

    public GameObject ActiveSearchFriendTab;

    public GameObject ActiveInviteTab;

    public GameObject InactiveFriendListTab;

    public GameObject InactiveFBFriendListTab;

    public GameObject InactiveFriendRequestTab;

    public GameObject InactiveSearchFriendTab;

    public GameObject InactiveInviteTab;

    public Text FriendListBtnText;

    public Text FriendFBListBtnText;

    public Text FriendRequestBtnText;

    public Text SearchBtnText;

    public Text InviteBtnText;

    public Text SignUpNowBtnText;

    public Text InviteNowBtnText;

    public Text AcceptAllBtnText;

    public Text MaxFriendsInfo;

    public Button facebookBtn;

    public Image feedBg;

    [SerializeField] private Text _referralCode;

    [SerializeField] private Text _currentInvitedFriends;

    public GameObject LoadingCircle;

    [SerializeField] private RectTransform _friendsViewMaskRectTransform;

    /// <summary>
    /// Backing field for loadedFriendStatusCount, which toggles the loading spinner; Start resets
    /// it to 0.
    /// </summary>
    private int _loadedFriendStatusCount;

    /// <summary>
    /// Countdowns started from STOP_CHECK_TIME_SEC whenever a grid moves; a value at or below 0
    /// means that grid has been still for at least that long.
    /// </summary>
    private float _remainFriendListGridStopCheckTimeSec;

    private float _remainFriendRequestListGridStopCheckTimeSec;

    /// <summary>
    /// Area a row must lie fully inside to count as visible, built once in Start from the mask's
    /// position and size.
    /// </summary>
    private Rect _visibleRect = default(Rect);

    /// <summary>
    /// Last query accepted from each search field, kept so it can be written back when an edit ends
    /// with the field blank.
    /// </summary>
    private string searchFriendText = string.Empty;

    private string searchPlayerText = string.Empty;

    /// <summary>
    /// Set when editing ends so the next change event is accepted even if the field is empty;
    /// accepting it clears the flag again.
    /// </summary>
    private bool searchFriendInputEnd;

    private bool searchPlayerInputEnd;

    /// <summary>
    /// Localized texts filled by SetupString; they stay null until Start has run it.
    /// </summary>
    private static string EMPTY_FRIENDS_LIST_MESSAGE;

    private static string SEARCH_FRIENDS_MESSAGE;

    private static string SEARCH_FALSE_MESSAGE;

    public Text SignUpNoticeText;

    /// <summary>
    /// Last invite total shown; it starts at 0, matching the "0" Start writes, so Update rewrites
    /// the label only once the server total differs.
    /// </summary>
    private int _storedInviteFriendsCount;

    private static string EMAIL_INVITE_SUBJECT;

    private static string EMAIL_INVITE_MESSAGE;

    private static string SMS_INVITE_MESSAGE;

    /// <summary>
    /// Pulls every label and message from the string tables under the SCENES, NOTIFICATION and
    /// POPUPS keys; Start calls it first so the static messages exist before any tab or search
    /// handler formats them.
    /// </summary>
    private void SetupString()
    {
        FriendListBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_MYFRIENDS");
        FriendListBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_MYFRIENDS");
        FriendRequestBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_REQUESTED");
        SearchBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_SEARCH");
        InviteBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_INVITE");
        MaxFriendsInfo.text = StringDataManager.GetString("SCENES", "FRIEND_INVITE_MAX_INFO");
        EMPTY_FRIENDS_LIST_MESSAGE = StringDataManager.GetString("NOTIFICATION", "EMPTY_FRIENDS_LIST_MESSAGE");
        SEARCH_FRIENDS_MESSAGE = StringDataManager.GetString("NOTIFICATION", "SEARCH_FRIENDS_MESSAGE");
        SEARCH_FALSE_MESSAGE = StringDataManager.GetString("NOTIFICATION", "SEARCH_FALSE_MESSAGE");
        EMAIL_INVITE_SUBJECT = StringDataManager.GetString("NOTIFICATION", "EMAIL_INVITE_SUBJECT");
        EMAIL_INVITE_MESSAGE = StringDataManager.GetString("NOTIFICATION", "EMAIL_INVITE_MESSAGE");
        SMS_INVITE_MESSAGE = StringDataManager.GetString("NOTIFICATION", "SMS_INVITE_MESSAGE");
        EmptyFriendRequest.text = StringDataManager.GetString("SCENES", "FRIEND_REQUESTED_EMPTY");
        InviteNowBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_INVITENOW");
        SignUpNowBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_SIGNUPNOW");
        AcceptAllBtnText.text = StringDataManager.GetString("SCENES", "FRIEND_ACCEPTALL");
        SignUpNoticeText.text = StringDataManager.GetString("POPUPS", "FRIEND_SIGNUPNOTICE");
    }

    private void Start()
    {
        SetupString();
        UpdateMessageAndFriendCount();
        // The row prefab is loaded from Resources only once; both row coroutines instantiate it.
        if (prefabFriendObject == null)
        {
            prefabFriendObject = Resources.Load<GameObject>("Prefabs/FriendStatus");
        }
        // A stored isInvite flag of 1 opens the invite tab, and the flag is reset to 0 first so
        // later visits open the friend list; both tabs open here without the click sound.
        if (PlayerPrefs.GetInt("isInvite", 0) == 1)
        {
            PlayerPrefs.SetInt("isInvite", 0);
            OpenInviteTab(false);
        }
        else
        {
            OpenFriendListTab(false);
        }
        _loadedFriendStatusCount = 0;
        // The visible rect is centred on the mask's position with half-extents of 0.8 times its
        // sizeDelta. Example: a mask at (400, 300) with size (500, 200) gives extents (400, 160),
        // so min (0, 140) and max (800, 460).
        Vector2 maskPosition = _friendsViewMaskRectTransform.position;
        Vector2 maskExtent = _friendsViewMaskRectTransform.sizeDelta * 0.8f;
        _visibleRect.min = new Vector2(maskPosition.x - maskExtent.x, maskPosition.y - maskExtent.y);
        _visibleRect.max = new Vector2(maskPosition.x + maskExtent.x, maskPosition.y + maskExtent.y);
        // These two handlers stay subscribed for the whole scene and are removed in OnLeaveScene,
        // whereas the list and request handlers are subscribed per request.
        ServerManager.Instance.OnGetPlayerData += HandleOnGetPlayerData;
        ServerManager.Instance.OnGetSearchFriendResult += HandleSearchPlayer;
        // The invite total is requested here, but the label changes only when Update polls
        // ServerManager.totalInvite.
        ServerManager.Instance.RequestTotalInvite();
        _currentInvitedFriends.text = "0";
        // The Facebook button is hidden for players not authenticated with Facebook.
        if (!FacebookManager.instance.IsAuth)
        {
            facebookBtn.gameObject.SetActive(false);
        }
        // A positive ActiveGirl value selects the VIP background, any other value the default one.
        if (ServerManager.Instance.PlayerData.ActiveGirl > 0)
        {
            friendRoomBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
        }
        else
        {
            friendRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }
    }

    private void Update()
    {
        // Any movement, scroll inertia included, restarts the countdown; once the grid holds still
        // it drains by frame time. At 60 frames per second about six still frames bring 0.1 s to
        // zero, after which rows in this grid can report themselves visible.
        if (_storedFriendListGridPosition != _friendListGridRectTransform.position)
        {
            _remainFriendListGridStopCheckTimeSec = STOP_CHECK_TIME_SEC;
        }
        else if (_remainFriendListGridStopCheckTimeSec > 0f)
        {
            _remainFriendListGridStopCheckTimeSec -= Time.deltaTime;
        }
        // Stored after the check so the next frame compares against this frame's position.
        _storedFriendListGridPosition = _friendListGridRectTransform.position;
        if (_storedFriendRequestListPosition != _friendRequestListGridRectTransform.position)
        {
            _remainFriendRequestListGridStopCheckTimeSec = STOP_CHECK_TIME_SEC;
        }
        else if (_remainFriendRequestListGridStopCheckTimeSec > 0f)
        {
            _remainFriendRequestListGridStopCheckTimeSec -= Time.deltaTime;
        }
        _storedFriendRequestListPosition = _friendRequestListGridRectTransform.position;
        // Polled every frame because the reply to RequestTotalInvite is read here only through
        // ServerManager.totalInvite.
        if (_storedInviteFriendsCount != ServerManager.Instance.totalInvite)
        {
            _storedInviteFriendsCount = ServerManager.Instance.totalInvite;
            _currentInvitedFriends.text = _storedInviteFriendsCount.ToString();
        }
    }

    /// <summary>
    /// The back-button check runs at the physics step rate rather than once per rendered frame.
    /// </summary>
    private void FixedUpdate()
    {
        BackFunc();
    }

    /// <summary>
    /// Detaches the two scene-long handlers so the ServerManager singleton stops calling into this
    /// scene after it leaves.
    /// </summary>
    public override void OnLeaveScene()
    {
        ServerManager.Instance.OnGetPlayerData -= HandleOnGetPlayerData;
        ServerManager.Instance.OnGetSearchFriendResult -= HandleSearchPlayer;
        base.OnLeaveScene();
    }

    public void GoToMainMenuScene()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("MainMenuScene");
    }

    public void GoToStoreScene()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("StoreScene");
    }

    /// <summary>
    /// Parameterless overloads for UI buttons: they hide the spinner and open the tab with the
    /// click sound.
    /// </summary>
    public void OpenFriendListTab()
    {
        LoadingCircle.SetActive(false);
        OpenFriendListTab(true);
    }

    public void OpenFBFriendListTab()
    {
        LoadingCircle.SetActive(false);
        OpenFBFriendListTab(true);
    }

    public void OpenFriendRequestTab()
    {
        LoadingCircle.SetActive(false);
        OpenFriendRequestTab(true);
    }

    public void OpenInviteTab()
    {
        LoadingCircle.SetActive(false);
        OpenInviteTab(true);
    }

    /// <summary>
    /// The guest test is an exact, case-sensitive match on "Guest". Guests get the sign-up window
    /// with the search tab highlighted; other players get the search panel reset to an empty field
    /// and the prompt message, with any earlier result row hidden.
    /// </summary>
    public void SearchFriend_Click()
    {
        LoadingCircle.SetActive(false);
        SoundManager.instance.PlayButtonSound();
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            FriendList.SetActive(false);
            FriendFBList.SetActive(false);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(true);
            SetInactive();
            ActiveSearchFriendTab.SetActive(true);
            InactiveSearchFriendTab.SetActive(false);
            SearchBtnText.color = Color.white;
            return;
        }
        FriendList.SetActive(false);
        FriendFBList.SetActive(false);
        FriendRequest.SetActive(false);
        SearchFriend.SetActive(true);
        InviteFriend.SetActive(false);
        SignUpWindow.SetActive(false);
        SearchPlayerField.text = string.Empty;
        SetInactive();
        ActiveSearchFriendTab.SetActive(true);
        InactiveSearchFriendTab.SetActive(false);
        SearchBtnText.color = Color.white;
        SearchFriendStatus.gameObject.SetActive(false);
        SearchErrorMessage.gameObject.SetActive(true);
        SearchErrorMessage.text = SEARCH_FRIENDS_MESSAGE;
    }

    /// <summary>
    /// An InputField can clear its text without the user typing, for example when editing ends. A
    /// change to empty text that is not flagged by searchFriendInputEnd is ignored while the
    /// previous query was longer than one character. OnSearchEndValue then puts the stored query
    /// back.
    /// </summary>
    public void OnSearchChangeValue(string value)
    {
        if (SearchField.text.Length == 0 && searchFriendText.Length > 1 && !searchFriendInputEnd)
        {
            return;
        }
        searchFriendInputEnd = false;
        searchFriendText = SearchField.text;
        // Filtering is a case-insensitive substring test on each row's nickname. Rows that fail
        // are deactivated, not destroyed, so widening the query shows them again, and an empty
        // query matches every row because every string contains the empty string.
        int matchCount = 0;
        for (int i = 0; i < FriendListGrid.transform.childCount; i++)
        {
            GameObject child = FriendListGrid.transform.GetChild(i).gameObject;
            FriendStatus friendStatus = child.GetComponent<FriendStatus>();
            if (friendStatus != null)
            {
                if (friendStatus.nickname.ToLower().Contains(searchFriendText.ToLower()))
                {
                    matchCount++;
                    friendStatus.gameObject.SetActive(true);
                }
                else
                {
                    friendStatus.gameObject.SetActive(false);
                }
            }
            FriendCount.text = string.Format(StringDataManager.GetString("NOTIFICATION", "SEARCH_RESULT"), matchCount);
            FriendCount.color = Color.yellow;
        }
        // With no match, the empty label shows the no-result text and the invite button is hidden,
        // unlike the empty-list case in HandleOnGetFriendList, which shows it.
        if (matchCount <= 0)
        {
            EmptyFriendList.gameObject.SetActive(true);
            EmptyFriendList.text = StringDataManager.GetString("NOTIFICATION", "SEARCH_NO_RESULT");
            InviteButton.SetActive(false);
        }
        else
        {
            EmptyFriendList.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flags the end of editing and writes the stored query back, so a field cleared as editing
    /// ended gets its query again.
    /// </summary>
    public void OnSearchEndValue(string value)
    {
        searchFriendInputEnd = true;
        SearchField.text = searchFriendText;
    }

    /// <summary>
    /// Sends ACCEPT_ALL_FRIEND_REQUEST with an empty payload and zeroes the local request counter
    /// at once, without waiting for a reply. The current scene's counts are then refreshed and the
    /// request tab reopened, which fetches the list again.
    /// </summary>
    public void AcceptAll_Click()
    {
        SoundManager.instance.PlayButtonSound();
        ExtensionRequest request = new ExtensionRequest(ServerConstant.ACCEPT_ALL_FRIEND_REQUEST, new SFSObject());
        ServerManager.Instance.MServer.Send(request);
        ServerManager.Instance.FriendRequest = 0;
        SceneManager.CurrentScene.UpdateMessageAndFriendCount();
        OpenFriendRequestTab();
    }

    public void SignUpButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("SignUpPopup");
    }

    public void Message_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("MessagePopup");
    }

    public void Settings_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("SettingsPopup");
    }

    /// <summary>
    /// Copies the referral code and shows a fading confirmation tinted with the colour (124, 239,
    /// 255).
    /// </summary>
    public void OnCopyReferralCodeToClipboard()
    {
        CapsaUtilities.clipboard = CapsaUtilities.playerReferralCode;
        PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("OTHER", "COPY_REFERRAL_CODE"), CapsaUtilities.MakeColor(124, 239, byte.MaxValue));
    }

    public void OnInviteFromFacebook()
    {
        SoundManager.instance.PlayButtonSound();
        Feed();
    }

    /// <summary>
    /// Only opens the site; no invite text or referral code is passed along.
    /// </summary>
    public void OnInviteFromGooglePlus()
    {
        SoundManager.instance.PlayButtonSound();
        Application.OpenURL("http://plus.google.com/");
    }

    /// <summary>
    /// The email format gets the download page as {0}, the fixed "20K" as {1} and the referral code
    /// as {2}. The SMS format below takes only the page and the code, and each opens a mailto: or
    /// sms: URI for the device's handler.
    /// </summary>
    public void OnSendInviteEMail()
    {
        SoundManager.instance.PlayButtonSound();
        string text = string.Format(EMAIL_INVITE_MESSAGE, DOWNLOAD_PAGE, "20K", CapsaUtilities.playerReferralCode);
        Application.OpenURL("mailto:?subject=" + EMAIL_INVITE_SUBJECT + "&body=" + text);
    }

    public void OnSendInviteSMS()
    {
        SoundManager.instance.PlayButtonSound();
        string text = string.Format(SMS_INVITE_MESSAGE, DOWNLOAD_PAGE, CapsaUtilities.playerReferralCode);
        Application.OpenURL("sms:?body=" + text);
    }

    /// <summary>
    /// Leaves for the main menu when the Android back key is reported; GoToMainMenuScene plays the
    /// button sound as well.
    /// </summary>
    public void BackFunc()
    {
        if (AndroidKeyFunction.isBackButton())
        {
            SoundManager.instance.PlayButtonSound();
            GoToMainMenuScene();
        }
    }

    private void HandleOnGetPlayerData(string JsonData)
    {
        UserProfileData userProfileData = JsonConvert.DeserializeObject<UserProfileData>(JsonData);
    }

    /// <summary>
    /// One-shot reply handler: it removes itself before parsing, so each later LIST_MY_FRIENDS
    /// reply needs a fresh subscription from OpenFriendListTab. A null or empty list shows zero
    /// friends, the empty message and the invite button; otherwise the coroutine builds the rows.
    /// </summary>
    private void HandleOnGetFriendList(string JsonData)
    {
        ServerManager.Instance.OnGetFriendList -= HandleOnGetFriendList;
        List<FriendStatusData> list = JsonConvert.DeserializeObject<List<FriendStatusData>>(JsonData);
        if (list == null || list.Count <= 0)
        {
            LoadingCircle.SetActive(false);
            FriendListScroll.gameObject.SetActive(false);
            FriendCount.text = string.Format(StringDataManager.GetString("NOTIFICATION", "FRIENDS_AMOUNT"), 0);
            FriendCount.color = Color.white;
            EmptyFriendList.gameObject.SetActive(true);
            EmptyFriendList.text = EMPTY_FRIENDS_LIST_MESSAGE;
            InviteButton.SetActive(true);
        }
        else
        {
            StartCoroutine(CreateFriendStatus(list.ToArray()));
        }
    }

    /// <summary>
    /// One-shot handler for the request list, subscribed by OpenFriendRequestTab. A null or empty
    /// list hides the scroll view and shows the empty-requests label.
    /// </summary>
    private void HandleOnGetFriendRequest(string JsonData)
    {
        ServerManager.Instance.OnGetFriendRequestList -= HandleOnGetFriendRequest;
        List<FriendRequestResponse> list = JsonConvert.DeserializeObject<List<FriendRequestResponse>>(JsonData);
        if (list == null || list.Count <= 0)
        {
            LoadingCircle.SetActive(false);
            FriendRequestScroll.gameObject.SetActive(false);
            EmptyFriendRequest.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine(CreateFriendStatus(list.ToArray()));
        }
    }

    /// <summary>
    /// Search reply handler, subscribed for the scene's lifetime; a PlayerID of -1 marks no
    /// matching player, and any other value fills the single result row.
    /// </summary>
    private void HandleSearchPlayer(string JsonData)
    {
        FriendStatusData friendStatusData = JsonConvert.DeserializeObject<FriendStatusData>(JsonData);
        if (friendStatusData.PlayerID != -1)
        {
            SearchFriendStatus.gameObject.SetActive(true);
            SearchErrorMessage.gameObject.SetActive(false);
            SearchFriendStatus.SetData(friendStatusData, this);
        }
        else
        {
            LoadingCircle.SetActive(false);
            SearchFriendStatus.gameObject.SetActive(false);
            SearchErrorMessage.gameObject.SetActive(true);
            SearchErrorMessage.text = SEARCH_FALSE_MESSAGE;
        }
    }

    /// <summary>
    /// Resets all five tab buttons to their inactive art and grey labels, after which callers
    /// switch on the one tab they open. The grey is 0.757 per channel, which is 193 of 255.
    /// </summary>
    private void SetInactive()
    {
        ActiveFriendListTab.SetActive(false);
        ActiveFBFriendListTab.SetActive(false);
        ActiveFriendRequestTab.SetActive(false);
        ActiveSearchFriendTab.SetActive(false);
        ActiveInviteTab.SetActive(false);
        InactiveFriendListTab.SetActive(true);
        InactiveFBFriendListTab.SetActive(true);
        InactiveFriendRequestTab.SetActive(true);
        InactiveSearchFriendTab.SetActive(true);
        InactiveInviteTab.SetActive(true);
        Color color = new Color(0.75686276f, 0.75686276f, 0.75686276f);
        FriendListBtnText.color = color;
        FriendFBListBtnText.color = color;
        FriendRequestBtnText.color = color;
        SearchBtnText.color = color;
        InviteBtnText.color = color;
    }

    /// <summary>
    /// Registered players get the grid cleared, the count reset to zero and the spinner shown
    /// before LIST_MY_FRIENDS is sent. HandleOnGetFriendList is subscribed before the send, so the
    /// reply cannot arrive unhandled.
    /// </summary>
    public void OpenFriendListTab(bool playSFX)
    {
        if (playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }
        FriendListBtnText.color = Color.white;
        ServerManager instance = ServerManager.Instance;
        if (instance.PlayerData.LoginType.Equals("Guest"))
        {
            FriendList.SetActive(false);
            FriendFBList.SetActive(false);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(true);
            SetInactive();
            ActiveFriendListTab.SetActive(true);
            ActiveFBFriendListTab.SetActive(false);
            InactiveFriendListTab.SetActive(false);
        }
        else
        {
            EmptyGrid(FriendListGrid);
            FriendList.SetActive(true);
            FriendFBList.SetActive(false);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(false);
            SetInactive();
            ActiveFriendListTab.SetActive(true);
            ActiveFBFriendListTab.SetActive(false);
            InactiveFriendListTab.SetActive(false);
            // Clears the filter query left from an earlier visit to this tab.
            SearchField.text = string.Empty;
            LoadingCircle.SetActive(true);
            FriendCount.text = string.Format(StringDataManager.GetString("NOTIFICATION", "FRIENDS_AMOUNT"), 0);
            ServerManager.Instance.OnGetFriendList += HandleOnGetFriendList;
            instance.MServer.Send(new ExtensionRequest(ServerConstant.LIST_MY_FRIENDS, new SFSObject()));
        }
    }

    /// <summary>
    /// The Facebook tab clears the friend grid and hides the spinner, as this method sends no
    /// request. The count comes from the Facebook manager's cached game-friend list.
    /// </summary>
    public void OpenFBFriendListTab(bool playSFX)
    {
        if (playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }
        FriendFBListBtnText.color = Color.white;
        ServerManager instance = ServerManager.Instance;
        if (instance.PlayerData.LoginType.Equals("Guest"))
        {
            FriendList.SetActive(false);
            FriendFBList.SetActive(true);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(true);
            SetInactive();
            ActiveFriendListTab.SetActive(false);
            ActiveFBFriendListTab.SetActive(true);
            InactiveFBFriendListTab.SetActive(false);
        }
        else
        {
            EmptyGrid(FriendListGrid);
            FriendList.SetActive(false);
            FriendFBList.SetActive(true);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(false);
            SetInactive();
            ActiveFriendListTab.SetActive(false);
            ActiveFBFriendListTab.SetActive(true);
            InactiveFBFriendListTab.SetActive(false);
            SearchField.text = string.Empty;
            LoadingCircle.SetActive(false);
            FBFriendCount.text = string.Format(StringDataManager.GetString("NOTIFICATION", "FRIENDS_AMOUNT"),
                FacebookManager.instance.myFacebookFriend.mGameFriends.Count);
        }
    }

    /// <summary>
    /// Same pattern for incoming requests: the request grid is cleared, HandleOnGetFriendRequest is
    /// subscribed, and the list is fetched through ServerManager.GetUserFriendRequest.
    /// </summary>
    public void OpenFriendRequestTab(bool playSFX)
    {
        if (playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }
        FriendRequestBtnText.color = Color.white;
        ServerManager instance = ServerManager.Instance;
        if (instance.PlayerData.LoginType.Equals("Guest"))
        {
            FriendList.SetActive(false);
            FriendFBList.SetActive(false);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(true);
            SetInactive();
            ActiveFriendRequestTab.SetActive(true);
            InactiveFriendRequestTab.SetActive(false);
        }
        else
        {
            EmptyGrid(FriendRequestListGrid);
            FriendList.SetActive(false);
            FriendFBList.SetActive(false);
            FriendRequest.SetActive(true);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(false);
            SetInactive();
            ActiveFriendRequestTab.SetActive(true);
            InactiveFriendRequestTab.SetActive(false);
            LoadingCircle.SetActive(true);
            ServerManager.Instance.OnGetFriendRequestList += HandleOnGetFriendRequest;
            instance.GetUserFriendRequest();
            UpdateMessageAndFriendCount();
        }
    }

    /// <summary>
    /// Unlike the other tabs, this one sets its highlight, referral code and stored invite count
    /// for guests too; only the panel shown differs.
    /// </summary>
    public void OpenInviteTab(bool playSFX)
    {
        if (playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            FriendList.SetActive(false);
            FriendFBList.SetActive(false);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(false);
            SignUpWindow.SetActive(true);
        }
        else
        {
            FriendList.SetActive(false);
            FriendFBList.SetActive(false);
            FriendRequest.SetActive(false);
            SearchFriend.SetActive(false);
            InviteFriend.SetActive(true);
            SignUpWindow.SetActive(false);
        }
        SetInactive();
        ActiveInviteTab.SetActive(true);
        InactiveInviteTab.SetActive(false);
        InviteBtnText.color = Color.white;
        _referralCode.text = CapsaUtilities.playerReferralCode;
        _currentInvitedFriends.text = _storedInviteFriendsCount.ToString();
    }

    /// <summary>
    /// Same empty-change guard as OnSearchChangeValue, for the player search field. It only stores
    /// the query; the search itself runs in ProcessSearchFriend.
    /// </summary>
    public void ProccessSearchFriendChange(string value)
    {
        if (SearchPlayerField.text.Length == 0 && searchPlayerText.Length > 1 && !searchPlayerInputEnd)
        {
            return;
        }
        searchPlayerInputEnd = false;
        searchPlayerText = SearchPlayerField.text;
    }

    /// <summary>
    /// Runs when player-search editing ends. The stored query is written back first, so a field
    /// cleared at the end of editing still searches for what was typed. An empty query shows the
    /// prompt; otherwise SEARCH_USER is sent with the nickname and HandleSearchPlayer receives the
    /// reply.
    /// </summary>
    public void ProcessSearchFriend(string nickname)
    {
        searchPlayerInputEnd = true;
        SearchPlayerField.text = searchPlayerText;
        if (string.IsNullOrEmpty(SearchPlayerField.text))
        {
            LoadingCircle.SetActive(false);
            SearchFriendStatus.gameObject.SetActive(false);
            SearchErrorMessage.gameObject.SetActive(true);
            SearchErrorMessage.text = SEARCH_FRIENDS_MESSAGE;
        }
        else
        {
            LoadingCircle.SetActive(true);
            SFSObject sFSObject = new SFSObject();
            sFSObject.PutUtfString(ServerConstant.NICKNAME, SearchPlayerField.text);
            ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.SEARCH_USER, sFSObject));
        }
    }

    /// <summary>
    /// Walks the children from last to first and destroys each; Unity defers Destroy to the end of
    /// the frame, so the old rows stay in the hierarchy until then.
    /// </summary>
    private void EmptyGrid(GridLayoutGroup targetGrid)
    {
        for (int i = targetGrid.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(targetGrid.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// True only when the friend grid has been still for STOP_CHECK_TIME_SEC and both corners of
    /// rect fall inside the visible rect, so a row partly outside counts as hidden. With the Start
    /// example, a rect from (10, 150) to (200, 250) passes, while one from (10, 100) to (200, 250)
    /// fails because 100 is below 140.
    /// </summary>
    public bool IsVisibleFriendListObject(Rect rect)
    {
        return _remainFriendListGridStopCheckTimeSec <= 0f && _visibleRect.Contains(rect.min) && _visibleRect.Contains(rect.max);
    }

    /// <summary>
    /// Same test, checked against the request grid's stop countdown.
    /// </summary>
    public bool IsVisibleFriendRequestListObject(Rect rect)
    {
        return _remainFriendRequestListGridStopCheckTimeSec <= 0f && _visibleRect.Contains(rect.min) && _visibleRect.Contains(rect.max);
    }

    /// <summary>
    /// Setting a positive count shows the spinner and zero or less hides it; SetActive is called
    /// only when the spinner's state actually has to change.
    /// </summary>
    public int loadedFriendStatusCount
    {
        get
        {
            return _loadedFriendStatusCount;
        }
        set
        {
            _loadedFriendStatusCount = value;
            if (_loadedFriendStatusCount > 0 && !LoadingCircle.activeSelf)
            {
                LoadingCircle.SetActive(true);
            }
            else if (_loadedFriendStatusCount <= 0 && LoadingCircle.activeSelf)
            {
                LoadingCircle.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds one row per friend under FriendListGrid, spreading creation across frames; the scroll
    /// view is shown and the total count written before any row exists.
    /// </summary>
    private IEnumerator CreateFriendStatus(FriendStatusData[] friendStatusDatas)
    {
        LoadingCircle.SetActive(true);
        FriendListScroll.gameObject.SetActive(true);
        EmptyFriendList.gameObject.SetActive(false);
        RectTransform friendListScrollRectTransform = FriendListScroll.GetComponent<RectTransform>();
        RectTransform friendListGridRectTransform = FriendListGrid.GetComponent<RectTransform>();
        // When the scroll view is no wider than the grid, the horizontal scroll snaps back to its
        // start.
        if (friendListScrollRectTransform.sizeDelta.x <= friendListGridRectTransform.sizeDelta.x)
        {
            FriendListScroll.horizontalNormalizedPosition = 0f;
        }
        // Records the grid position now so the next Update measures movement from this point.
        _storedFriendListGridPosition = _friendListGridRectTransform.position;
        FriendCount.text = string.Format(StringDataManager.GetString("NOTIFICATION", "FRIENDS_AMOUNT"), friendStatusDatas.Length);
        FriendCount.color = Color.white;
        List<FriendStatus> friendStatusList = new List<FriendStatus>();
        int j = 0;
        int createdThisFrame = 0;
        int total = friendStatusDatas.Length;
        while (j < total)
        {
            FriendStatusData friendStatusData = friendStatusDatas[j];
            // Each row is parented to the grid at unit scale and given its data together with this
            // scene.
            GameObject GO = Instantiate(prefabFriendObject);
            GO.transform.SetParent(FriendListGrid.transform);
            GO.transform.localScale = Vector3.one;
            FriendStatus friendStatus = GO.GetComponent<FriendStatus>();
            friendStatus.SetData(friendStatusData, this);
            friendStatusList.Add(friendStatus);
            // The check runs after each row is created and before the counter is incremented, so
            // the first batch has 5 rows and each later batch has 4. The counter restarts at 0
            // after every pause.
            if (createdThisFrame >= MAX_GENERATE_FRIEND_STATUS_PER_FRAME)
            {
                createdThisFrame = 0;
                yield return new WaitForEndOfFrame();
            }
            createdThisFrame++;
            j++;
        }
    }

    /// <summary>
    /// Request-list counterpart: rows go under FriendRequestListGrid and are set up from the
    /// requester's PlayerID and UpdateTime rather than from a full status record.
    /// </summary>
    private IEnumerator CreateFriendStatus(FriendRequestResponse[] friendRequestResponses)
    {
        LoadingCircle.SetActive(true);
        FriendRequestScroll.gameObject.SetActive(true);
        EmptyFriendRequest.gameObject.SetActive(false);
        RectTransform friendRequestScrollRectTransform = FriendRequestScroll.GetComponent<RectTransform>();
        RectTransform friendRequestListGridRectTransform = FriendRequestListGrid.GetComponent<RectTransform>();
        // Here the horizontal scroll is reset when the view is at least as wide as the grid.
        if (friendRequestScrollRectTransform.sizeDelta.x >= friendRequestListGridRectTransform.sizeDelta.x)
        {
            FriendRequestScroll.horizontalNormalizedPosition = 0f;
        }
        _storedFriendRequestListPosition = _friendRequestListGridRectTransform.position;
        FriendRequestCount.text = string.Format(StringDataManager.GetString("NOTIFICATION", "FRIEND_REQUEST_FOUND"), friendRequestResponses.Length);
        List<FriendStatus> friendStatusList = new List<FriendStatus>();
        int j = 0;
        int createdThisFrame = 0;
        int total = friendRequestResponses.Length;
        while (j < total)
        {
            FriendRequestResponse friendRequestResponse = friendRequestResponses[j];
            GameObject GO = Instantiate(prefabFriendObject);
            GO.transform.SetParent(FriendRequestListGrid.transform);
            GO.transform.localScale = Vector3.one;
            FriendStatus friendStatus = GO.GetComponent<FriendStatus>();
            friendStatus.SetupForRequest(friendRequestResponse.PlayerID, friendRequestResponse.UpdateTime, this);
            friendStatusList.Add(friendStatus);
            if (createdThisFrame >= MAX_GENERATE_FRIEND_STATUS_PER_FRAME)
            {
                createdThisFrame = 0;
                yield return new WaitForEndOfFrame();
            }
            j++;
        }
    }

    /// <summary>
    /// Does the same as Settings_Click.
    /// </summary>
    public void ShowSettingPopup()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("SettingsPopup");
    }

    /// <summary>
    /// Shows feedBg as an overlay, then opens a Facebook feed dialog whose message is
    /// FBFEED_INVITE_MESSAGE formatted with "20K" and the referral code; feedOk hides the overlay
    /// again.
    /// </summary>
    private void Feed()
    {
        feedBg.gameObject.SetActive(true);
        string format = StringDataManager.GetString("NOTIFICATION", "FBFEED_INVITE_MESSAGE");
        string message = string.Format(format, "20K", CapsaUtilities.playerReferralCode);
        FB.Feed(string.Empty, "https://play.google.com/store/apps/details?id=com.example.cardclub", StringDataManager.GetString("OTHER", "FB_TIMELINE_TITLE"), "Download on the Play Store", message,
            string.Empty, string.Empty, "Go to Card Club", DOWNLOAD_PAGE + "/", string.Empty, null, feedOk);
    }

    /// <summary>
    /// Hides the overlay whatever the result, so a cancelled or failed post clears it as well.
    /// </summary>
    private void feedOk(FBResult result)
    {
        feedBg.gameObject.SetActive(false);
    }
}
