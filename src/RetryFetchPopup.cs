/*
 * Disconnect prompt with one button, labelled with the quit string, that quits the application; it
 * hides itself while the launcher reconnect popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class RetryFetchPopup : Popup
{
	public Text DescriptionText;
	public Text RetryText;
	
	void SetupString()
	{
        DescriptionText.text = StringDataManager.GetString("POPUPS", "IOS_ONLY_DISCONNECT_POPUP");
		RetryText.text = StringDataManager.GetString("POPUPS", "LRECONNECT_QUIT");
	}
	
	public override void Show()
	{
		base.Show();
		
		if (PopupManager.isShowPopups ("LauncherReconnectPopup"))
		{
			Hide();
			return;
		}
		
		SetupString();
	}
	
	public void Retry_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		Application.Quit();
	}
}
