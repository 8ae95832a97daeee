/*
 * Lists the player's Facebook friends as FBFriendItem rows and sends them app-request invites. A
 * single friend is invited from a row click; several are invited from the checkbox selection in
 * SelectedFriendID. The busy circle is shown while FB.AppRequest runs and is hidden in its
 * callback.
 */
using System;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class FacebookInvitePopup : Popup
{
	    public Transform Grid;
     	public GameObject circleObj;
	public Scrollbar listScrollbar;


	public List<string> SelectedFriendID = new List<string>();	
	public Text NoMessageNotification;
	private List<FBFriendItem> m_fbFriendItem= new List<FBFriendItem>();
	// Use this for initialization
	public FacebookInvitePopup()
	{

	}
	/// <summary>
	/// Without Facebook auth only the notification text changes and no list is built; the text's
	/// active state is left as it was.
	/// </summary>
	public override void Show(){
		base.Show ();
		if (!FacebookManager.instance.IsAuth) {
			NoMessageNotification.text  = "You need facebook login!";
			return;
		}else{
		NoMessageNotification.gameObject.SetActive(false);
		    NoMessageNotification.text = StringDataManager.GetString ("NOTIFICATION", "NO_MESSAGE");
		friendShowList();
		}
	}
	/// <summary>
	/// Rebuilds everything from scratch, so earlier rows and checkbox selections are dropped on
	/// every Show.
	/// </summary>
	public void friendShowList()
	{
		ClearGrid ();
		m_fbFriendItem.Clear ();
		SelectedFriendID.Clear ();
		if (FacebookManager.instance.myFacebookFriend.mFriends.Count == 0) {
			NoMessageNotification.gameObject.SetActive(true);
		}else{
		// The scrollbar is switched on only for more than 4 friends; this method never hides it.
		if (FacebookManager.instance.myFacebookFriend.mFriends.Count >4)
		     listScrollbar.gameObject.SetActive(true);
			for (int i = 0; i < FacebookManager.instance.myFacebookFriend.mFriends.Count; i++) {
				// Each friend entry must be a dictionary with id, name and picture.data.url; the
				// hard casts throw if any level has another shape.
				var friend = (Dictionary<string, object>) FacebookManager.instance.myFacebookFriend.mFriends[i];
                var fid =  (string) friend["id"];
                var fname = (string)friend["name"];
                Dictionary<string, object> picture = (Dictionary<string, object>)friend["picture"];
                Dictionary<string, object> picdata = (Dictionary<string, object>)picture["data"];
                string url = (string)picdata["url"];                
                GameObject friendItemObject = (GameObject)Instantiate(Resources.Load("Prefabs/FBFriendItem"));
                friendItemObject.transform.SetParent(Grid);
			    friendItemObject.transform.localScale = new Vector3(1f, 1f, 1f);
			    FBFriendItem fbFriendItem = friendItemObject.GetComponent<FBFriendItem>();
			    fbFriendItem.Initialize(fid, fname, url);
			    m_fbFriendItem.Add (fbFriendItem);
			}
		}
	
	}


	public void ClearGrid(){
		for (int i = Grid.childCount - 1; i >= 0; i--) {
			Destroy (Grid.GetChild (i).gameObject);
		}
	}

	public void OnInviteBtn()
	{
		SoundManager.instance.PlayButtonSound ();
		string[] sumSelectedFriendID = new string[SelectedFriendID.Count];
		for (int i = 0 ; i < SelectedFriendID.Count; i++) {
						sumSelectedFriendID [i] = SelectedFriendID [i];
		}
		// Sends nothing when no checkbox is ticked.
		if (SelectedFriendID.Count > 0) {
			        sendInviteMss (sumSelectedFriendID);
		    }
	}
	
	public void OnMyFeedBtn()
	{
		SoundManager.instance.PlayButtonSound ();
		Feed();
	}

	/// <summary>
	/// Sends an app request with the message "Invite" to the given friend ids and shows the busy
	/// circle until appRequestCallback runs.
	/// </summary>
	public void sendInviteMss(string[] recipient)
	{
		circleObj.SetActive (true);
						
		FB.AppRequest("Invite", 
						recipient, 
						null, 
						null,
						0,
						String.Empty, 
						string.Empty, 
						appRequestCallback);

	}
	
	private void appRequestCallback(FBResult result) {
		// The circle is hidden before the null check, so it is cleared even when no result
		// arrives.
		circleObj.SetActive (false);
		
		if (result != null) {
			Debug.Log(result.Text);		
			var rtn = Json.Deserialize(result.Text) as Dictionary<string, object>;
			object value = 0;
			if (rtn.TryGetValue("cancelled", out value)) {
			}
			else if (rtn.TryGetValue("request", out value)) {
			}
		}
	}

	public void Feed()
	{
	}
	void feedOk(FBResult result) {
		Debug.Log(result.Error);
		Debug.Log(result.Text);		
		NotificationPopup	popup = PopupManager.ShowNotificationPopup ("Feed Write Success!") as NotificationPopup;
	}
	



}
