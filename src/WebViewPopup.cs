/*
 * Shows a news page in a UniWebView, framed by an IMGUI backdrop and close button sized from an
 * 800x480 design layout. Show runs SetWeb, which attaches the view and its handlers, loads a page
 * bundled in the Android assets and computes the frame. Once loading succeeds, the page receives a
 * player-info string through its getplayerinfo function. Messages from the page close the popup,
 * store a don't-show-today stamp, open the friends scene or open a browser. Hide unsubscribes and
 * destroys the view, so each Show builds a new one.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.UI;

public class WebViewPopup : Popup {

	public string MainURL = "http://www.news-portal.example/news/";

	/// <summary>
	/// These values are scaled from the 800x480 design size when the component is created; 10 units
	/// on a 1600-pixel-wide screen is 20 pixels.
	/// </summary>
	int sideGabX = (int)getScaleWidth(10);
	int sideGabY = (int)getScaleHeight(10);

	GUIStyle xBtnStyle = new GUIStyle();
	float xBtnW = getScaleWidth(28);
	float xBtnH = getScaleHeight(34);

	int xGab;
	int yGab;
	int widthGab;
	int heightGab;
	int uiWidth ;
	int uiHeight;
	float xBtnPosX;
	float xBtnPosY;

	public UnityEngine.UI.Text noNEWS;
	public UnityEngine.UI.Text BtnText;

	public Texture2D backimg;

	public GameObject circleObj;

	private UniWebView _webView;

	private void SetWeb() {

		BtnText.text	= StringDataManager.GetString("POPUPS", "WEBVIEW_TODAY_VIEW_BTN");
		noNEWS.text		= StringDataManager.GetString("POPUPS", "WEBVIEW_NO_NEWS");
		noNEWS.gameObject.SetActive ( false );

		_webView = GetComponent<UniWebView>();
		if (_webView == null) {
			_webView = gameObject.AddComponent<UniWebView>();
		}

		
		_webView.OnReceivedMessage += OnReceivedMessage;
		_webView.OnLoadComplete += OnLoadComplete;
		_webView.OnWebViewShouldClose += OnWebViewShouldClose;
		_webView.OnEvalJavaScriptFinished += OnEvalJavaScriptFinished;
		_webView.InsetsForScreenOreitation += InsetsForScreenOreitation;

		_webView.url = "file:///android_asset/newshtml/index.html";

		_webView.SetShowSpinnerWhenLoading (true);

		_webView.Load();


		// Worked at 800x480: half sizes 370 and 215 give gaps of 30 left and right and 25 top and
		// bottom. That makes a 740x430 frame, with the close button at (770, 25).
		int centerX  =  Screen.width/2;
		int centerY  =  Screen.height/2;

		int halfImageW = (int)getScaleWidth(370);
		int halfImageH = (int)getScaleHeight(215);


		 xGab = centerX - halfImageW;
		 yGab = centerY - halfImageH;

		 int newsRect_endX = centerX + halfImageW;
		 int newsRect_endY = centerY + halfImageH;

		widthGab = Screen.width - newsRect_endX;
		heightGab = Screen.height - newsRect_endY;

		uiWidth = Screen.width - (xGab + widthGab);
		uiHeight = Screen.height - (yGab + heightGab);


		backimg= Resources.Load("Images/news_black_bg") as Texture2D;

		xBtnPosX = newsRect_endX;
		xBtnPosY = yGab;

		xBtnStyle.normal.background	= Resources.Load("Images/news_black_close") as Texture2D;
		xBtnStyle.active.background	= Resources.Load("Images/news_black_close") as Texture2D;
		xBtnStyle.hover.background 	= Resources.Load("Images/news_black_close") as Texture2D;
		
	}


	public void showWeb() {
		_webView.Show();
	}

	public void hideWeb() {
		_webView.Hide();
	}
	
	public override void Show() 
	{	  
		base.Show();
		SetWeb();
	}

	public override void Hide()
	{
		base.Hide();

		if(_webView != null)
		{
			// Handlers are removed before the view is destroyed, so the destroyed view no longer
			// calls back into this popup.
			_webView.OnReceivedMessage -= OnReceivedMessage;
			_webView.OnLoadComplete -= OnLoadComplete;
			_webView.OnWebViewShouldClose -= OnWebViewShouldClose;
			_webView.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
			_webView.InsetsForScreenOreitation -= InsetsForScreenOreitation;
			_webView.Hide ();
			Destroy(_webView);
			_webView = null;
		}
	}

	public void OnGUI () 
	{
		GUI.DrawTexture(new Rect(xGab, yGab, uiWidth, uiHeight), backimg);

		if(GUI.Button(new Rect(xBtnPosX, xBtnPosY, xBtnW, xBtnH),string.Empty, xBtnStyle))
		{
			SoundManager.instance.PlayButtonSound();

			OnClose();

		}
	}

	public void OnClose()
	{
		Hide();
	}

	public void OnDontShow()
	{
		SoundManager.instance.PlayButtonSound();

		DateTime dt = DateTime.Now;
		int getMonth 	= dt.Month;
		int getDate 	= dt.Day;

		// Stores month*100 + day, so month 3, day 7 gives 307; the year is not part of the value.
		int getTime = (getMonth*100) + getDate;

		PlayerPrefs.SetInt("WEBVIEWSHOW",getTime);
		
		

		OnClose();
	}

	
	public static float getScaleWidth(float width)
	{
		return  ((width / 800) * Screen.width);   
	}
	
	public static   float getScaleHeight(float height)
	{		 
		return  ((height / 480) *  Screen.height) ;
	}

	#region EventHandlings



	void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
		
		if (success){
			
			webView.Show();


			string mLanguage = "EN";
			
			
			
			if(PlayerPrefs.GetInt("GameLanguage",0) == 1){
				mLanguage = "ID";
			}


			UserProfileData Player = ServerManager.Instance.PlayerData;


			string mLevel = CapsaUtilities.GetLevel(Player.PlayerEXP).ToString();

			DateTime dt = DateTime.Now;
			// Year, month, day, hour, minute and second are joined as plain numbers, with no
			// padding or separators.
			string mTime = 	dt.Year.ToString() + dt.Month.ToString() + dt.Day.ToString() + dt.Hour.ToString() + dt.Minute.ToString() + dt.Second.ToString();
			
			
			
			// The hash input is login ID, time, money, a constant string, level and player ID in
			// that order. Encoding.Default makes the bytes depend on the platform's default
			// encoding.
			string mMD5String = Player.LoginID + mTime + Player.InHandMoney.ToString () + "YOUR_SIGNING_SALT" + mLevel + Player.PlayerID;

			byte[] encoder 	= System.Text.Encoding.Default.GetBytes(mMD5String);
			MD5CryptoServiceProvider md5Enc = new MD5CryptoServiceProvider();
			byte[] byte_val = md5Enc.ComputeHash(encoder);
			StringBuilder sb = new StringBuilder();
			
			for (int i = 0; i < byte_val.Length; i++) 
			{

		
				// The x2 format writes each byte as two lowercase hex digits, which gives a
				// 32-character digest.
				sb.Append(byte_val[i].ToString("x2")); 
			}

		

			// Eleven fields are joined by ||, and the time and level here are the same strings
			// that were fed into the hash.
			string mMessage = mLanguage + "||" + Player.LoginID + "||" + mLevel + "||" + Player.Nickname + "||" + Player.PlayerID.ToString () + "||" + Player.InHandMoney.ToString() + "||" + Player.TotalFriend.ToString() + "||" + SystemInfo.deviceUniqueIdentifier  + "||" + ServerManager.Instance.loginOS + "||" + mTime + "||" + sb.ToString();

			// JsonConvert.ToString quotes and escapes the message, so it stays a valid JavaScript
			// string argument even if the nickname contains quotes.
			_webView.EvaluatingJavaScript ("getplayerinfo(" + Newtonsoft.Json.JsonConvert.ToString(mMessage) +  ")");
			

		}
		
	}
	
	void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {

		if(string.Equals (message.path ,"close")){

			SoundManager.instance.PlayButtonSound();

			OnClose ();

		}
		else if(string.Equals (message.path ,"todayshow")){

			SoundManager.instance.PlayButtonSound();

			OnDontShow ();
		}
		else if(string.Equals (message.path ,"inviteview")){

			PlayerPrefs.SetInt ("isInvite",1);
			SceneManager.LoadScene("FriendsScene");

		}
		else if(string.Equals (message.path ,"openbrowser")){

			string mURL = message.args["url"];

			Application.OpenURL ("http://" + mURL);

		}
		else if(string.Equals (message.path ,"openbrowserssl")){
			string mURL = message.args["url"];
			
			Application.OpenURL ("https://" + mURL);
		}
		
	}
	
	void OnEvalJavaScriptFinished(UniWebView webView, string result) {

	}
	
	bool OnWebViewShouldClose(UniWebView webView) {
		// Returns true only for this popup's own view, after closing the popup.
		if (webView == _webView) {
	    	OnClose();
		    return true;
		}
	    return false;
	}

	UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation) {


		// Each edge adds the scaled 10-unit margin to that edge's gap. At 800x480 this gives 35,
		// 40, 35, 40, which places the web view inside the drawn backdrop.
		return new UniWebViewEdgeInsets(yGab + sideGabY, xGab+sideGabX, heightGab+sideGabY, widthGab+sideGabX);

	}

	#endregion


}
