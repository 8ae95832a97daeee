/*
 * Bridges Unity code to native iOS functions for in-app purchase, image picking, SMS, email and
 * notification count, and receives their results through public methods. A lazily created
 * singleton keeps the last requested product ID so a purchase result can be sent to the server
 * with it. Picker and billing outcomes are passed on through Action callbacks, and Google login
 * and device token results are written into GoogleAccountManager and ServerManager.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;


public class iOSManager : MonoBehaviour {

	#region external native functions

	/// <summary>
	/// __Internal binds these to native functions linked into the iOS app binary, so they resolve
	/// only in an iOS player build.
	/// </summary>
	[DllImport("__Internal")] 
	private static extern void iOSInAppInit();
	[DllImport ("__Internal")] 
	private static extern void iOSBuyItem( string strProductId );
	[DllImport ("__Internal")] 
	private static extern void iOSRestoreCompletedTransactions();
	
	[DllImport("__Internal")] 
	private static extern void GalleryPlusGOpen();
	
	[DllImport("__Internal")] 
	private static extern void GalleryPlusCOpen();
	
	[DllImport("__Internal")] 
	private static extern void MobilePlusOpenSMS( string smsMss );
	
	[DllImport("__Internal")] 
	private static extern void MobilePlusOpenEmail( string titleMss, string bodyMss );
	
	[DllImport("__Internal")] 
	private static extern void MobilePlusNotiCountAlram( int nCount );
	#endregion
	
	#region singleton
	static iOSManager _instance = null;
	
	/// <summary>
	/// Creates a new GameObject named iOSManager on the first call and returns the same component
	/// afterwards.
	/// </summary>
	public static iOSManager GetInstance(){
		
		if( _instance == null ){
			GameObject go = new GameObject("iOSManager");
			_instance = go.AddComponent<iOSManager>();
		}
		return _instance;
	}
	#endregion
	[HideInInspector]
	public Action<string> OnImagePicked;
	
	[HideInInspector]
	public Action<string> OnImageCancel;
	
	[HideInInspector]
	public Action<string> OnIOSBillingFailed;
	string strLog = "Unity3D iOS";
	public string strPostMsg = string.Empty;
	private string mInAppProductID = string.Empty;
	public void InAppInit()
	{
		iOSInAppInit();
	}

	public void BuyItem( string strProductId )
	{
		// The ID is saved before the native purchase starts because ResultBuyItem only receives a
		// result string and reuses this value.
		this.mInAppProductID = strProductId;
		iOSBuyItem( strProductId );
	}

	public void ResultBuyItem( string strResult )
	{

		// Only the exact strings failedIAP and cancelIAP count as failure; any other result is
		// forwarded to the server with the saved product ID.
		if (strResult.Equals("failedIAP") || strResult.Equals("cancelIAP"))
		{
			this.OnIOSBillingFailed (strResult);
		}
		else
		{
			ServerManager.Instance.IOSInApp(strResult, this.mInAppProductID);
		}
	}

	public void RestoreCompletedTransactions()
	{
		iOSRestoreCompletedTransactions();
	}

	public void ResultRestoreItem( string strRestoreItemId )
	{

	}
	public string getInAppProductID()
	{
		return mInAppProductID;
	}

	public void googleLoginSuccess(string result){
		// Expects six comma-separated fields in order: id, name, user name, image URL, gender,
		// access token; fewer fields throw an index exception.
		string[] splits = result.Split (',');
		GoogleAccountManager.instance.googleAccountInfo = new GoogleAccountInfo ();
		GoogleAccountManager.instance.googleAccountInfo.image = new GoogleAccountInfo.ImageObject ();
		GoogleAccountManager.instance.googleAccountInfo.id = splits[0];
		string name = splits[1];
		string userName = splits[2];
		GoogleAccountManager.instance.googleAccountInfo.image.url = splits[3];
		GoogleAccountManager.instance.googleAccountInfo.gender = splits[4];
		GoogleAccountManager.instance.accessToken = splits[5];

		// Gender text is matched to a GenderType member ignoring case; Enum.Parse throws if it
		// names no member.
		GenderType gender = (GenderType)Enum.Parse (typeof(GenderType), GoogleAccountManager.instance.googleAccountInfo.gender, true);
		ServerManager.Instance.LoginToServerWithGoogle (GoogleAccountManager.instance.googleAccountInfo.id, name, userName, GoogleAccountManager.instance.accessToken, gender, GoogleAccountManager.instance.googleAccountInfo.image.url);
	}
	public void googleLoginError(string error){
		PopupManager.ShowNotificationPopup (error);
	}

	public void galleryPickerOpen()
	{
		GalleryPlusGOpen();
	}
	public void cameraPickerOpen()
	{
		GalleryPlusCOpen ();
	}
	public void resultImage( string ingData )
	{
		this.OnImagePicked (ingData);
	}
	public void cancelImage( string error )
	{
		this.OnImageCancel (error);
	}
	
	public void sendSMS( string sMss )
	{
		MobilePlusOpenSMS( sMss );
	}
	public void sendEmail( string tMss, string bMss )
	{
		MobilePlusOpenEmail( tMss, bMss );
	}
	
	public void notifcationCnt( int cnt )
	{
		MobilePlusNotiCountAlram( cnt );
	}

	public void getDeviceToken( string deviceToken )
	{
		Debug.Log( "Device Id = " + deviceToken );
		ServerManager.Instance.apnsKey = deviceToken;
	}

	public void SetLog(string _strLog)
	{
		strLog = _strLog;
	}

	public string GetLog()
	{
		return strLog;
	}
}
