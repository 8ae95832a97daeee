/*
 * Sign-in dialog offering email and password login, plus Facebook and Google sign-in. Show clears
 * the fields and subscribes to the server's login and error events; Hide removes those
 * subscriptions. Each social flow is a chain of callbacks: every handler unsubscribes itself, then
 * subscribes the next step before starting it, and a failure hides the loading overlay. A
 * successful server login fetches user data when no scene is loaded or the scene is the friends or
 * store scene. HandleOnGetUserData then updates that scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;

public class SignInPopup : Popup
{
	public const string REMEMBER_ACOUNT_STATE_KEY = "REMEMBER_ACOUNT";
	public const string REMEMBERED_ID_KEY = "REMEMBER_ID";
	public const string REMEMBERED_PW_KEY = "REMEMBER_PW";

	/// <summary>
	/// Last accepted field texts, restored into the inputs by the end-edit handlers.
	/// </summary>
	private string userID = string.Empty;
	private string userPwd = string.Empty;

	[SerializeField] private Text _description;
	[SerializeField] private Text _errorMessage;
	[SerializeField] private Text _signUpMessage;

	[SerializeField] private InputField _ID;
	[SerializeField] private InputField _password;

	[SerializeField] private Toggle _rememberAcountToggle;
	[SerializeField] private GameObject _loading;
	[SerializeField] private Color _loadingBackgroundColor;
	[SerializeField] private Color _loadingBackgroundColorForSocial;

	[SerializeField] private Text _title;
	[SerializeField] private Text _warningForStandalone;
	[SerializeField] private Text _warningMessageForStandalone;
	[SerializeField] private Text _rememberAccountForStandalone;
	[SerializeField] private Text _SignIn;
	[SerializeField] private Text _SignUp;

	/// <summary>
	/// Set by the end-edit handlers, so that an emptied field is accepted right after editing
	/// finishes.
	/// </summary>
	private bool idInputEnd;
	private bool pwdInputEnd;

	private void SetupString()
	{
		_title.text = StringDataManager.GetString("POPUPS", "SIGNIN_TITLE");
		_description.text = StringDataManager.GetString("POPUPS", "SIGNIN_DESCRIPTION");
		_signUpMessage.text = StringDataManager.GetString("POPUPS", "SIGNIN_SIGNUP");
		_SignIn.text = StringDataManager.GetString("POPUPS", "SIGNIN_TITLE");
		_SignUp.text = StringDataManager.GetString("POPUPS", "SIGNUP_TITLE");
	}
	// ========================================================================

	public override void Show()
	{
		base.Show();
		SetupString();

		// These properties write straight into the InputFields and the error Text.
		ID = String.Empty;
		password = String.Empty;
		errorMessage = String.Empty;

		_loading.SetActive(false);

		ServerManager.Instance.OnServerLogin += OnServerLogin;
		ServerManager.Instance.OnServerError += OnServerError;
	}

	public override void Hide()
	{
		ServerManager.Instance.OnServerLogin -= OnServerLogin;
		ServerManager.Instance.OnServerError -= OnServerError;

		base.Hide();
	}

	// ========================================================================
	public void OnSignIn()
	{
		SoundManager.instance.PlayButtonSound();

		// CheckFields returns an empty string when both fields are filled; any other result is
		// shown and stops the login.
		errorMessage = CheckFields();

		if (!string.IsNullOrEmpty(errorMessage))
		{
			return;
		}

		ActiveLoadingBackground(_loadingBackgroundColor);
		ServerManager.Instance.LoginToServer(ID, password, "Email");
	}

	public void OnSignUp()
	{
		SoundManager.instance.PlayButtonSound();
		Hide();
		PopupManager.ShowPopup("SignUpPopup");
	}

	/// <summary>
	/// With no scene loaded, the exit popup opens and this popup stays open.
	/// </summary>
	public void OnClose()
	{
		if (SceneManager.CurrentScene == null)
		{
			PopupManager.ShowPopup("ExitPopup");
		}
		else
		{
			Hide();
		}
	}

	private string CheckFields()
	{
		// The ID is checked before the password, so an empty ID is reported first.
		if (string.IsNullOrEmpty(ID))
		{
			return StringDataManager.GetString("NOTIFICATION", "ID_EMPTY");
		}

		if (string.IsNullOrEmpty(password))
		{
			return StringDataManager.GetString("NOTIFICATION", "PASSWORD_EMPTY");
		}

		return string.Empty;
	}

	private void ActiveLoadingBackground(Color color)
	{
		_loading.SetActive(true);
		Image background = _loading.GetComponent<Image>();
		background.color = color;
	}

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

	private bool rememberAcount
	{
		get { return _rememberAcountToggle.isOn; }
		set { _rememberAcountToggle.isOn = value; }
	}

	private string errorMessage
	{
		get { return _errorMessage.text; }
		set { _errorMessage.text = value; }
	}

	public void OnEditIDChange(string value)
	{
		// An emptied ID field is ignored if the last accepted text had more than one character and
		// editing has not ended, so userID keeps its value.
		if (ID.Length == 0 && userID.Length > 1 && !idInputEnd)
		{
			return;
		}

		idInputEnd = false;
		userID = ID;
	}

	public void OnEditPwdChange(string value)
	{
		if (password.Length == 0 && userPwd.Length > 1 && !pwdInputEnd)
		{
			return;
		}

		pwdInputEnd = false;
		userPwd = password;
	}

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

	private void OnServerLogin(string jsonString)
	{
		// The loading overlay is hidden only when a scene exists.
		if (SceneManager.CurrentScene != null)
		{
			_loading.SetActive(false);
		}

		// User data is requested when no scene is loaded, or when the scene is the friends or
		// store scene. The handler is subscribed right after the request.
		if (SceneManager.CurrentScene == null || SceneManager.CurrentScene.GetType() == typeof(FriendsScene) || SceneManager.CurrentScene.GetType() == typeof(StoreScene))
		{
			ServerManager.Instance.GetUserData();
			ServerManager.Instance.OnGetUserData += HandleOnGetUserData;
		}

		Hide();
	}

	private void HandleOnGetUserData(string JsonData)
	{
		ServerManager.Instance.OnGetUserData -= HandleOnGetUserData;

		// With no scene loaded, the user data reply is not used.
		if (SceneManager.CurrentScene == null) { }
		else if (SceneManager.CurrentScene.GetType() == typeof(FriendsScene))
		{
			FriendsScene friendsScene = SceneManager.CurrentScene as FriendsScene;
			friendsScene.OpenFriendListTab();
			return;
		}
		else if (SceneManager.CurrentScene.GetType() == typeof(StoreScene))
		{
			// The store scene keeps the deserialized profile on ServerManager.
			ServerManager.Instance.PlayerData = JsonConvert.DeserializeObject<UserProfileData>(JsonData);
			return;
		}
	}

	private void OnServerError(string jsonString)
	{
		_loading.SetActive(false);

		ErrorReport report = JsonConvert.DeserializeObject<ErrorReport>(jsonString);
		// ErrorMessage is indexed by the active language's enum number, so it needs an entry for
		// each language.
		errorMessage = report.ErrorMessage[(int)StringDataManager.ActiveLanguages];
	}
	// ========================================================================
	#region SNS connection
	public void FacebookLogin()
	{
		SoundManager.instance.PlayButtonSound();
		ActiveLoadingBackground(_loadingBackgroundColorForSocial);

		StartCoroutine(OnSignInFacebook());
	}

	/// <summary>
	/// Waits 0.1 s before subscribing and starting the Facebook login.
	/// </summary>
	private IEnumerator OnSignInFacebook()
	{
		FacebookManager manager = FacebookManager.instance;
		yield return new WaitForSeconds(0.1f);

		manager.onAuthResult += OnFacebookLoginResult;
		manager.Login();
	}

	private void OnFacebookLoginResult()
	{
		FacebookManager manager = FacebookManager.instance;
		manager.onAuthResult -= OnFacebookLoginResult;

		// Canceled, or failed
		if (!manager.IsAuth)
		{
			_loading.SetActive(false);
			return;
		}

		manager.onLoadMyFacebookInfo += OnGetFacebookUserData;
		manager.LoadMyFacebookData();
	}

	private void OnGetFacebookUserData()
	{
		FacebookManager fbManager = FacebookManager.instance;
		fbManager.onLoadMyFacebookInfo -= OnGetFacebookUserData;

		FacebookUserInfo myInfo = FacebookManager.instance.myFacebookInfo;

		// The gender string is parsed case-insensitively; Enum.Parse throws if it matches no
		// GenderType name.
		if (fbManager.IsLoadedUserInfo)
		{
			GenderType gender = (GenderType)Enum.Parse(typeof(GenderType), myInfo.gender, true);
			ServerManager.Instance.LoginToServerWithFacebook(myInfo.id, myInfo.first_name, myInfo.last_name, FB.AccessToken, myInfo.token_for_business, gender);
		}
		else if (!fbManager.IsLoadedUserInfo || myInfo == null)
		{
			_loading.SetActive(false);
			return;
		}
	}

	public void GoogleLogin()
	{
		SoundManager.instance.PlayButtonSound();
		ActiveLoadingBackground(_loadingBackgroundColorForSocial);
		StartCoroutine(OnSignInGooglePlus());
	}

	/// <summary>
	/// Waits 0.1 s, hooks the connect and disconnect events, and logs out first if already
	/// connected, then hooks the connection result and logs in.
	/// </summary>
	private IEnumerator OnSignInGooglePlus()
	{
		GoogleAccountManager googleAccountManager = GoogleAccountManager.instance;
		yield return new WaitForSeconds(0.1f);

		googleAccountManager.onConnected += OnGooglePlayConnected;
		googleAccountManager.onDisdconnected += OnGooglePlayDisconnect;

		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
		{
			googleAccountManager.Logout();
		}

		googleAccountManager.onConnectionResult += OnConnectionResult;

		googleAccountManager.Login();
	}

	private void OnGooglePlayDisconnect()
	{
		GoogleAccountManager googleAccountManager = GoogleAccountManager.instance;
		googleAccountManager.onDisdconnected -= OnGooglePlayDisconnect;
		_loading.SetActive(false);
	}

	private void OnConnectionResult(GooglePlayConnectionResult result)
	{
		GoogleAccountManager googleAccountManager = GoogleAccountManager.instance;
		googleAccountManager.onConnectionResult -= OnConnectionResult;

		// Failed
		if (!result.IsSuccess)
		{
			_loading.SetActive(false);

			// A notification appears only when the connection is down and the user did not cancel;
			// closing it also hides this popup.
			if (GooglePlayConnection.state == GPConnectionState.STATE_DISCONNECTED && result.code != GP_ConnectionResultCode.CANCELED)
			{
				string msg = StringDataManager.GetString("NOTIFICATION", "GOOGLE_PLUS_SYNC_ERROR");
				NotificationPopup popup = PopupManager.ShowNotificationPopup(msg) as NotificationPopup;
				popup.onFinished += Hide;
			}

			return;
		}

		// On success this calls the connected handler directly, which also removes the onConnected
		// subscription.
		OnGooglePlayConnected();
	}

	private void OnGooglePlayConnected()
	{
		GoogleAccountManager googleAccountManager = GoogleAccountManager.instance;
		googleAccountManager.onConnected -= OnGooglePlayConnected;
		googleAccountManager.onCompleteGetTokenResult += OnGetAccessToken;
		googleAccountManager.LoadToken();
	}

	private void OnGetAccessToken(bool result)
	{
		GoogleAccountManager googleAccountManager = GoogleAccountManager.instance;
		googleAccountManager.onCompleteGetTokenResult -= OnGetAccessToken;

		// failed
		if (!result)
		{
			_loading.SetActive(false);
			return;
		}

		googleAccountManager.onCompleteReceiveGoogleInfo += OnCompleteReceiveGoogleInfo;
		googleAccountManager.RequestGoogleAccountInfo();
	}

	/// <summary>
	/// On success, the player is logged in to the server with the Google ID, name, access token,
	/// gender and image URL; OnSignInSuccess then hides the overlay.
	/// </summary>
	public void OnCompleteReceiveGoogleInfo(bool result)
	{
		GoogleAccountManager googleAccountManager = GoogleAccountManager.instance;
		googleAccountManager.onCompleteReceiveGoogleInfo -= OnCompleteReceiveGoogleInfo;

		// Failed
		if (!result)
		{
			_loading.SetActive(false);
			return;
		}

		GoogleAccountInfo myInfo = GoogleAccountManager.instance.googleAccountInfo;

		GenderType userGender = (GenderType)Enum.Parse(typeof(GenderType), myInfo.gender, true);
		ServerManager.Instance.OnSignInSuccess += OnSignInSuccess;
		ServerManager.Instance.LoginToServerWithGoogle(myInfo.id, myInfo.Name.givenName, myInfo.Name.familyName,
			googleAccountManager.accessToken, userGender, myInfo.image.url);
	}

	private void OnSignInSuccess()
	{
		ServerManager.Instance.OnSignInSuccess -= OnSignInSuccess;

		_loading.SetActive(false);
	}
	#endregion
}
