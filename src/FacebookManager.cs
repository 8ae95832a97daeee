/*
 * Wraps the Facebook SDK in a lazily created singleton that persists across scenes. The instance
 * getter builds a GameObject carrying this component, and Awake keeps that object across scene
 * loads and starts FB.Init. Login, profile and user lookups go through FB.API calls. Their
 * callbacks store results in myFacebookInfo or myFacebookFriend, then fire the public Action
 * hooks. Profile pictures are fetched by WWW coroutines that hand the URL and texture to a
 * caller-supplied delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MiniJSON = Facebook.MiniJSON;
using Newtonsoft.Json;
using System;

using _Facebook = Facebook;

public class FacebookManager : MonoBehaviour {
	#region VARIABLE
	public delegate void LoadPictureCallback(string url, Texture2D texture);
	protected Texture2D lastResponseTexture;
	protected string lastResponse = "";

	public Action onAuthResult;
	public Action onGetFacebookUserData;

	public Action onLoadMyFacebookInfo;
	public Action<FBResult> onLoadUserFacebookInfo;

	[HideInInspector]
	public bool IsLoadedUserInfo = false;

	[HideInInspector]
	public FacebookUserInfo myFacebookInfo;

	[HideInInspector]
	public FaceBookMyFriend myFacebookFriend = new FaceBookMyFriend();
	#endregion


	#region INITIALIZE
	static FacebookManager _instance = null;
	
	/// <summary>
	/// Creates a new "FacebookManager" GameObject whenever no instance has been stored yet.
	/// AddComponent runs Awake immediately, so FB.Init starts on first access.
	/// </summary>
	public static FacebookManager instance {
		get {
			if(_instance==null)
			{
				GameObject obj = new GameObject("FacebookManager");
				_instance = obj.AddComponent<FacebookManager>();
			}
			return _instance;
		}
	}
	
	void OnQuitApplication()
	{
		Destroy (gameObject);
	}
	#endregion 

	#region UNITY_CALLBACK

	void Awake()
	{
		// Keeps the manager, and with it the stored Facebook data and callbacks, alive across
		// scene changes.
		DontDestroyOnLoad (gameObject);
		FB.Init(this.CallbackInit, this.CallbackHideUnity);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

	}
	#endregion


	public bool IsInit
	{
		get {
			return FB.IsInitialized;	
		}
	}

	public bool IsAuth
	{
		get {
			return FB.IsLoggedIn;
		}
	}

	void CallbackInit()
	{

	}

	void CallbackHideUnity(bool isGameShown)
	{
		
	}

	/// <summary>
	/// Fires onAuthResult in every case: error, cancelled or success. Only on success does it also
	/// request the friends list, whose result arrives later in GetMyFacebookFriends.
	/// </summary>
	void CallbackLogin(FBResult result)
	{
		if (result.Error != null)
			lastResponse = "Error Response:\n" + result.Error;
		else if (!FB.IsLoggedIn)
			lastResponse = "Login cancelled by Player";
		else
		{
			lastResponse = "Login was successful!";
			FB.API ("/me?fields=friends", Facebook.HttpMethod.GET, GetMyFacebookFriends, null);
		}

		Debug.Log (lastResponse);

		if (onAuthResult != null) {
			onAuthResult();
		}
	}

	public void Login() {
		FB.Login("public_profile,email,user_friends,publish_actions", this.CallbackLogin); 
	}

	public void Logout() {
		FB.Logout ();
	}

	public void LoadMyFacebookData()
	{
		FB.API ("/me?fields=id,first_name,last_name,gender,token_for_business", Facebook.HttpMethod.GET, GetMyFacebookData, null);
	}

	void GetTest(FBResult result)
	{
		Debug.Log(result.Text);
	}

	public void LoadFacebookUserData(string id)
	{
		// Quietly does nothing before the SDK is initialized, so onLoadUserFacebookInfo is not
		// fired in that case.
		if (!FB.IsInitialized)
			return;

		FB.API ("?id="+id , Facebook.HttpMethod.GET, GetUserFacebookData, null);
	}

	/// <summary>
	/// Returns an empty list when the response has no "friends" key. If the JSON has another shape,
	/// the casts throw.
	/// </summary>
	List<object> DeserializeJSONGameFriends(string response) {
		var responseObject = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
		object responses;
		List<object> list = new List<object> ();
		if (responseObject.TryGetValue("friends", out responses)) 
		{
			list = (List<object>)(((Dictionary<string, object>)(responses))["data"]);
		}
		return list;
	}

	List<object> DeserializeJSONFriends(string response) {
		var responseObject = MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;
		object responses;
		List<object> list = new List<object> ();
		if (responseObject.TryGetValue("invitable_friends", out responses)) 
		{
			list = (List<object>)(((Dictionary<string, object>)(responses))["data"]);
		}
		return list;
	}

	void GetMyFacebookData(FBResult result)
	{
		// On error it issues the same request again, so the request repeats until a response comes
		// back without an error.
		if (result.Error != null) {
			Debug.Log(result.Error);
			LoadMyFacebookData();
		} else {
			Debug.Log(result.Text);

			IsLoadedUserInfo = true;

			myFacebookInfo = JsonConvert.DeserializeObject<FacebookUserInfo>(result.Text);
			// A missing or empty gender is replaced with "Other", so callers always get a
			// non-empty value.
			if (myFacebookInfo.gender == null || myFacebookInfo.gender == string.Empty) {
				myFacebookInfo.gender = "Other";
			}
			if(onLoadMyFacebookInfo != null)
			{
				onLoadMyFacebookInfo();
			}
		}
	}

	void GetMyFacebookFriends(FBResult result)
	{
		if (result.Error != null)
			Debug.Log(result.Error);
		else
			myFacebookFriend.mGameFriends = DeserializeJSONGameFriends(result.Text);
	}

	/// <summary>
	/// Passes the raw FBResult, error included, straight to the caller's hook.
	/// </summary>
	public void GetUserFacebookData(FBResult result)
	{
		if(onLoadUserFacebookInfo != null)
		{
			onLoadUserFacebookInfo(result);
		}
	}

	/// <summary>
	/// Expects JSON of the form {"data":{"url":...}} and returns the inner url.
	/// </summary>
	public string DeserializePictureURLObject(string result)
	{
		FacebookJson FacebookData = JsonConvert.DeserializeObject<FacebookJson>(result);
		Debug.Log("Facebook Picture URL : "+FacebookData.data.url);
		return FacebookData.data.url;

	}


	/// <summary>
	/// Appends parameters in the fixed order type, width, height, whatever order they were passed
	/// in. Each parameter is prefixed with "&amp;". For example, ("123", 100, 100, "normal") ends
	/// in "123/picture?&amp;type=normal&amp;width=100&amp;height=100".
	/// </summary>
	public string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		StringBuilder url = new StringBuilder();
		url.Append("http://graph.facebook.com/");
		url.Append(facebookID);
		url.Append("/picture?");

		if (type != null)
		{
			url.Append("&type=");
			url.Append(type);
		}

		if (width != null)
		{
			url.Append("&width=");
			url.Append(width);
		}

		if (height != null)
		{
			url.Append("&height=");
			url.Append(height);
		}

		return url.ToString();
	}

	public void LoadProfileImage(string ID, LoadPictureCallback loadPictureCallback)
	{
		Debug.Log ("DFASDF: " + ID);
		string URL = GetPictureURL (ID, 100, 100, "normal");
		StartCoroutine (OnLoadPicture (URL, loadPictureCallback));
	}

	public void LoadPicture(string URL, LoadPictureCallback loadPictureCallback)
	{
		StartCoroutine(OnLoadPicture(URL, loadPictureCallback));
	}

	IEnumerator OnLoadPicture(string URL, LoadPictureCallback loadPictureCallback)
	{
		var www = new WWW(URL);
		yield return www;
		// The callback runs whether or not the download failed. The URL is passed back so the
		// caller can match the texture to its request.
		loadPictureCallback(URL, www.texture);
	}
}
