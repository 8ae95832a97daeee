/*
 * Shows the reconnect prompt that Launcher opens on "E0" server errors. Retry asks the server to
 * reconnect and hides the popup, and Quit exits the app.
 */
using UnityEngine;
using UnityEngine.UI;

public class LauncherReconnectPopup : Popup
{
    public Text MessageText;
    public Text RetryText;
    public Text QuitGameText;

    public LauncherReconnectPopup()
    {
    }

    private void SetupString()
    {
        MessageText.text = StringDataManager.GetString("POPUPS", "LRECONNECT_DESCRIPTION");
        RetryText.text = StringDataManager.GetString("POPUPS", "LRECONNECT_RETRY");
        QuitGameText.text = StringDataManager.GetString("POPUPS", "LRECONNECT_QUIT");
    }

    public override void Show()
    {
        base.Show();

        // Strings are set after base.Show on every show, so they follow the active language.
        SetupString();
    }

    public void Retry_Click()
    {
        SoundManager.instance.PlayButtonSound();

        ServerManager.Instance.Reconnect();

        Hide();
    }

    public void Quit_Click()
    {
        SoundManager.instance.PlayButtonSound();

        Application.Quit();
    }
}
