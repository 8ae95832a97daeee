/*
 * Drops a four-slot result panel into view with a sound and animates level-up arrows on request.
 * Show places the panel 600 units up and tweens it to the origin after a one-second delay. It also
 * turns each arrow 90 degrees and hides it, and hides each level text.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ResultPopup : Popup 
{
	public Transform[] Result;
	public Text[] Nickname;
	public Text[] Score;
	public RawImage[] ProfilePicture;
	public GameObject[] LevelUpArrow;
	public Text[] LevelText;
	public Image[] CardRemaining;
	public Text[] CardRemainingText;
	public GameObject[] Pointer;
	public Text GameStartText;
	public GameObject WinnerMission;
	public GameObject WinnerSpecial;
	public Text WinnerMissionModifier;
	public Text WinnerSpecialModifier;

	public GameObject DragonPanel;
	public Text WinnerName;
	public Text DragonType;

	public override void Show()
	{
		base.Show();
		transform.localPosition = new Vector3 (0, 600, 0);

		SoundManager.instance.Play (SoundManager.Channel.SFX, "Result Screen");
		// Drop Down Animation
		Sequence dropAnimation = DOTween.Sequence ();
		dropAnimation.AppendInterval (1f);
		dropAnimation.Append (transform.DOLocalMove (new Vector3 (0, 0, 0), 0.7f).SetAs (new TweenParams ().SetLoops (-1).SetEase (Ease.OutBack)));
		dropAnimation.Play();

		for(int a = 0; a < 4; a++) {
			LevelUpArrow[a].transform.localEulerAngles = new Vector3(0, 0, 90);
			LevelUpArrow [a].SetActive (false);
			LevelText[a].gameObject.SetActive(false);
		}
	}

	public override void Hide()
	{
		base.Hide();
		StopCoroutine("ShowAnimation");
	}

	/// <summary>
	/// Shows the arrow, turns it upright over half a second, and reveals the level text after
	/// another half second.
	/// </summary>
	public void LevelUpAnimation(int index)
	{
		LevelUpArrow [index].SetActive (true);
		Sequence levelUpAnimation = DOTween.Sequence ();
		levelUpAnimation.Append(LevelUpArrow[index].transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f));
		levelUpAnimation.AppendInterval (0.5f);
		levelUpAnimation.AppendCallback (delegate {
			LevelText[index].gameObject.SetActive(true);
		});
		levelUpAnimation.Play();
	}
}
