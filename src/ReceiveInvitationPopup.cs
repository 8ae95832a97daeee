/*
 * Displays an incoming game invitation with the sender's details and a fifteen-second countdown,
 * and joins the room when accepted. Show fills the labels and sets a default picture by gender. It
 * then restarts two coroutines: one downloads the sender's photo and the other counts down and
 * hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ReceiveInvitationPopup : Popup
{
	public Text Message;
	public Text SenderNickname;
	public RawImage Photo;

	public Text Value;
	public Text Type;
	public Text Mission;
	public Text Timer;
	public GameObject LockIcon;
	public GameObject FriendIcon;

	public Text TitleText;
	public Text ValueText;
	public Text TypeText;
	public Text MissionText;
	public Text AcceptText;
	public Text RejectText;
	
	private int m_userID;
	private int m_gender;
	/// <summary>
	/// Seconds left, counted down by AutoHide.
	/// </summary>
	private int m_timer;

	void SetupString()
	{
		TitleText.text = StringDataManager.GetString("POPUPS", "RINVITE_TITLE");
		ValueText.text = StringDataManager.GetString ("POPUPS", "RINVITE_VALUE");
		TypeText.text = StringDataManager.GetString ("POPUPS", "RINVITE_TYPE");
		MissionText.text = StringDataManager.GetString ("POPUPS", "RINVITE_MISSION");
		AcceptText.text = StringDataManager.GetString ("POPUPS", "RINVITE_ACCEPT");
		RejectText.text = StringDataManager.GetString ("POPUPS", "RINVITE_REJECT");
	}

	public void Show(int userID, int gender, string senderNickname, long baseBet, bool winnerOnly, bool hasMission, bool hiddenRoom, bool isFriend)
	{
		// Invitations are dropped while a GameManager instance exists, and the popup is not shown
		// at all.
		if (GameManager.Instance != null) {
			return;
		}

		base.Show ();
		SetupString ();
		m_timer = 15;

		Message.text = StringDataManager.GetString("NOTIFICATION", "INVITATION_MESSAGE");
		m_userID = userID;
		m_gender = gender;

		SenderNickname.text = senderNickname;
		Value.text = CapsaUtilities.ConvertDisplayNumber(baseBet) + " " + StringDataManager.GetString ("OTHER", "COINS");
		Mission.text = hasMission ? StringDataManager.GetString ("OTHER", "MISSION") : StringDataManager.GetString ("OTHER", "NORMAL");
		Type.text = winnerOnly ? StringDataManager.GetString ("OTHER", "WINNER_ONLY") : StringDataManager.GetString ("OTHER", "REGULAR");
		if (hiddenRoom) {
			LockIcon.SetActive (true);
		} else {
			LockIcon.SetActive (false);
		}

		if (isFriend) {
			FriendIcon.SetActive (true);
		} else {
			FriendIcon.SetActive (false);
		}

		// Gender 0 uses the male default and any other value the female one, until the download
		// replaces it.
		if (m_gender == 0)
		{
			Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
		}
		else
		{
			Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
		}

		// Stopping first cancels the download and countdown of an earlier invitation, so a new one
		// restarts the timer at 15.
		StopAllCoroutines ();
		StartCoroutine (GetProfilePicture());
		StartCoroutine (AutoHide ());
	}

	public IEnumerator GetProfilePicture()
	{
		// The photo URL is ImageURL followed by the user ID and .jpg.
		string photoURL = ServerManager.Instance.ImageURL + m_userID.ToString() + ".jpg";
		WWW WebServer = new WWW(photoURL);
		yield return WebServer;

		if(string.IsNullOrEmpty (WebServer.error))
		{
			if (WebServer.texture != null)
			{
				// The downloaded texture is re-encoded as JPG at quality 100 and loaded into a new
				// texture, which LoadImage resizes from its 1 by 1 start.
				Texture2D PlayerPhoto = new Texture2D(1, 1, TextureFormat.ARGB32, false);
				PlayerPhoto.LoadImage(WebServer.texture.EncodeToJPG(100));

				Photo.texture = PlayerPhoto;
			}
			else
			{
				// A missing texture, like a failed request below, falls back to the gender
				// default.
				if (m_gender == 0)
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
			if (m_gender == 0)
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
			}
			else
			{
				Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
			}
		}
	}

	public void Accept_Click()
	{
		// The room scene is requested before the server connection is started.
		SceneManager.LoadScene("RoomScene");
		ServerManager.Instance.StartSFServer();
	}

	public IEnumerator AutoHide()
	{
		// The count drops before each display, so the label reads 14 first and 0 last; the popup
		// hides about 15 seconds after Show.
		while (m_timer > 0)
		{
			m_timer--;
			Timer.text = string.Format(StringDataManager.GetString("NOTIFICATION", "TIME_LEFT"), m_timer);
			yield return new WaitForSeconds(1);
		}

		Hide();
	}
}
