/*
 * One row in the Facebook invite list. Initialize shows a default photo and requests the real
 * picture. Clicking the row invites just this friend, and the checkbox adds or removes the
 * friend's token in the invite popup's SelectedFriendID.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBFriendItem : MonoBehaviour {
	public Toggle Checkbox;
	public Text FName;
	public RawImage Photo;
	public string userFullName;
	public string friendToken;

	private FacebookInvitePopup m_popup;

	public void Awake(){
		m_popup = PopupManager.GetPopup ("FaceBookInvitePopup", false) as FacebookInvitePopup;
	}

	/// <summary>
	/// A null texture makes it request the same url again with itself as the callback, so a picture
	/// that never arrives keeps being requested. A received texture is re-encoded as JPG at quality
	/// 100 into a new texture.
	/// </summary>
	public void GetFacebookProfilePicture(string url, Texture2D texture){
		if (texture != null) {
			Texture2D picture = new Texture2D (1, 1, TextureFormat.ARGB32, false);
			picture.LoadImage (texture.EncodeToJPG (100));
			Photo.texture = picture;
		} else {
			FacebookManager.instance.LoadPicture (url, GetFacebookProfilePicture);
		}
	}

	public void Initialize(string token, string fullName, string picUrl){
		friendToken = token;
		userFullName = fullName;
		FName.text = fullName;
		Photo.texture = Resources.Load<Texture2D> ("Images/DefaultMale");
		FacebookManager.instance.LoadPicture (picUrl, GetFacebookProfilePicture);
	}

	public void friendItem_Click(){
		SoundManager.instance.PlayButtonSound ();
		string[] recipient = new string[]{ friendToken };
		m_popup.sendInviteMss (recipient);
	}

	public void Checkbox_Click(){
		SoundManager.instance.PlayButtonSound ();
		if (Checkbox.isOn) {
			// List.Add keeps duplicates, and Remove deletes only the first matching token.
			m_popup.SelectedFriendID.Add (friendToken);
		} else {
			m_popup.SelectedFriendID.Remove (friendToken);
		}
	}
}
