/*
 * Sign-out popup that logs out of the linked Facebook or Google account and clears the saved
 * account keys. It then drops the cached player photo and loads the Launcher scene. Show fills in
 * its localized labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignOutPopup : Popup
{
	public Text DescriptionText;
	public Text SignOutText;
	public Text CancelText;

	private void SetupString()
	{
		CancelText.text = StringDataManager.GetString("OTHER", "CANCEL");
		DescriptionText.text = StringDataManager.GetString("POPUPS", "SIGNOUT_DESCRIPTION");
		SignOutText.text = StringDataManager.GetString("OTHER", "SIGN_OUT");
	}

	public override void Show()
	{
		base.Show();
		SetupString();
	}

	public void SignOutClick()
	{
		SoundManager.instance.PlayButtonSound();
		
		// Clears the Android app icon badge by passing zero to the plugin, when the plugin exists.
		if (CapsaUtilities.g_androidPlugin != null) CapsaUtilities.g_androidPlugin.CallStatic("updateIconBadge", 0);

		// Other account types have no case, so no platform logout runs for them.
		switch (ServerManager.Instance.accountType)
		{
			case AccountType.Facebook:
				FacebookManager.instance.Logout();
				break;

			case AccountType.GoogleAccount:
				GoogleAccountManager.instance.Logout();
				break;
		}
		// Removes the saved account keys, and the following Save writes the change to disk at
		// once.
		PlayerPrefs.DeleteKey("CapsaSaveData");
		PlayerPrefs.DeleteKey("AccountType");
		PlayerPrefs.DeleteKey("GoogleEmail");
		PlayerPrefs.DeleteKey("CapsaGirl");
		PlayerPrefs.Save();

		ServerManager.Instance.PlayerPhoto = null;

		SceneManager.LoadScene("Launcher");
		Hide();
	}
}
