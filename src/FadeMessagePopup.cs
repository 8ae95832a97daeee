/*
 * A popup that shows a coloured message, keeps it fully visible for two seconds, then fades its
 * CanvasGroup out and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FadeMessagePopup : Popup
{
	public Text Message;
	public Image BG;

	public CanvasGroup canvasGroup;

	/// <summary>
	/// The parameterless Show displays an empty message in white.
	/// </summary>
	public override void Show ()
	{
		Show (string.Empty, Color.white);
	}

	public void Show(string notificationMessage, Color textColor)
	{
		Message.text = notificationMessage;
		Message.color = textColor;
		BG.color = Color.white;
		canvasGroup.alpha = 1.0f;
		base.Show ();

		// Restarts the fade, so showing a new message while an old one is fading resets the
		// timing.
		StopAllCoroutines ();
		StartCoroutine (Fade ());
	}
	IEnumerator Fade()
	{
		float alpha = 1.0f;
		yield return new WaitForSeconds (2.0f);

		// Takes roughly 100 steps of 0.01. Each step waits at least 0.01 s, so the fade takes
		// about a second or more.
		while (alpha > 0.0f) 
		{
			yield return new WaitForSeconds (0.01f);
			alpha -= 0.01f;
			canvasGroup.alpha = alpha;
		}

		Hide ();
	}
}
