/*
 * Opens with its description and button labels filled from localized strings. OK closes it and
 * opens SignInPopup; Cancel only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestrictPopup: Popup
{
	public Text DescriptionText;
	public Text OKText;
	public Text CancelText;
	
	private void SetupString()
	{
		DescriptionText.text = StringDataManager.GetString("POPUPS", "RESTRICT_DESCRIPTION");
		OKText.text = StringDataManager.GetString("POPUPS", "RESTRICT_OK");
		CancelText.text = StringDataManager.GetString("POPUPS", "RESTRICT_CANCEL");
	}
	
	public override void Show ()
	{
		base.Show ();
		// The labels are set after base.Show, so they refresh on every open.
		SetupString ();
	}
	
	
	public void OK_Click()
	{
		SoundManager.instance.PlayButtonSound();
		Hide ();
		PopupManager.ShowPopup("SignInPopup");
		
	}
	
	public void Cancel_Click()
	{
		SoundManager.instance.PlayButtonSound();
		Hide ();
	
	}
	
	
}
