/*
 * A popup for reporting another player's profile photo, introduction or in-room behaviour. Show
 * stores the target id and nickname and fills the localized texts. Each report button then plays a
 * click sound, stamps a report timer in PlayerPrefs, closes all popups and sends its report type
 * to the server. Last, it shows a red thank-you fade message.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ReportPlayerPopup : Popup
{
	/// <summary>
	/// These byte codes are the report type passed to SendReportServer.
	/// </summary>
	public const byte REPORT_TYPE_PICTURE = 1;
	public const byte REPORT_TYPE_INTRO = 2;
	public const byte REPORT_TYPE_BEHANIOUR = 3;
	
	private int targetID;
	private string targetNickname;

	public Text DescriptionText;
	public Text ProfilePhotoText;
	public Text PlayerIntroText;
	public Text BehaviourText; 
	public Text CancelText;

	void SetupString() 
	{
		ProfilePhotoText.text = StringDataManager.GetString("POPUPS", "REPORT_PROFILEPHOTO");
		PlayerIntroText.text = StringDataManager.GetString("POPUPS", "REPORT_PLAYERINTRODUCTION");
		BehaviourText.text = StringDataManager.GetString("POPUPS", "REPORT_BEHAVIOURINROOM");
		CancelText.text = StringDataManager.GetString("OTHER", "CANCEL");
	}

	public override void Show ()
	{
		// With no arguments, the popup targets id 0 with the nickname "TestMode".
		Show (0, "TestMode");
	}

	public void Show(int PlayerID, string nickname)
	{
		SetupString ();
		targetID = PlayerID;
		targetNickname = nickname;
		DescriptionText.text = string.Format (StringDataManager.GetString ("POPUPS", "REPORT_DESCRIPTION"), targetNickname);
		// Inside RoomScene the backdrop is fully transparent. Elsewhere it is black at an alpha of
		// about 200/255.
		if (SceneManager.CurrentScene.GetType () == typeof(RoomScene)) 
		{
			GetComponent<Image> ().color = new Color (0.000f, 0.000f, 0.000f, 0.000f);
		} 
		else 
		{
			GetComponent<Image> ().color = new Color (0.000f, 0.000f, 0.000f, 0.78431374f);
		}

		base.Show ();
	}

	public void ReportPicture_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		SetReportTimer ();
		// All popups are hidden before the thank-you message is shown, so that message is not
		// closed along with them.
		PopupManager.HideAllPopups(string.Empty);
		ServerManager.Instance.SendReportServer (targetID, targetNickname, REPORT_TYPE_PICTURE);
		PopupManager.ShowFadeMessagePopup (StringDataManager.GetString ("NOTIFICATION", "REPORT_THANKS"), Color.red);
	}

	public void ReportIntro_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		SetReportTimer ();
		PopupManager.HideAllPopups(string.Empty);
		ServerManager.Instance.SendReportServer (targetID, targetNickname, REPORT_TYPE_INTRO);
		PopupManager.ShowFadeMessagePopup (StringDataManager.GetString ("NOTIFICATION", "REPORT_THANKS"), Color.red);
	}

	public void ReportBehaviour_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		SetReportTimer ();
		PopupManager.HideAllPopups(string.Empty);
		ServerManager.Instance.SendReportServer (targetID, targetNickname, REPORT_TYPE_BEHANIOUR);
		PopupManager.ShowFadeMessagePopup (StringDataManager.GetString ("NOTIFICATION", "REPORT_THANKS"), Color.red);
	}

	public void Cancel_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		Hide ();
	}

	public void SetReportTimer()
	{
		// A tick is 100 ns, so 600000000 ticks is 60 seconds. The saved value is the UTC tick
		// count one minute from now, stored as a string.
		PlayerPrefs.SetString ("ReportTimer", (DateTime.UtcNow.Ticks + 600000000L).ToString ());
		PlayerPrefs.Save ();
	}

}
