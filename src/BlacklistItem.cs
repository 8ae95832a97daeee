/*
 * Each row in the blocked-users list shows one blocked player and lets the user mark it for
 * unblocking. Initialize fills the labels and starts a picture download. The checkbox adds or
 * removes BlockedID in the BlacklistPopup's SelectedBlockID and then refreshes that popup's
 * unblock button. The popup is looked up in Awake, so Checkbox_Click depends on that lookup having
 * found it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BlacklistItem : MonoBehaviour
{
	public int BlockedID;
	public int Gender;
	public Toggle Checkbox;
	public RawImage Photo;
	public Text Nickname;
	public Text Date;
	private BlacklistPopup m_popup;

	public void Awake()
	{
		m_popup = PopupManager.GetPopup ("BlacklistPopup", false) as BlacklistPopup;
	}

	public void Initialize(int blockID, string blockTime, int gender, string nickname)
	{
		BlockedID = blockID;
		Gender = gender; 
		Date.text = blockTime;
		Nickname.text = nickname;

		StartCoroutine(GetProfilePicture());
	}

	public IEnumerator GetProfilePicture()
	{
		// The picture address is the server image URL followed by the ID, so BlockedID 42 gives
		// ImageURL + "42.jpg".
		string photoURL = ServerManager.Instance.ImageURL + BlockedID.ToString() + ".jpg";
		WWW WebServer = new WWW(photoURL);
		
		yield return WebServer;
		
		if (string.IsNullOrEmpty(WebServer.error))
		{
			if (WebServer.texture != null)
			{
				Texture2D PlayerPhoto = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				// The downloaded texture is re-encoded as JPG at quality 100 and loaded into a new
				// 1x1 texture, which LoadImage resizes to the image's real size.
				PlayerPhoto.LoadImage(WebServer.texture.EncodeToJPG(100));
				Photo.texture = PlayerPhoto;
			}
			else
			{
				if (Gender == 0)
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
			// If the download fails, a default image is chosen by gender: 0 gives the male picture
			// and any other value gives the female one.
			if (Gender == 0)
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
			}
			else
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
			}
		}
	}
	
	public void Checkbox_Click()
	{
		SoundManager.instance.PlayButtonSound();
		if (Checkbox.isOn)
		{
			m_popup.SelectedBlockID.Add(BlockedID);
		}
		else
		{
			m_popup.SelectedBlockID.Remove(BlockedID);
		}

		m_popup.UpdateUnblockButtonState();
	}
}
