/*
 * Shows the localized disconnect notice and stops any coroutines running on this popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class iOSConnectPopup: Popup
{
	public Text 	info;

	public override void Show ()
	{
		base.Show ();
		info.text = StringDataManager.GetString("POPUPS", "IOS_DISCONNECT_POPUP");
		this.StopAllCoroutines ();
	}
}
