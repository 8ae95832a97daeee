/*
 * Opens one inbox message by ID and shows it alongside the sender's profile, with buttons to
 * block, unblock, delete or reply. Each server action follows the same steps: turn on the loading
 * circle, subscribe a handler to the matching ServerManager event and send the request. The
 * handler then unsubscribes first and reads the JSON reply. HandleReadMessage fills SenderID and
 * Gender, and the photo loader, the block calls and the reply all rely on those values afterwards.
 * A SenderID of 0 switches to a separate GM layout that offers only Delete.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class InboxPopup : Popup
{
    /// <summary>
    /// Set by Show. DeleteButton_Click reuses it for the server call and for removing the row from
    /// MessagePopup.
    /// </summary>
    public int InboxID;
    public int SenderID;
    public int Gender;
    public Text NicknameText;
    public RawImage Photo;
    public Text LevelText;
	public Image PlayerLevelImage;
    public Text CoinText;
    public Text ProfileMessage;
    public Text Message;
    public GameObject LoadingCircle;
    public GameObject GMProfile;
    public GameObject NormalProfile;
    public GameObject BlockButton;
    public GameObject UnblockButton;
    public RectTransform DeleteButton;
    public RectTransform ReplyButton;

    public Text TitleText;
    public Text BlockText;
    public Text UnblockText;
    public Text DeleteText;
    public Text ReplyText;
    public Text BackText;

    void SetupString()
    {
        TitleText.text = StringDataManager.GetString("POPUPS", "INBOX_TITLE");
        BlockText.text = StringDataManager.GetString("POPUPS", "INBOX_BLOCK");
        UnblockText.text = StringDataManager.GetString("POPUPS", "INBOX_UNBLOCK");
        DeleteText.text = StringDataManager.GetString("POPUPS", "INBOX_DELETE");
        ReplyText.text = StringDataManager.GetString("POPUPS", "INBOX_REPLY");
        BackText.text = StringDataManager.GetString("POPUPS", "INBOX_BACK");
    }

    /// <summary>
    /// Takes the message ID instead of overriding the parameterless Show. It resets to the normal
    /// profile layout until the reply decides which layout applies.
    /// </summary>
    public void Show(int inboxID)
    {
        base.Show();
        SetupString();
        InboxID = inboxID;
        NormalProfile.SetActive(true);
        GMProfile.SetActive(false);
        LoadingCircle.SetActive(true);
        ServerManager.Instance.OnReadMessage += HandleReadMessage;
        ServerManager.Instance.ReadMessage(InboxID);
    }

    public void HandleReadMessage(string jsonData)
    {
        ServerManager.Instance.OnReadMessage -= HandleReadMessage; 
        LoadingCircle.SetActive(false);

        var json = JObject.Parse(jsonData);

        SenderID = (int)json["SenderID"];
        Message.text = json["Message"].ToString();

        // Sender 0 is treated as a GM message. No profile fields or photo are loaded for it, and
        // Delete moves to the right-hand slot (300,110), which Reply occupies for player messages.
        if(SenderID == 0)
        {
            GMProfile.SetActive(true);
            NormalProfile.SetActive(false);
            DeleteButton.gameObject.SetActive(true);
            ReplyButton.gameObject.SetActive(false);
            DeleteButton.anchoredPosition = new Vector3(300, 110, 0);
        }
        else
        {
            GMProfile.SetActive(false);
            NormalProfile.SetActive(true);
            DeleteButton.gameObject.SetActive(true);
            ReplyButton.gameObject.SetActive(true);
            DeleteButton.anchoredPosition = new Vector3(150, 110, 0);
            ReplyButton.anchoredPosition = new Vector3(300, 110, 0);

            // Gender is stored for GetProfilePicture: 0 selects the male default image, and any
            // other value selects the female one.
            Gender = (int)json["Gender"];
            NicknameText.text = json["Nickname"].ToString();
            ProfileMessage.text = json["PersonalMessage"].ToString();
            CoinText.text = CapsaUtilities.ConvertDisplayNumber((long)json["InHandMoney"]);
			// Level is derived from PlayerEXP by CapsaUtilities. It is then mapped to a texture ID
			// that picks the sprite at Images/lv{ID}.
			int level = CapsaUtilities.GetLevel ((int)json ["PlayerEXP"]);
			LevelText.text = "Lv." + level;
			PlayerLevelImage.sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}", CapsaUtilities.GetLevelTextureID(level)));

            // IsBlocked decides which of the two buttons is shown. Exactly one of Block and
            // Unblock is ever active.
            if((bool)json["IsBlocked"])
            {
                BlockButton.SetActive(false);
                UnblockButton.SetActive(true);
            }
            else
            {
                BlockButton.SetActive(true);
                UnblockButton.SetActive(false);
            }

            StartCoroutine(GetProfilePicture());
        }
    }

	/// <summary>
	/// Downloads the jpg for SenderID from ImageURL. If the download errors or returns no texture,
	/// it falls back to a default image chosen by Gender. A good texture is re-encoded at JPG
	/// quality 100 and loaded into a new 1x1 ARGB32 texture, which LoadImage resizes to the image's
	/// own size.
	/// </summary>
	public IEnumerator GetProfilePicture() 
	{
		string photoURL = ServerManager.Instance.ImageURL + SenderID.ToString () + ".jpg";
		WWW WebServer = new WWW(photoURL);
		yield return WebServer;

		if (string.IsNullOrEmpty (WebServer.error)) {
			if (WebServer.texture != null) {
				Texture2D PlayerPhoto = new Texture2D (1, 1, TextureFormat.ARGB32, false);
				PlayerPhoto.LoadImage (WebServer.texture.EncodeToJPG (100));
				this.Photo.texture = PlayerPhoto;
			}
			else {
				if (Gender == 0)
					Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
				else
					Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
			}
		} 
		else {
			if (Gender == 0)
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
			else
				Photo.texture = Resources.Load<Texture2D> ("Images/DefaultFemale");
		}
	}

    public void BackButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        Hide();
    }

    public void BlockButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        LoadingCircle.SetActive(true);
        ServerManager.Instance.OnBlockPlayer += HandleBlockPlayer;
        ServerManager.Instance.BlockPlayer(SenderID);
    }

    public void HandleBlockPlayer(string jsonData)
    {
        ServerManager.Instance.OnBlockPlayer -= HandleBlockPlayer;
        LoadingCircle.SetActive(false);

        var json = JObject.Parse(jsonData);
        if((bool)json["IsSucess"])
        {
            // Formats the shown nickname into the localized notice. The colour is a light blue
            // written as byte values divided by 255.
            PopupManager.ShowFadeMessagePopup(string.Format(StringDataManager.GetString("NOTIFICATION", "PLAYER_BLOCKED"), NicknameText.text), new Color(124f / 255f, 239f / 255f, 1f));
            BlockButton.SetActive(false);
            UnblockButton.SetActive(true);
        }
    }

    public void UnblockButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        LoadingCircle.SetActive(true);
        ServerManager.Instance.OnUnblockPlayer += HandleUnblockPlayer;
        // Unblock goes through the list-based server call, wrapping the single SenderID in a list.
        ServerManager.Instance.UnblockPlayers(new List<int>() { SenderID });
    }

    public void HandleUnblockPlayer(string jsonData)
    {
        ServerManager.Instance.OnUnblockPlayer -= HandleUnblockPlayer;
        LoadingCircle.SetActive(false);

        var json = JObject.Parse(jsonData);
        if((bool)json["IsSucess"])
        {
            PopupManager.ShowFadeMessagePopup(string.Format(StringDataManager.GetString("NOTIFICATION", "PLAYER_UNBLOCKED"), NicknameText.text), new Color(124f / 255f, 239f / 255f, 1f));
            BlockButton.SetActive(true);
            UnblockButton.SetActive(false);
        }
    }

    public void DeleteButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        LoadingCircle.SetActive(true);
        ServerManager.Instance.OnDeleteMessages += HandleDeleteMessage;
        ServerManager.Instance.DeleteMessages(new List<int>() { InboxID });
    }

    public void HandleDeleteMessage(string jsonData)
    {
        ServerManager.Instance.OnDeleteMessages -= HandleDeleteMessage;

        var json = JObject.Parse(jsonData);
        // Only the fade notice depends on IsSucess. The row is removed from MessagePopup and this
        // popup hides whatever the reply says.
        if((bool)json["IsSucess"])
        {
            PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("NOTIFICATION", "MESSAGE_DELETED"), new Color(124f / 255f, 239f / 255f, 1f));
        }

        (PopupManager.GetPopup("MessagePopup") as MessagePopup).RemoveMessage(InboxID);
        Hide();
    }

    public void ReplyButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        ComposeMessagePopup popup = PopupManager.ShowPopup("ComposeMessagePopup") as ComposeMessagePopup;
        // Reply prefills the compose popup's receiver with the displayed nickname, not with
        // SenderID.
        popup.receiver = NicknameText.text;
    }
}
