/*
 * Fetches a player's diamond total from a web service and shows it in a Text component.
 * UpdateValue must run before OnRequestDiamonds, because only UpdateValue fills _text. Each
 * request first shows the loading string set in Start. It then restarts the download coroutine,
 * and a five-second timer writes "0" if no response arrives first. The id and account-type letter
 * sent with the request both follow ServerManager's current account type.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class DiamondDisplay : MonoBehaviour {
	private const string RELEASE_URL = "https://api.gemshop.example/diaGame/1_0";
	private const string DEBUG_URL = "http://api.gemshop.example:8071/diaGame/1_0";
	private const string URL = "https://api.gemshop.example/diaGame/1_0";

	private Text _text;
	public string diamondValue = string.Empty;

	void Start() {
		diamondValue = StringDataManager.GetString ("OTHER", "DIAMOND_LOADING_STORE");
	}

	public void UpdateValue() {
		if (_text == null) {
			_text = GetComponent<Text>();
		}
		OnRequestDiamonds ();
	}

	public void OnRequestDiamonds() {
		_text.text = diamondValue;
		// Cancels any earlier request and its timer, so only the newest request writes the text.
		StopAllCoroutines ();
		StartCoroutine (RequestDiamonds ());
	}

	IEnumerator WaitTimer() {
		yield return new WaitForSeconds(5f);
		_text.text = "0";
	}

	private IEnumerator RequestDiamonds ()
	{
		WWW www = new WWW (URL + "/getDiaById.json?id=" + ID + "&svcCd=BanTing&account_type="+ accountType);
		// The timer runs alongside the download. If five seconds pass first, the text becomes "0".
		StartCoroutine (WaitTimer ());
		yield return www;
		// Cancels the pending timer so that a response arriving in time is not overwritten with
		// "0".
		StopAllCoroutines ();
		// On a network error the text is left unchanged.
		if (string.IsNullOrEmpty (www.error)) {
			
			JObject root = JObject.Parse (www.text);
			JToken result = root ["result"];
			
			string resultCode = (string)result ["resultCode"];
			
			if (resultCode.CompareTo ("S000") == 0) {       
				// Formats the total with group separators, for example 1234567 becomes "1,234,567"
				// under an English culture. Any other result code shows "0".
				_text.text = ((int)result ["totDia"]).ToString ("#,##0");
			} else {
				_text.text = "0";
			}
		}

	}

	/// <summary>
	/// The id sent depends on the account type: the Facebook business token, the Google account id,
	/// or otherwise the login id.
	/// </summary>
	private string ID
	{
		get {
			switch (ServerManager.Instance.accountType) {
			case AccountType.Facebook:
				return FacebookManager.instance.myFacebookInfo.token_for_business;
			case AccountType.GoogleAccount:
				return GoogleAccountManager.instance.googleAccountInfo.id;
			default: 
				return ServerManager.Instance.PlayerData.LoginID;
			}
		}
		
	}
	
	private string accountType
	{
		get {
			switch (ServerManager.Instance.accountType) {
			case AccountType.Facebook:
				return "F";
			case AccountType.GoogleAccount:
				return "G";
			default: 
				// Default logins get "T" when the login type is "Guest" and "N" otherwise.
				if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest")) {
					return "T";
				} else {
					return "N";
				}
				
			}
			
		}
		
	}
}
