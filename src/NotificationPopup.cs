/*
 * Single-button notice: a click hides it, runs a one-shot callback set by SetButton, and then
 * hides every popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationPopup : Popup
{
	public Text NotificationText;
	public Text ButtonText;

	public delegate void OnFinished();
	public event OnFinished onFinished;

	public override void Show()
	{
		base.Show();
		ButtonText.text = StringDataManager.GetString("OTHER", "CLOSE");
	}

	public void OnClick()
	{
		Hide();
		if(onFinished != null)
		{
			onFinished();
			// Cleared after use so a later click does not run it again.
			onFinished = null;
		}

		PopupManager.HideAllPopups ("");
	}
	
	public void SetButton(OnFinished finishCalled)
	{
		onFinished = finishCalled;
	}
}
