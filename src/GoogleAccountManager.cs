using UnityEngine;
using System;
using Newtonsoft.Json;
using UnionAssets.FLE;

/// <summary>
/// Persistent singleton over the Android Native GooglePlayConnection. Sign-in runs Login, then
/// LoadToken, then RequestGoogleAccountInfo; each step answers through its own callback.
/// </summary>
public class GoogleAccountManager : MonoBehaviour {
	#region VARIABLE
	public Action<GooglePlayConnectionResult> onConnectionResult;
	public Action onConnected;
	public Action onDisdconnected;
	public Action<bool> onCompleteGetTokenResult;
	public Action<bool> onCompleteReceiveGoogleInfo;

	[HideInInspector]
	public GoogleAccountInfo googleAccountInfo;

	[HideInInspector]
	public string accessToken;
	#endregion


	#region INITIALIZE
	static GoogleAccountManager _instance = null;

	/// <summary>
	/// First access builds a GameObject carrying this component. Its Awake keeps it across scene
	/// loads and listens to the Google Play connection.
	/// </summary>
	public static GoogleAccountManager instance {
		get {
			if(_instance==null)
			{
				GameObject obj = new GameObject("GoogleAccountManager");
				_instance = obj.AddComponent<GoogleAccountManager>();
			}
			return _instance;
		}
	}
	#endregion

	#region UNITY_CALLBACK

	void Awake()
	{
		DontDestroyOnLoad (gameObject);

		GooglePlayConnection connection = GooglePlayConnection.instance;
		connection.addEventListener(GooglePlayConnection.CONNECTION_RESULT_RECEIVED, OnConnectionResult);
		connection.addEventListener(GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected);
		connection.addEventListener(GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected);
		connection.addEventListener(GooglePlayConnection.OAUTH_TOKEN_LOADED, OnTokenLoaded);
		connection.addEventListener(GooglePlayConnection.PERSON_LOADED, OnPersonLoaded);
	}
	#endregion


	/// <summary>
	/// With an e-mail (the saved "GoogleEmail") only that account is signed in; without one the
	/// user picks the account.
	/// </summary>
	public void Login(string email = null) {
		GooglePlayConnection.instance.connect(email);
	}

	public void Logout() {
		GooglePlayConnection.instance.disconnect();
	}

	public void LoadToken() {
		GooglePlayConnection.instance.loadToken();
	}

	public void RequestGoogleAccountInfo() {
		GooglePlayConnection.instance.loadPerson();
	}

	void OnConnectionResult(CEvent e)
	{
		GooglePlayConnectionResult result = e.data as GooglePlayConnectionResult;

		// Saved so that Launcher signs the same account in on the next start.
		if (result.IsSuccess) {
			PlayerPrefs.SetString("GoogleEmail", GooglePlayConnection.instance.currentAccount);
			PlayerPrefs.Save();
		}

		if (onConnectionResult != null) {
			onConnectionResult(result);
		}
	}

	void OnPlayerConnected()
	{
		if (onConnected != null) {
			onConnected();
		}
	}

	void OnPlayerDisconnected()
	{
		if (onDisdconnected != null) {
			onDisdconnected();
		}
	}

	void OnTokenLoaded()
	{
		accessToken = GooglePlayConnection.instance.loadedAuthToken;

		if (onCompleteGetTokenResult != null) {
			onCompleteGetTokenResult(!string.IsNullOrEmpty(accessToken));
		}
	}

	void OnPersonLoaded(CEvent e)
	{
		// The reply has the shape of the people/me answer that GoogleAccountInfo mirrors.
		string json = e.data as string;
		if (json != null) {
			googleAccountInfo = JsonConvert.DeserializeObject<GoogleAccountInfo>(json);
		}

		if (onCompleteReceiveGoogleInfo != null) {
			onCompleteReceiveGoogleInfo(json != null);
		}
	}
}
