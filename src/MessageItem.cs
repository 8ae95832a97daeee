/*
 * Each inbox row shows one message with a sender picture, an unread marker and a selection
 * checkbox. A sender ID of 0 marks a GM message: it shows the GM label and GM photo and skips any
 * download. Other senders first get a gender default picture, which is replaced if the download
 * succeeds. Clicking the row marks it read and opens InboxPopup for its MessageID. The checkbox
 * updates MessagePopup's SelectedMessageID and its delete button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MessageItem : MonoBehaviour
{
	public int MessageID;
	public int SenderID;
	public int IsRead;
	public GenderType Gender;
	public Toggle Checkbox;
	public RawImage Photo;
	public GameObject GMNameBG;
	public Text GMName;
	public Text Message;
	public Text Date;
	public GameObject NewIcon;
	private MessagePopup m_popup;

	public void Awake()
	{
		m_popup = PopupManager.GetPopup ("MessagePopup", false) as MessagePopup;
	}

	public void Initialize(int messageID, int senderID, string sentTime, string message, int isRead, int gender, string nickname)
	{
		MessageID = messageID;
		SenderID = senderID;
		Date.text = sentTime;
		Message.text = message;
		IsRead = isRead;
		// The raw int is cast unchecked; any value other than Male falls to the female default.
		Gender = (GenderType)gender;

		if (senderID == 0)
		{
			GMNameBG.SetActive (true);
			Photo.texture = Resources.Load<Texture2D>("Images/GMPhoto");
		}
		else
		{
			GMNameBG.SetActive (false);
			if (Gender == GenderType.Male)
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
			}
			else
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
			}

			// A coroutine cannot start on an inactive object. Rows initialized while hidden
			// therefore keep the default picture.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(GetProfilePicture());
			}
		}
		// The chosen texture is also set on the RawImage's material. GetProfilePicture does the
		// same again after it replaces the picture.
		Photo.material.mainTexture = Photo.texture;
		if (isRead == 0)
		{
			NewIcon.SetActive(true);
		}
		else
		{
			NewIcon.SetActive(false);
		}
	}
	
	public void MessageItem_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (IsRead == 0)
		{
			IsRead = 1;
			NewIcon.SetActive(false);
			// IsRead is set to 1 before the counter is decremented, so repeated clicks on the same
			// row lower UnreadMessage only once.
			ServerManager.Instance.UnreadMessage--;
		}

		(PopupManager.ShowPopup ("InboxPopup") as InboxPopup).Show (MessageID); 
	}
	
	public void Checkbox_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (Checkbox.isOn)
		{
			m_popup.SelectedMessageID.Add(MessageID);
		}
		else
		{
			m_popup.SelectedMessageID.Remove(MessageID);
		}

		m_popup.UpdateDeleteButtonState();
	}

	public IEnumerator GetProfilePicture()
	{
		// The picture address is the server image URL followed by the sender ID, so sender 7 gives
		// ImageURL + "7.jpg".
		string photoURL = ServerManager.Instance.ImageURL + SenderID.ToString() + ".jpg";
		WWW WebServer = new WWW(photoURL);
		
		yield return WebServer;
		
		if (string.IsNullOrEmpty(WebServer.error))
		{
			if (WebServer.texture != null)
			{
				Texture2D PlayerPhoto = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				PlayerPhoto.LoadImage(WebServer.texture.EncodeToJPG(100));
				Photo.texture = PlayerPhoto;
			}
			else
			{
				if (Gender == GenderType.Male)
				{
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
				}
				else
				{
					Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
				}
			}
		}
		else
		{
			if (Gender == GenderType.Male)
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
			}
			else
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
			}
		}

		Photo.material.mainTexture = Photo.texture;
	}
}
