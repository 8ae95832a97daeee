/*
 * Shows a tournament invitation. setLocalize closes at once if a GameManager instance exists.
 * Otherwise it fills the text for thisRound from two lookup tables, shows the matching round image
 * and starts a 15-second countdown coroutine that hides the popup when it ends. Accepting loads
 * RoomScene and starts the server connection.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;


public class TournamentRecvInvitePopup : Popup
{
	public Text titleInviteText;
	public Text contentInviteText;
	public Text roundInviteText;
	public Text etcInviteText;
	public Text timerText;
	public Text rejectBtnText;
	public Text acceptBtnText;

	public GameObject round1Img;
	public GameObject round2Img;
	public GameObject round3Img;

	[HideInInspector]
	public int thisRound;

	private int m_timer;
	/// <summary>
	/// Both tables are indexed directly by round number 1 to 3, with an empty entry at index 0. A
	/// thisRound above 3 or below 0 goes out of range.
	/// </summary>
	private string[] winMoney = {"","400,000","1,200,000","8,000,000"};
	private string[] feeMoney = {"","100,000","300,000","400,000"};

	public void Show() 
	{
		base.Show ();
	}

	public void setLocalize()
	{
		if (GameManager.Instance != null)
		{
			Hide ();
			return;
		}

		titleInviteText.text = StringDataManager.GetString ("POPUPS", "TOURNAMENT_INVITATION_TITLE");
		rejectBtnText.text = StringDataManager.GetString ("POPUPS", "RINVITE_REJECT");
		acceptBtnText.text = StringDataManager.GetString ("POPUPS", "RINVITE_ACCEPT");
		contentInviteText.text = string.Format(StringDataManager.GetString ("POPUPS", "TOURNAMENT_INVITATION_TEXT"),thisRound.ToString());
		roundInviteText.text = string.Format(StringDataManager.GetString ("POPUPS", "TOURNAMENT_INVITATION_INFO"),thisRound.ToString(),winMoney[(thisRound)]);
		etcInviteText.text = string.Format(StringDataManager.GetString ("POPUPS", "TOURNAMENT_INVITATION_TIP"),feeMoney[(thisRound)]);
		// A round outside 1 to 3 leaves all three images as they were.
		switch (thisRound)
		{
		case 1:
			round1Img.SetActive(true);
			round2Img.SetActive(false);
			round3Img.SetActive(false);
			break;
		case 2:
			round1Img.SetActive(false);
			round2Img.SetActive(true);
			round3Img.SetActive(false);
			break;
		case 3:
			round1Img.SetActive(false);
			round2Img.SetActive(false);
			round3Img.SetActive(true);
			break;
		}
		m_timer = 15;
		// Running coroutines are stopped first, so calling again restarts the countdown instead of
		// running two at once.
		StopAllCoroutines ();
		StartCoroutine (AutoHide ());
	}

	public void OnRecjeckClick()
	{
        Hide();
    }

	public void OnAcceptClick()
	{
        SceneManager.LoadScene ("RoomScene");
        ServerManager.Instance.StartSFServer ();
	}

	public IEnumerator AutoHide()
	{
		// The counter drops before it is displayed, so the first text shows 14 and the last shows
		// 0, each followed by a one-second wait; the hide comes about 15 seconds after the start.
		while (m_timer > 0) {
			m_timer--;
			timerText.text = string.Format(StringDataManager.GetString("NOTIFICATION", "TIME_LEFT"), m_timer);
			yield return new WaitForSeconds(1.0f);
		}
		Hide ();
	}
}
