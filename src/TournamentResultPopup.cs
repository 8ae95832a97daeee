/*
 * Shows the result of a tournament round. Show picks a round image from the zero-based
 * PlayerData.TournamentRound and slides the popup down from y 650 with an OutBack ease. After the
 * slide it starts a 10-second countdown, which Update displays, and schedules leaving the
 * tournament room. setLocalize fills the win or lose text and then advances or resets
 * TournamentRound. Show and OnRoundGoClick also read that value, so what they see depends on call
 * order. OnRoundGoClick checks the entry fee for the round that is now stored.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TournamentResultPopup : Popup 
{
	public GameObject round1Img;
	public GameObject round2Img;
	public GameObject round3Img;

	public GameObject winResult;
	public GameObject loseResult;

	public Text roundBtnText;
	public Text timerText;

	public Text winMainText;
	public Text winCoinText;
	public Text winGiftText;
	public Text loseMainText;

	public bool loseORwin;
	public int myRanking;
	public long winCoins;

	private float waitTimer;

	public override void Show() 
	{
		base.Show ();

		transform.localPosition = new Vector3(0f, 650f, 0f);
		switch (ServerManager.Instance.PlayerData.TournamentRound)
		{
		case 0:
				round1Img.SetActive(true);
				round2Img.SetActive(false);
				round3Img.SetActive(false);
			break;
		case 1:
				round1Img.SetActive(false);
				round2Img.SetActive(true);
				round3Img.SetActive(false);
			break;
		case 2:
				round1Img.SetActive(false);
				round2Img.SetActive(false);
				round3Img.SetActive(true);
			break;
		}

		Sequence mSeq = DOTween.Sequence();
		mSeq.AppendInterval (0.1f);
		mSeq.Append (transform.DOLocalMove (new Vector3 (0,0,0),0.7f).SetAs(new TweenParams().SetEase(Ease.OutBack)));
		mSeq.AppendCallback (() => {
			// The displayed timer and the delayed exit both use 10 seconds, so the countdown
			// reaches 0 as the room is left.
			waitTimer = 10.0f;
			CapsaUtilities.CallDelayedMethod(10.0f, delegate {
				GameManager.Instance.outTournamentRoom ();
			});
		});
		mSeq.Play ();
	}

	public override void Hide()
	{
		SoundManager.instance.Stop (SoundManager.Channel.SFX2);
		base.Hide ();
	}

	void Update()
	{
		// The timer is clamped at zero and truncated for display, so 9.6 shows 9. Before the
		// callback sets it, the timer is 0 and the display shows 0.
		waitTimer -= Time.smoothDeltaTime;
		if (waitTimer < 0.0f) waitTimer = 0.0f;
		timerText.text = string.Format(StringDataManager.GetString ("POPUPS", "TUORNAMENT_RESULT_WAIT_TIMER"),(int)waitTimer);
	}

	public void setLocalize()
	{
		if (loseORwin == false)
		{
			winResult.SetActive (false);
			loseResult.SetActive (true);
			// The text shows the lost round as one-based (stored round + 1) before the round is
			// reset.
			loseMainText.text = string.Format (StringDataManager.GetString ("TOURNAMENT", "RESULT_LOSE_MAIN"), ServerManager.Instance.PlayerData.TournamentRound + 1);
			// After a loss, the round resets to 1 if the winner buff is present and to 0
			// otherwise; the retry button then shows that round + 1.
			if (ServerManager.Instance.playerBuffList.buffData.ContainsKey ((int)CapsaUtilities.PLAYER_BUFF_INDEX.PLAYER_BUFF_WINNER)) {
				ServerManager.Instance.PlayerData.TournamentRound = 1;
			} else {
				ServerManager.Instance.PlayerData.TournamentRound = 0;
			}

			roundBtnText.text = string.Format (StringDataManager.GetString ("TOURNAMENT", "RESULT_ROUND_BTN_AGAIN"), ServerManager.Instance.PlayerData.TournamentRound + 1);
		}
		else
		{
			winResult.SetActive (true);
			loseResult.SetActive (false);
			// A win at round 2, the third round, shows the ranking and resets to 0. Earlier wins
			// advance the round by one.
			if (ServerManager.Instance.PlayerData.TournamentRound == 2)
			{
				winMainText.text = string.Format(StringDataManager.GetString ("TOURNAMENT", "RESULT_FINAL_WIN_MAIN"), myRanking.ToString ());
				roundBtnText.text = StringDataManager.GetString ("TOURNAMENT", "RESULT_ROUND_BTN_NEW");
				ServerManager.Instance.PlayerData.TournamentRound = 0;
			}
			else
			{
				winMainText.text = string.Format(StringDataManager.GetString ("TOURNAMENT", "RESULT_WIN_MAIN"), ServerManager.Instance.PlayerData.TournamentRound + 1);
				roundBtnText.text = StringDataManager.GetString ("TOURNAMENT", "RESULT_ROUND_BTN_NEXT");
				ServerManager.Instance.PlayerData.TournamentRound++;
			}
			winCoinText.text = string.Format(StringDataManager.GetString ("TOURNAMENT", "RESULT_WIN_COINS"),CapsaUtilities.ConvertDisplayNumberForResult(winCoins));
			winGiftText.text = StringDataManager.GetString ("TOURNAMENT", "RESULT_COIN_GIFT");
		}
	}

	public void OnRoundGoClick()
	{
		SoundManager.instance.PlayButtonSound();
		long TournamentEnterCoins = 0;
		// Fees by zero-based round are 100000, 300000 and 400000. Any other round leaves the fee
		// at 0, so the check passes.
		switch (ServerManager.Instance.PlayerData.TournamentRound) {
		case 0:
			TournamentEnterCoins = 100000;
			break;
		case 1:
			TournamentEnterCoins = 300000;
			break;
		case 2:
			TournamentEnterCoins = 400000;
			break;
		}

		if (ServerManager.Instance.PlayerData.InHandMoney < TournamentEnterCoins) {
            PopupManager.ShowNotificationPopup (StringDataManager.GetString ("TOURNAMENT", "NOT_ENTER_TOUNAMENT_ROOM"));
			return;
		}

		// All tweens are killed before leaving, including the running sequence that has the
		// delayed callback.
		DOTween.KillAll ();
		SceneManager.LoadScene ("Loading");
	}

	public void OnXBtnClick()
	{
		SoundManager.instance.PlayButtonSound();

		DOTween.KillAll ();

		GameManager.Instance.outTournamentRoom ();
	}
}
