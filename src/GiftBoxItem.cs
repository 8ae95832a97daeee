/*
 * One received gift in the gift box list. It is filled either from a JSON token or from plain
 * values, then shows money or a property name. The photo is a game-master image for sender 0;
 * otherwise a gendered default shows while GetProfilePicture downloads the sender's photo.
 * Receive_Click asks the server to accept the gift, and HandleAcceptGift applies the new balance
 * and hides the row.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Newtonsoft.Json.Linq;

public class GiftBoxItem : MonoBehaviour{
	public RawImage Photo;
	public Text Date;
	public Text Message;
	public Text Money;
	public Text Property;
	public GameObject LoadingCircle;
	public GameObject GMText;
	public int GiftID;
	public int SenderID;
	public GiftType Type;
	public int Value;
	public GenderType Gender;

	public Text ReceiveText;

	private void SetupString(){
		ReceiveText.text = StringDataManager.GetString ("OTHER", "RECEIVE");
	}

	/// <summary>
	/// Every key is read with an explicit cast, so the token must carry all of them with
	/// convertible values.
	/// </summary>
	public void Initialize(JToken dataToken){
		SetupString ();
		GiftID = (int)dataToken ["GiftID"];
		SenderID = (int)dataToken ["SenderID"];
		Type = (GiftType)(int)dataToken ["GiftType"];
		Value = (int)dataToken ["Value"];
		Gender = (GenderType)(int)dataToken ["Gender"];
		Date.text = (string)dataToken ["SendTime"];
		string nickname = (string)dataToken ["Nickname"];
		// Value means an amount for money gifts and a property number otherwise; a Value of 3
		// looks up PROP3_NAME.
		if (Type == GiftType.Money) {
			Money.gameObject.SetActive (true);
			Property.gameObject.SetActive (false);
			Message.text = nickname + " " + StringDataManager.GetString("NOTIFICATION","SENT");
			Money.text = CapsaUtilities.ConvertDisplayNumberForResult(Value);
		} else {
			Money.gameObject.SetActive (false);
			Property.gameObject.SetActive (true);
			Message.text = nickname + " " + 
				StringDataManager.GetString("NOTIFICATION","SENT_PROPERTY");
			Property.text = StringDataManager.GetString("PROPERTY","PROP" + Value + "_NAME");

		}

		// For a sender of 0, the message built above is replaced by ExtraMessage.Message. An extra
		// type of 0 picks an achievement picture numbered ID plus 1 with two digits, so ID 4 loads
		// Images/Achievements/Arch05.
		if (SenderID == 0) { // Game Master Send
			JToken extraMessage = dataToken ["ExtraMessage"];
			int type = (int)extraMessage ["Type"];
			if (type == 0) { // Achievement Reward
				int ID = (int)extraMessage ["ID"];
				Photo.texture = Resources.Load<Texture2D> (string.Format ("Images/Achievements/Arch{0:D2}", ID + 1));
				GMText.SetActive (false);
			} else {
				Photo.texture = Resources.Load<Texture2D> ("Images/GMPhoto");
				GMText.SetActive (true);
			}
			Message.text = (string)extraMessage ["Message"];
		} else {
			GMText.SetActive (false);
			if (Gender == GenderType.Male) {
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
			} else {
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
			}
			StartCoroutine (GetProfilePicture ());
		}
	}

	/// <summary>
	/// Unlike the JSON overload, a sender of 0 always gets the GM photo, with extraMessage used
	/// directly as the text.
	/// </summary>
	public void Initialize(int giftID, int senderID, string date, int giftType, int value, int gender,string nickname, string extraMessage){
		GiftID = giftID;
		SenderID = senderID;
		Type = (GiftType)giftType;
		Value = value;
		Gender = (GenderType)gender;
		Date.text = date;
		if (Type == GiftType.Money) {
			Money.gameObject.SetActive (true);
			Property.gameObject.SetActive (false);
			Message.text = nickname + " " + StringDataManager.GetString("NOTIFICATION","SENT");
			Money.text = CapsaUtilities.ConvertDisplayNumberForResult(value);
		} else {
			Money.gameObject.SetActive (false);
			Property.gameObject.SetActive (true);
			Message.text = nickname + " " + 
				StringDataManager.GetString("NOTIFICATION","SENT_PROPERTY");
			Property.text = StringDataManager.GetString("PROPERTY","PROP" + value + "_NAME");
			
		}

		if (senderID == 0) { // Game Master Send
			Message.text = extraMessage;
			Photo.texture = Resources.Load<Texture2D> ("Images/GMPhoto");
			GMText.SetActive (true);
		} else {
			GMText.SetActive (false);
			if (Gender == GenderType.Male) {
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
			} else {
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
			}
			StartCoroutine (GetProfilePicture ());
		}
	}
	
	/// <summary>
	/// Downloads ImageURL plus the SenderID and ".jpg", re-encoding a received texture into a new
	/// one. An error or a missing texture falls back to the default photo, female for any gender
	/// other than Male.
	/// </summary>
	public IEnumerator GetProfilePicture(){
		string photoURL = ServerManager.Instance.ImageURL + SenderID.ToString () + ".jpg";
		WWW WebServer = new WWW (photoURL);
		yield return WebServer;
		if (string.IsNullOrEmpty (WebServer.error)) {
			if (WebServer.texture != null) {
				Texture2D PlayerPhoto = new Texture2D(1,1,TextureFormat.ARGB32, false);
				PlayerPhoto.LoadImage(WebServer.texture.EncodeToJPG(100));
				Photo.texture = PlayerPhoto;
			} else {
				if (Gender == GenderType.Male) {
					Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
				} else {
					Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
				}
			}
		} else {
			if (Gender == GenderType.Male) {
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
			} else {
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
			}
		}
	}

	/// <summary>
	/// Removes the id from the popup's pending GiftIDs, then subscribes to OnAcceptGift before
	/// sending the request so the reply is caught.
	/// </summary>
	public void Receive_Click(){
		SoundManager.instance.PlayButtonSound ();
		GiftBoxPopup giftBoxPopup = PopupManager.GetPopup ("GiftBoxPopup", false) as GiftBoxPopup;
		if (giftBoxPopup.GiftIDs.Contains (GiftID)) {
			giftBoxPopup.GiftIDs.Remove (GiftID);
		}
		System.Collections.Generic.List<int> giftIDs = new System.Collections.Generic.List<int> ();
		giftIDs.Add (GiftID);
		LoadingCircle.SetActive (true);
		ServerManager.Instance.OnAcceptGift += HandleAcceptGift;
		ServerManager.Instance.AcceptGift (giftIDs);
	}

	/// <summary>
	/// Unsubscribes itself, so each subscription handles one reply. The current scene must be a
	/// MainMenuScene for the profile money text to update. Afterwards the row is hidden and the
	/// special event's TotalGift is decremented by one.
	/// </summary>
	public void HandleAcceptGift(string jsonData){
		LoadingCircle.SetActive (false);
		ServerManager.Instance.OnAcceptGift -= HandleAcceptGift;
		JObject result = JObject.Parse (jsonData);
		long inHandMoney = (long)result["InHandMoney"];
		(SceneManager.CurrentScene as MainMenuScene).PlayerProfile.InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(inHandMoney);
		ServerManager.Instance.PlayerData.InHandMoney = inHandMoney;
		gameObject.SetActive (false);
		SpecialEvetButtonList.specialEventData.TotalGift--;
	}
}
