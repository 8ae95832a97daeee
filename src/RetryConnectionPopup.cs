/*
 * Connection-lost prompt that either restarts the master server connection and hides, or quits the
 * application.
 */
using UnityEngine;
using UnityEngine.UI;

public class RetryConnectionPopup : Popup
{
	public Text DescriptionText;
	public Text QuitText;
	public Text RetryText;

	void SetupString()
	{
        DescriptionText.text = StringDataManager.GetString("POPUPS", "IOS_ONLY_DISCONNECT_POPUP");
		QuitText.text = StringDataManager.GetString("POPUPS", "LRECONNECT_QUIT");
		RetryText.text = StringDataManager.GetString("POPUPS", "LRECONNECT_RETRY");
	}

	public override void Show()
	{
		base.Show();

		// base.Show runs first, and then the popup hides at once if the launcher reconnect popup
		// is up, so it does not appear on top of it.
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
		ServerManager.Instance.RestartMasterServer();
		Hide();
	}

	public void QuitGame_Click()
	{
        SoundManager.instance.PlayButtonSound ();
		Application.Quit();
	}
}
