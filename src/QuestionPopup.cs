/*
 * Yes-or-no prompt whose labels and yes callback come from SetButton; the callback runs once and
 * is cleared before the popup hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestionPopup : Popup
{
	public Text NotificationText;
	public Text YesText;
	public Text NoText;

	public delegate void OnFinished();
	public event OnFinished onFinished;

	public void Yes_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		if(onFinished != null) {
			onFinished();
			onFinished = null;
		}
		Hide();
	}

	public void SetButton(OnFinished finishCalled, string yesText, string noText)
	{
		onFinished = finishCalled;
		YesText.text = yesText;
		NoText.text = noText;
	}
}
