/*
 * Fills one row of an invite list with a player's name, level badge and photo, and sends that
 * player an invitation to the current game. Initialize shows the gender default picture and, only
 * while the row is active, starts a download that swaps in the player's photo; the downloaded
 * texture is kept in m_photo so OnDestroy can free it. A click sends the room and game settings to
 * the server, shows a notification, dims and locks the row, and adds the player to ServerManager's
 * RestrictedInviteID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class ProfileInviteObject : MonoBehaviour
{
	public Text Nickname, Level;
	public RawImage Photo;
	public CanvasGroup Group;
	public Image LevelBG;

	public int PlayerID, Gender;

	// The downloaded photo shown; destroyed with the row (the defaults are assets and stay).
	Texture2D m_photo;

	public void Initialize(int playerID, int gender, string nickname, int level)
	{
        PlayerID = playerID;
		Gender = gender;
        Nickname.text = nickname;

		SetLevel (level);

		if(Gender == 0)
		{
			Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
		}else
		{
			Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");	
		}

		// Unity cannot start a coroutine on an inactive object, so a row initialized while hidden
		// keeps the default picture.
		if (gameObject.activeInHierarchy) {
			StartCoroutine (GetProfilePicture());
		}
	}

	public void SetLevel(int level)
	{
		Level.text = "Lv." + level;
		
		// Same level bands as PlayerObject.SetLevel: level 44 gets lv6, and 50 or more gets lv8.
		if(level < 10)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv1");
		else if(level < 20)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv2");
		else if(level < 30)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv3");
		else if(level < 38)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv4");
		else if(level < 44)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv5");
		else if(level < 48)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv6");
		else if(level < 50)
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv7");
		else 
			LevelBG.sprite = Resources.Load<Sprite>("Images/lv8");
		
		LevelBG.SetNativeSize();
	}
	
	public IEnumerator GetProfilePicture()
	{
		string photoURL = ServerManager.Instance.ImageURL + PlayerID.ToString() + ".jpg";
		
		WWW WebServer = new WWW(photoURL);
		
		yield return WebServer;
		
		if (string.IsNullOrEmpty (WebServer.error)) {
			// Each read of texture makes a new texture, so it is read once and destroyed once copied.
			Texture2D downloaded = WebServer.texture;
			
			if(downloaded != null){
				
				Texture2D PlayerPhoto = new Texture2D (1, 1, TextureFormat.ARGB32, false);
				
				PlayerPhoto.LoadImage (downloaded.EncodeToJPG (100));
				Destroy (downloaded);
				m_photo = PlayerPhoto;
				
				Photo.texture = PlayerPhoto;
				
			}else{
				
				if(Gender == 0)
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
				else
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
				
			}
			
		} else {
			
			if(Gender == 0)
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
			else
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
		}
		WebServer.Dispose ();
	}

	void OnDestroy()
	{
		Destroy (m_photo);
	}

	public void Invite_Click()
	{
		SoundManager.instance.PlayButtonSound();

		SFSObject dataObject = new SFSObject();
		
		// The payload carries the invitee's ID, the current room key and game host, and the
		// table's base bet and rule flags, all read at click time.
		dataObject.PutInt(ServerConstant.USER_ID, PlayerID);
		dataObject.PutInt (ServerConstant.ROOM_KEY, ServerManager.Instance.CurrentRoomKey);
		dataObject.PutUtfString (ServerConstant.GAME_SERVER_HOST, ServerManager.Instance.GameHost);

		dataObject.PutLong (ServerConstant.BASE_BET, GameManager.Instance.BaseBet);
		dataObject.PutBool (ServerConstant.WINNER_ONLY, GameManager.Instance.WinnerOnly);
		dataObject.PutBool (ServerConstant.HAS_MISSION, GameManager.Instance.HasMission);
		dataObject.PutBool (ServerConstant.IS_HIDDEN_ROOM, GameManager.Instance.IsHiddenRoom);

		
		ServerManager.Instance.MServer.Send( new ExtensionRequest(ServerConstant.INVITE_TO_GAME, dataObject) );

		InvitePopup inviteP = PopupManager.GetPopup ("InvitePopup", false) as InvitePopup;
		inviteP.ShowNotification (string.Format(StringDataManager.GetString("NOTIFICATION","SENT_INVITE_MESSAGE"), Nickname.text));

		// Half alpha and no interaction stop a second invite from this row; nothing in this class
		// undoes it.
		Group.alpha = 0.5f;
		Group.interactable = false;

		ServerManager.Instance.RestrictedInviteID.Add (PlayerID);
	}
}
