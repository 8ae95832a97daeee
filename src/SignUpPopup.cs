/*
 * Sign-up popup that checks a typed ID, password and email, then registers with the server, or
 * signs in through Facebook or Google instead. Show resets the form and subscribes to the server's
 * login and error events, and Hide unsubscribes, so each Show needs a matching Hide or the
 * handlers run twice after the next Show. The edit handlers mirror the typed text into private
 * strings, and those copies are what RegisterToServer receives. Each social login is a chain of
 * callbacks that unhook themselves before starting the next step, and most failed steps hide the
 * loading overlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SignUpPopup : Popup
{
    /// <summary>
    /// ID length is checked inclusively against 6..12 in CheckFields.
    /// </summary>
    private const int MIN_ID_LENGTH = 6;
    private const int MAX_ID_LENGTH = 12;

    /// <summary>
    /// Password length uses the same inclusive 6..12 range as the ID.
    /// </summary>
    private const int MIN_PW_LENGTH = 6;
    private const int MAX_PW_LENGTH = 12;

    [SerializeField]
    private Text _description;
    [SerializeField]
    private Text _errorMessage;
    [SerializeField]
    private InputField _ID;
    [SerializeField]
    private InputField _password;
    [SerializeField]
    private InputField _email;
    [SerializeField]
    private Toggle _male;
    [SerializeField]
    private Toggle _female;
    [SerializeField]
    private Toggle _rememberAcountToggle;
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private Text _signUp;
    /// <summary>
    /// Overlay tint for the plain ID sign-up; the next colour is used by the Facebook and Google
    /// flows.
    /// </summary>
    [SerializeField]
    private Color _loadingBackgroundColor;
    [SerializeField]
    private Color _loadingBackgroudnColorForSocial;

    private bool _rememberAcount;

    [SerializeField]
    private Text _title;

    /// <summary>
    /// Last accepted values from the edit handlers; CheckFields validates the live fields, while
    /// these copies are sent to the server.
    /// </summary>
    private string userID = string.Empty;
    private string userPwd = string.Empty;
    private string userEmail = string.Empty;
  
    //standalone only
    [SerializeField]
    private Text _warningForStandalone;
    [SerializeField]
    private Text _warningMessageForStandalone;
    [SerializeField]
    private Text _rememberAccountForStandalone;

    void SetupString()
    {
        // The title and the sign-up button share one localized string.
        _title.text = _signUp.text = StringDataManager.GetString("POPUPS", "SIGNUP_TITLE");
        _description.text = StringDataManager.GetString("POPUPS", "SIGNUP_DESCRIPTION");
    }

    public override void Show()
    {
        base.Show();
        SetupString();

        // Every open starts from an empty form with male selected and remember turned off.
        ID = string.Empty;
        password = string.Empty;
        email = string.Empty;
        gender = GenderType.Male;
        rememberAcount = false;
        errorMessage = string.Empty;
        // Hides any overlay left over from a previous attempt.
        _loading.SetActive(false);
        // Subscribed here and removed in Hide, so the handlers react only while the popup is open.
        ServerManager.Instance.OnServerLogin += OnServerLogin;
        ServerManager.Instance.OnServerError += OnServerError;
    }
    public override void Hide()
    {
        ServerManager.Instance.OnServerLogin -= OnServerLogin;
        ServerManager.Instance.OnServerError -= OnServerError;
        base.Hide();
    }

    public void OnSignUp()
    {
        SoundManager.instance.PlayButtonSound();
        // CheckFields returns empty when the form is valid; otherwise the message lands in the
        // error label and nothing is sent.
        errorMessage = CheckFields();
        if(!string.IsNullOrEmpty(errorMessage))
        {
            return;
        }

        // The overlay stays up until OnServerLogin or OnServerError hides it.
        ActiveLoadingBackground(_loadingBackgroundColor);
        ServerManager.Instance.RegisterToServer(userID, userPwd, gender, userEmail);
    }
  
    /// <summary>
    /// Returns the first failing rule's localized message: emptiness of ID, password and email in
    /// that order, then ID length, then password length. For example, ID "abc" with a filled
    /// password and email yields ID_TOO_SHORT, since 3 &lt; 6. Email is only checked for being
    /// non-empty.
    /// </summary>
    private string CheckFields()
    {
        if (string.IsNullOrEmpty(ID)) return StringDataManager.GetString("NOTIFICATION", "MUST_ENTER_ID");
        if (string.IsNullOrEmpty(password)) return StringDataManager.GetString("NOTIFICATION", "MUST_ENTER_PASS");
        if (string.IsNullOrEmpty(email)) return StringDataManager.GetString("NOTIFICATION", "MUST_ENTER_EMAIL");
        int idLength = ID.Length;
        if (idLength < MIN_ID_LENGTH) return StringDataManager.GetString("NOTIFICATION", "ID_TOO_SHORT");
        if (idLength > MAX_ID_LENGTH) return StringDataManager.GetString("NOTIFICATION", "ID_TOO_LONG");
        int pwLength = password.Length;
        if (pwLength < MIN_PW_LENGTH) return StringDataManager.GetString("NOTIFICATION", "PASS_TOO_SHORT");
        if (pwLength > MAX_PW_LENGTH) return StringDataManager.GetString("NOTIFICATION", "PASS_TOO_LONG");  
        return string.Empty;
    }

    /// <summary>
    /// Shows the loading overlay tinted with the given colour; the overlay object must carry an
    /// Image component.
    /// </summary>
    private void ActiveLoadingBackground(Color color)
    {
        _loading.SetActive(true);
        Image loadingBackground = _loading.GetComponent<Image>();
        loadingBackground.color = color;
    }
  
    /// <summary>
    /// Reads and writes the input field text directly, unlike the userID copy.
    /// </summary>
    private string ID
    {
        get { return _ID.text; }
        set { _ID.text = value; }
    }

    private string password
    {
        get { return _password.text; }
        set { _password.text = value; }
    }

    private string email
    {
        get { return _email.text; }
        set { _email.text = value; }
    }

    /// <summary>
    /// Reads male when the male toggle is on, else female; the setter keeps the two toggles
    /// opposite to each other.
    /// </summary>
    private GenderType gender
    {
        get
        {
            return _male.isOn ? GenderType.Male : GenderType.Female;
        }
        set
        {
            _male.isOn = value == GenderType.Male;
            _female.isOn = !_male.isOn;
        }
    }

    private bool rememberAcount
    {
        get { return _rememberAcountToggle.isOn; }
        set { _rememberAcountToggle.isOn = value; }
    }

    /// <summary>
    /// Backed by the error label, so assigning it shows the message at once and an empty string
    /// clears it.
    /// </summary>
    private string errorMessage
    {
        get { return _errorMessage.text; }
        set { _errorMessage.text = value; }
    }
    bool idInputEnd = false;

    public void OnEditUserIDChange(string value)
    {
        // An emptied field is ignored while the copy holds two or more characters and no edit has
        // just ended. With userID "player1", clearing the field leaves userID as "player1". A
        // one-character copy, or any change right after OnEditIDEnd, is accepted.
        if (ID.Length == 0 && userID.Length > 1 && idInputEnd == false)
            return;
        // The end flag lets only one change through after an edit ends.
        idInputEnd = false;
        userID = ID;
    }
    bool pwdInputEnd = false;

    public void OnEditUserPwdChange(string value)
    {

        // Same rule as the ID handler, applied to the password copy.
        if (password.Length == 0 && userPwd.Length > 1 && pwdInputEnd == false)
            return;
        pwdInputEnd = false;
        userPwd = password;
    }
    bool emailInputEnd = false;

    public void OnEditUserEmailChange(string value)
    {

        // Same rule as the ID handler, applied to the email copy.
        if (email.Length == 0 && userEmail.Length > 1 && emailInputEnd == false)
            return;
        emailInputEnd = false;
        userEmail = email;
    }

    /// <summary>
    /// Marks the edit finished and writes the kept copy back into the field, so a field emptied
    /// mid-edit shows the previous ID again.
    /// </summary>
    public void OnEditIDEnd(string value)
    {
        idInputEnd = true;
        ID = userID;
    }

    public void OnEditPwdEnd(string value)
    {
        pwdInputEnd = true;
        password = userPwd;
    }

    public void OnEditEmailEnd(string value)
    {
        emailInputEnd = true;
        email = userEmail;
    }

    /// <summary>
    /// Runs on a successful server login: hides the overlay and the popup, then acts on the current
    /// scene.
    /// </summary>
    private void OnServerLogin(string jsonString)
    {
        _loading.SetActive(false);
        Hide();


        // With no current scene, the sign-in popup is hidden too. In the main menu, user data is
        // refreshed. In the friends scene, the handler also waits for that data so it can open the
        // friend list.
        if (SceneManager.CurrentScene == null)
        {

            PopupManager.HidePopups("SignInPopup");
        }
        else if ( SceneManager.CurrentScene.GetType() == typeof(MainMenuScene) )
        {
            ServerManager.Instance.GetUserData();
        }
        else if (SceneManager.CurrentScene.GetType() == typeof(FriendsScene))
        {
    
            ServerManager.Instance.GetUserData();
            ServerManager.Instance.OnGetUserData += HandleOnGetUserData;
        }

		//Referral 입력 시도 횟수 증가
		int count = PlayerPrefs.GetInt("ReferralInputCount", 0);
		// The referral popup is offered on at most five logins, counted in PlayerPrefs. At a
		// stored count of 4 it shows and stores 5, and after that it no longer appears.
		if(count < 5)
		{
			PopupManager.ShowPopup("ReferralPopup");
			count++;
			PlayerPrefs.SetInt("ReferralInputCount", count);
			PlayerPrefs.Save();
		}
	
    
    }

    void HandleOnGetUserData(string JsonData)
    {
        // Unhooks first, so one data refresh opens the friend list only once.
        ServerManager.Instance.OnGetUserData -= HandleOnGetUserData;
        // Checks the scene again, since it may have changed while the data was loading.
        if (SceneManager.CurrentScene.GetType() == typeof(FriendsScene))
        {    
    
            FriendsScene friendsScene = SceneManager.CurrentScene as FriendsScene;
            friendsScene.OpenFriendListTab();
        }
    }

    /// <summary>
    /// Hides the overlay but keeps the popup open. The server's message is shown only for codes
    /// containing E2 or E901; other errors leave the form unchanged. The message list is indexed by
    /// the active language's enum value, so value 1 picks the second entry.
    /// </summary>
    private void OnServerError(string jsonString)
    {
        _loading.SetActive(false);
        ErrorReport errorReport = Newtonsoft.Json.JsonConvert.DeserializeObject<ErrorReport>(jsonString);
        if (errorReport.ErrorCode.Contains("E2") ||errorReport.ErrorCode.Contains("E901"))
        {
            errorMessage = errorReport.ErrorMessage[(int)StringDataManager.ActiveLanguages];
        }
    }

    /// <summary>
    /// Tints the overlay with the social colour and runs the Facebook flow as a coroutine.
    /// </summary>
    public void RegisterWithFacebook()
    {
        SoundManager.instance.PlayButtonSound();
        ActiveLoadingBackground(_loadingBackgroudnColorForSocial);
        StartCoroutine(OnSignUpFacebook());
    }

    /// <summary>
    /// After a short wait, an authenticated user with loaded info goes straight to the server
    /// login. An unauthenticated user starts the Facebook login, which continues in
    /// OnFacebookLoginResult.
    /// </summary>
    private IEnumerator OnSignUpFacebook()
    {
        FacebookManager manager = FacebookManager.instance;
        yield return new WaitForSeconds(0.1f);

        if (manager.IsAuth)
        {
            if (manager.IsLoadedUserInfo)
            {
                FacebookUserInfo info = FacebookManager.instance.myFacebookInfo;
                // Gender text is parsed case-insensitively, so "male" becomes Male; text that
                // matches no member makes Enum.Parse throw.
                GenderType gender = (GenderType)System.Enum.Parse(typeof(GenderType), info.gender, true);

                ServerManager.Instance.LoginToServerWithFacebook(info.id, info.first_name, info.last_name, FB.AccessToken, info.token_for_business, gender);
            }
        }
        else
        {
            manager.onAuthResult += OnFacebookLoginResult;
            manager.Login();
        }
    }

    /// <summary>
    /// Unhooks itself and stops with the overlay hidden when authentication failed; otherwise it
    /// loads the user's Facebook data and continues in OnGetFacebookUserData.
    /// </summary>
    private void OnFacebookLoginResult()
    {
        FacebookManager manager = FacebookManager.instance;
        manager.onAuthResult -= OnFacebookLoginResult;
        if (!manager.IsAuth)
        {
            _loading.SetActive(false);
            return;
        }

        manager.onLoadMyFacebookInfo += OnGetFacebookUserData;
        manager.LoadMyFacebookData();
    }

    /// <summary>
    /// Sends the server login when the info has loaded; otherwise it hides the overlay.
    /// </summary>
    private void OnGetFacebookUserData()
    {
        FacebookManager manager = FacebookManager.instance;
        manager.onLoadMyFacebookInfo -= OnGetFacebookUserData;
        FacebookUserInfo info = manager.myFacebookInfo;
        if (manager.IsLoadedUserInfo)
        {
            GenderType gender = (GenderType)System.Enum.Parse(typeof(GenderType), info.gender, true);
            ServerManager.Instance.LoginToServerWithFacebook(info.id, info.first_name, info.last_name, FB.AccessToken, info.token_for_business, gender);
            return;
        }

        if (!manager.IsLoadedUserInfo || info == null)
        {
            _loading.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Tints the overlay with the social colour and runs the Google flow as a coroutine.
    /// </summary>
    public void RegisterWithGoogle()
    {
        SoundManager.instance.PlayButtonSound();
        ActiveLoadingBackground(_loadingBackgroudnColorForSocial);
        StartCoroutine(OnSignUpGooglePlus());
    }

    /// <summary>
    /// Hooks the connect and disconnect handlers, logs out any existing connection, then logs in
    /// and waits for OnConnectionResult.
    /// </summary>
    private IEnumerator OnSignUpGooglePlus()
    {
        GoogleAccountManager manager = GoogleAccountManager.instance;
        yield return new WaitForSeconds(0.1f);
        manager.onConnected += OnGooglePlayConnected;
        manager.onDisdconnected += OnGooglePlayDisconnect;

        if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
        {
            //만여 계정 정보를 지우기 위한 로그아웃 과정.  
            manager.Logout();
        }

        manager.onConnectionResult += OnConnectionResult;
        manager.Login();
    }

    /// <summary>
    /// On failure the overlay is hidden. A disconnect that the user did not cancel shows a sync
    /// error popup, and closing that popup also hides this one. On success the chain moves on to
    /// OnGooglePlayConnected.
    /// </summary>
    private void OnConnectionResult(GooglePlayConnectionResult result)
    {
        GoogleAccountManager manager = GoogleAccountManager.instance;
        manager.onConnectionResult -= OnConnectionResult;
        if (!result.IsSuccess)
        {
            _loading.SetActive(false);
            if (GooglePlayConnection.state == GPConnectionState.STATE_DISCONNECTED && result.code != GP_ConnectionResultCode.CANCELED)
            {
                string message = StringDataManager.GetString("NOTIFICATION", "GOOGLE_PLUS_SYNC_ERROR");
                NotificationPopup popup = PopupManager.ShowNotificationPopup(message) as NotificationPopup;
                popup.onFinished += Hide;
            }
            return;
        }

        // Called directly on success, though onConnected can also reach it; the handler unhooks
        // itself from that event before requesting the token.
        OnGooglePlayConnected();
    }

    private void OnGooglePlayConnected()
    {
        GoogleAccountManager manager = GoogleAccountManager.instance;
        manager.onConnected -= OnGooglePlayConnected;
        manager.onCompleteGetTokenResult += OnGetAccessToken;
        manager.LoadToken();
    }

    /// <summary>
    /// Only unhooks itself; a disconnect changes nothing in the popup.
    /// </summary>
    private void OnGooglePlayDisconnect()
    {
        GoogleAccountManager manager = GoogleAccountManager.instance;
        manager.onDisdconnected -= OnGooglePlayDisconnect;
    }

    /// <summary>
    /// A failed token request hides the overlay; a successful one asks for the account info.
    /// </summary>
    private void OnGetAccessToken(bool result)
    {
        GoogleAccountManager manager = GoogleAccountManager.instance;
        manager.onCompleteGetTokenResult -= OnGetAccessToken;

        if (!result)
        {
            _loading.SetActive(false);
            return;
        }

        manager.onCompleteReceiveGoogleInfo += OnCompleteReceiveGoogleInfo;
        manager.RequestGoogleAccountInfo();        
    }

    /// <summary>
    /// On success, parses the gender case-insensitively and logs in with the given and family
    /// names, the access token and the photo URL.
    /// </summary>
    private void OnCompleteReceiveGoogleInfo(bool result)
    {
        GoogleAccountManager manager = GoogleAccountManager.instance;
        manager.onCompleteReceiveGoogleInfo -= OnCompleteReceiveGoogleInfo;

        if(!result)
        {
            _loading.SetActive(false);
            return;
        }

        GoogleAccountInfo info = manager.googleAccountInfo;
        if (info == null)
        {
            return;
        }
        GenderType gender = (GenderType)System.Enum.Parse(typeof(GenderType), info.gender, true);

        ServerManager.Instance.LoginToServerWithGoogle(info.id, info.Name.givenName, info.Name.familyName,
                                                        manager.accessToken, gender, info.image.url);
    }
}
