/*
 * Runs the startup sequence. It picks and stores the UI language, then asks the server for the
 * client version, and the reply decides between a maintenance popup, an update popup or login.
 * Login follows the saved account type (game server, Facebook or Google), and the Facebook and
 * Google paths fall back to game-server login when any step fails. A successful login requests
 * user data, and its handler stores the active girl and loads MainMenuScene. Each step subscribes
 * to a manager event before calling it, and most handlers unsubscribe themselves, so each callback
 * runs once per attempt.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;

public class Launcher : MonoBehaviour 
{
    /// <summary>
    /// Upper bound passed to Random.Range for the tip key. The int overload excludes it, so keys
    /// LAUNCHER_TIPS_1 to LAUNCHER_TIPS_9 can be picked.
    /// </summary>
    public const int MAX_NOTIFICATION = 10;

    [SerializeField]
    private Image _launchBG = null;
    [SerializeField]
    private GameObject _loadingProgressBarRoot = null;
    [SerializeField]
    private Slider _loadingProgressBar = null;
    [SerializeField]
    private Text _loadingPercentageText = null;
    [SerializeField]
    private Text _infomationsText = null;
    [SerializeField]
    private GameObject _tooltipRoot = null;
    [SerializeField]
    private Text _tooltipText = null;
    [SerializeField]
    private Text _versionText = null;

    private void Awake()
    {
        DOTween.Init();
        // NORMAL is the fallback when no GameLanguage pref exists, so it means no language was
        // ever chosen. In that case the system language decides, and the result is saved so later
        // launches skip the switch.
        StringDataManager.ActiveLanguages = (Languages)PlayerPrefs.GetInt("GameLanguage", (int)Languages.NORMAL);
        if (StringDataManager.ActiveLanguages == Languages.NORMAL)
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Indonesian:
                    StringDataManager.ActiveLanguages = Languages.ID;
                    PlayerPrefs.SetInt("GameLanguage", (int)Languages.ID);
                    _launchBG.sprite = Resources.Load<Sprite>("Images/LoadingScreen2");
                    break;
                case SystemLanguage.Thai:
                    StringDataManager.ActiveLanguages = Languages.TH;
                    PlayerPrefs.SetInt("GameLanguage", (int)Languages.TH);
                    break;
                case SystemLanguage.Korean:
                    StringDataManager.ActiveLanguages = Languages.KR;
                    PlayerPrefs.SetInt("GameLanguage", (int)Languages.KR);
                    break;
                default:
                    StringDataManager.ActiveLanguages = Languages.EN;
                    PlayerPrefs.SetInt("GameLanguage", (int)Languages.EN);
                    break;
            }
        }

        // Checks the active language rather than the switch result, so the alternate background
        // and its native size apply on every Indonesian launch, including ones where the language
        // came from the saved pref.
        if (StringDataManager.ActiveLanguages == Languages.ID)
        {
            _launchBG.sprite = Resources.Load<Sprite>("Images/LoadingScreen2");
            _launchBG.SetNativeSize();
        }
            

        _loadingProgressBar.value = 0f;
        _loadingPercentageText.text = string.Empty;

        // Random.Range(1, 10) returning 4 gives key LAUNCHER_TIPS_4 in the NOTIFICATION category.
        _tooltipText.text = StringDataManager.GetString("NOTIFICATION", "LAUNCHER_TIPS_" + Random.Range(1, MAX_NOTIFICATION));
    }

	private void Start () 
	{
		// The handlers are attached before CheckClientVersion is called, so its reply reaches
		// HandleOnVersionCheck.
		ServerManager.Instance.OnServerError += OnServerError;
        ServerManager.Instance.OnCheckClientVersion += HandleOnVersionCheck;
        // Starts the push registration, whose id goes with the login.
        PushNotificationManager.instance.CheckPushNotificationEnable();

		ServerManager.Instance.CheckClientVersion();

        // The bar and tooltip stay hidden until Login shows them, which happens only once the
        // version check passes.
        ShowProgressBar(false);

        _versionText.text = string.Format("Version {0} ({1})", ServerManager.Instance.clientVersion, ServerManager.Instance.gameInternalCode);
    }

    private void OnDestroy()
    {
		// Removes the error handler and stops coroutines such as Launch or FacebookLogin when the
		// launcher object goes away.
		ServerManager.Instance.OnServerError -= OnServerError;

        StopAllCoroutines();
    }

    /// <summary>
    /// Loads the local data tables and the PlayerPrefs-backed temporary data. Login calls this
    /// right after starting the login request.
    /// </summary>
    private void LoadPredatas()
    {
        DecorationDataManager.LoadData();
        GirlDataManager.LoadData();
        PropertyDataManager.LoadData();
        CoinDataManager.LoadData();
        DailySpinDataManager.LoadData();
        DiamondDataManager.LoadData();
        TemporaryDataManager.LoadFromPlayerPref();
    }

    private void TryToLogin()
    {
        // Subscribes before dispatching so the server replies for every account type reach these
        // handlers. An account type not listed in the switch starts no login.
        ServerManager.Instance.OnServerLogin += OnServerLogin;
        ServerManager.Instance.OnGetUserData += HandleOnGetUserData;

        switch(ServerManager.Instance.accountType)
        {
            case AccountType.GameServer:
                TryToLoginGameServer();
                break;
            case AccountType.Facebook:
                StartCoroutine(FacebookLogin());
                break;
            case AccountType.GoogleAccount:
                GoogleLogin();
                break;

        }
    }

    private void ShowProgressBar(bool show)
    {
        _loadingProgressBarRoot.SetActive(show);
        _tooltipRoot.SetActive(show);
    }

    #region Launch
    /// <summary>
    /// Used only when HasProLicense is true. It drops the user-data handler, clears the info text,
    /// waits briefly, then loads MainMenuScene asynchronously while updating the bar each frame.
    /// </summary>
    private IEnumerator Launch()
    {
        WWW www = new WWW("http://www.game-host.example/message/maintenance/app.msg.json");

        ServerManager.Instance.OnGetUserData -= HandleOnGetUserData;

        _loadingProgressBar.value = 0;
        _infomationsText.text = string.Empty;

        yield return new WaitForSeconds(0.1f);

		AsyncOperation async = Application.LoadLevelAsync("MainMenuScene");
		// The scene name is recorded as soon as loading starts, before the load completes.
		SceneManager.CurrentSceneName = "MainMenuScene";
        while (!async.isDone)
        {
			// Load progress fills only the upper half of the bar. Progress 0 shows 50%, and
			// progress 0.9 gives 0.95, shown as "95%".
			_loadingProgressBar.value = 0.5f + async.progress * 0.5f;
            _loadingPercentageText.text = string.Format("{0}%", (int)(_loadingProgressBar.value * 100f));

            yield return null;
        }            
    }
    #endregion

    #region Version check
    private void HandleOnVersionCheck(string jsonString)
    {
        // Reads the static currentActivity of UnityPlayer into CapsaUtilities.g_androidPlugin,
        // then disposes the class wrapper.
        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        
        if (jclass != null)
        {
            CapsaUtilities.g_androidPlugin = jclass.GetStatic<AndroidJavaObject>("currentActivity");
            jclass.Dispose();
        }
        
        // Unsubscribing here makes the version reply one-shot, so a later CheckClientVersion call
        // would not re-run this flow.
        ServerManager.Instance.OnCheckClientVersion -= HandleOnVersionCheck;

        JObject result = JObject.Parse(jsonString);
        
        Version clientVersion = ServerManager.Instance.clientVersion;
        Version serverVersion = Version.Parse((string)result["Version"]);
        
        //Change Url to the redirect url
        ServerManager.Instance.changeUrl((string)result["Redirect"]);
        // The URL redirect and news flag are applied before any maintenance or update check, so
        // they take effect even when login never starts.
        MainMenuScene.showNews = (int)result["ShowNews"];

        // SignupBonus is optional. When present, its N, F and G values set the signup gold for
        // normal, Facebook and Google accounts.
        JObject bonus = (JObject)result["SignupBonus"];
        if (bonus != null)
        {
            SignupEvtData.normalGold = (long)bonus["N"];
            SignupEvtData.facebookGold = (long)bonus["F"];
            SignupEvtData.googleGold = (long)bonus["G"];
        }
        
        //check maintenance
        bool isMaintenance = (int)result["MaintenanceStatus"] == 1;
        if (isMaintenance)
        {
            var language = StringDataManager.ActiveLanguages;
            // MaintenanceMessage is indexed by the int value of the Languages enum, so the array
            // order must match the enum values.
            var customMessage = (JArray)result["MaintenanceMessage"];
            
            var popup = PopupManager.GetPopup("NotificationPopup") as NotificationPopup;
            popup.NotificationText.text = (string)customMessage[(int)language];
            // Closing the maintenance popup quits the app, and login is never reached.
            popup.onFinished += OnQuitApplication;
            popup.Show();
            return;
        }
        
        //check force update
        if (clientVersion.series < serverVersion.series ||
            (clientVersion.series == serverVersion.series && clientVersion.major < serverVersion.major))
        {
            // Forced update happens when series or major is behind. For example, client 1.2.3
            // against server 1.3.0 has major 2 < 3, so no skip is offered.
            var popup = PopupManager.GetPopup("VersionIncorrectNoticePopup") as VersionIncorrectNoticePopup;
            popup.isforcedUpdate = true;
            popup.URL = (string)result["URL"];
            popup.Show();
            return;
        }
        
        //check version patch
        if (clientVersion.series == serverVersion.series && clientVersion.major == serverVersion.major 
            && clientVersion.minor < serverVersion.minor)
        {
            // Optional update happens when only minor is behind. For example, client 1.2.3 against
            // server 1.2.5 offers a skip, which continues to Login through OnSkipUpdate.
            var popup = PopupManager.GetPopup("VersionIncorrectNoticePopup") as VersionIncorrectNoticePopup;
            popup.isforcedUpdate = false;
            popup.URL = (string)result["URL"];
            popup.onSkip += OnSkipUpdate;
            popup.Show();
            return;
        }
        
        // Reached when there is no maintenance and the client is not behind in series, major or
        // minor. For example, client 1.2.5 against server 1.2.3 logs in directly.
        Login();
    }

    private void OnSkipUpdate()
    {
        var popup = PopupManager.GetPopup("VersionIncorrectNoticePopup") as VersionIncorrectNoticePopup;
        popup.onSkip -= OnSkipUpdate;

        Login();
    }
    
    private void OnQuitApplication()
    {
        Application.Quit();
    }

    private void Login()
    {
        // Shows the bar and tips, starts the login request, then loads local data.
        ShowProgressBar(true);

        TryToLogin();

        LoadPredatas();
    }
        
    /// <summary>
    /// Handles the user-data reply that follows OnServerLogin. It saves the active girl to the
    /// CapsaGirl pref, then leaves the launcher scene.
    /// </summary>
    private void HandleOnGetUserData(string jsonString)
    {
        UserProfileData result = JsonConvert.DeserializeObject<UserProfileData>(jsonString);
        
        PlayerPrefs.SetInt("CapsaGirl", (int)result.ActiveGirl);

		// With a Pro license, Launch loads the scene asynchronously and unsubscribes this handler.
		// Otherwise the scene loads synchronously, so the handler unsubscribes itself here.
		if (Application.HasProLicense())
		{
			StartCoroutine(Launch());
		}
		else 
		{
			ServerManager.Instance.OnGetUserData -= HandleOnGetUserData;
			Application.LoadLevel ("MainMenuScene");
		}
    }

    #endregion

    #region Internal server
    public void OnServerLogin(string jsonString)
    {
        // Login success only triggers the user-data request. HandleOnGetUserData continues the
        // flow.
        ServerManager.Instance.GetUserData();
    }

    public void OnServerError(string jsonString)
    {
        // All popups close on any error. The reconnect popup then reappears only for error codes
        // containing "E0", and other codes leave no popup.
        PopupManager.HideAllPopups();

        ErrorReport result = JsonConvert.DeserializeObject<ErrorReport>(jsonString);
        if (result.ErrorCode.Contains("E0"))
        {
            PopupManager.ShowPopup("LauncherReconnectPopup");    
        }
    }

    private void TryToLoginGameServer()
    {
        // Account type is set to GameServer first, which also records the switch when a Facebook
        // or Google path falls back here. Registered devices log in, and others register as
        // guests.
        ServerManager.Instance.accountType = AccountType.GameServer;
        if (ServerManager.Instance.IsRegistered)
        {
            ServerManager.Instance.LoginToServer();
        }
        else
        {
            ServerManager.Instance.RegisterAsGuest();
        }
    }
    #endregion

    #region Facebook login
	private IEnumerator FacebookLogin()
	{
        // Polls once per frame until the Facebook manager finishes initializing.
        while(FacebookManager.instance.IsInit == false)
        {
            yield return null;
        }

        // An already authorized session skips the login dialog and goes straight to loading
        // profile data.
        if (FacebookManager.instance.IsAuth == false)
        {
            FacebookManager.instance.onAuthResult += OnFacebookAuthResult;
            FacebookManager.instance.Login();
        }
        else
        {
			FacebookManager.instance.onLoadMyFacebookInfo += OnGetMyFacebookData;
			FacebookManager.instance.LoadMyFacebookData();
        }
    }

    private void OnFacebookAuthResult()
    {
        FacebookManager.instance.onAuthResult -= OnFacebookAuthResult;

        if (FacebookManager.instance.IsAuth == false)
        {
			TryToLoginGameServer();
        }
        else
        {
            FacebookManager.instance.onLoadMyFacebookInfo += OnGetMyFacebookData;
            FacebookManager.instance.LoadMyFacebookData();
        }
    }

	private void OnGetMyFacebookData()
	{
		FacebookManager.instance.onLoadMyFacebookInfo -= OnGetMyFacebookData;

		if (FacebookManager.instance.IsLoadedUserInfo == false)
		{
			TryToLoginGameServer();
			return;
		}
			
		FacebookUserInfo info = FacebookManager.instance.myFacebookInfo;
		// Enum.Parse ignores case here, so a lowercase gender string matches an uppercase member
		// name. A string matching no member throws.
		ServerManager.Instance.LoginToServerWithFacebook(info.id, info.first_name, info.last_name, FB.AccessToken, FacebookManager.instance.myFacebookInfo.token_for_business, (GenderType)System.Enum.Parse(typeof(GenderType), info.gender, true));
	}
    #endregion

    #region Google login
    private void GoogleLogin()
    {
        GoogleAccountManager.instance.onConnectionResult += OnGoogleConnectionResultReceived;
        GoogleAccountManager.instance.onDisdconnected += OnGooglePlayDisconnect;
        // The Google login uses the email stored under the GoogleEmail pref.
        GoogleAccountManager.instance.Login(PlayerPrefs.GetString("GoogleEmail"));
    }

    public void OnGoogleConnectionResultReceived(GooglePlayConnectionResult result)
    {
        GoogleAccountManager.instance.onConnectionResult -= OnGoogleConnectionResultReceived;

        if (result.IsSuccess == false)
        {
            TryToLoginGameServer();
        }
        else
        {
            GoogleAccountManager.instance.onCompleteGetTokenResult += OnCompleteGetTokenResult;
            GoogleAccountManager.instance.LoadToken();
        }
    }

    private void OnGooglePlayDisconnect()
    {
        GoogleAccountManager.instance.onDisdconnected -= OnGooglePlayDisconnect;

        var popup = PopupManager.ShowNotificationPopup("Can’t sync google account data. Please check your google account settings.") as NotificationPopup;
        popup.onFinished += TryToLoginGameServer;
        // DeleteAll also clears GameLanguage and GoogleEmail, so the next launch picks the
        // language from the system again.
        PlayerPrefs.DeleteAll();
    }

    public void OnCompleteGetTokenResult(bool result) 
    {
		GoogleAccountManager.instance.onCompleteGetTokenResult -= OnCompleteGetTokenResult;
        if (result == false)
        {
			TryToLoginGameServer();
        }
        else
        {
			GoogleAccountManager.instance.onCompleteReceiveGoogleInfo += OnCompleteReceiveGoogleInfo;
			GoogleAccountManager.instance.RequestGoogleAccountInfo();
        }
    }

    public void OnCompleteReceiveGoogleInfo(bool result) 
    {
		GoogleAccountManager.instance.onCompleteReceiveGoogleInfo -= OnCompleteReceiveGoogleInfo;
        if (result == false)
        {
            TryToLoginGameServer();
        }
        else
        {
            GoogleAccountInfo info = GoogleAccountManager.instance.googleAccountInfo;
            // Same case-insensitive gender parse as the Facebook path.
            GenderType gender = (GenderType)System.Enum.Parse(typeof(GenderType), info.gender, true);
            ServerManager.Instance.LoginToServerWithGoogle(info.id, info.Name.givenName,
                info.Name.familyName, GoogleAccountManager.instance.accessToken, gender, info.image.url);
        }
    }
    #endregion

    #region APNS
    public void getDeviceToken(string deviceToken)
    {
        Debug.Log("Device Id = " + deviceToken);

        // The push device token is stored on ServerManager as apnsKey.
        ServerManager.Instance.apnsKey = deviceToken;
    }
    #endregion
}
