/*
 * Offers free bankrupt coins or a subscription. Show hides WebViewPopup and fills the labels. Get
 * claims the coins and closes the popup; Subscribe loads StoreScene.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeChargePopup : Popup {
	public Text TitleText;
	public Text DescriptionText;
	public Text FreeText;
	public Text DoubleText;
	public Text GetButtonText;
	public Text SubscribeButtonText;

	public void SetupString(){
		TitleText.text = StringDataManager.GetString("POPUPS", "FCHARGE_TITLE");
		DescriptionText.text = StringDataManager.GetString("POPUPS", "FCHARGE_DESC");
		FreeText.text = StringDataManager.GetString("POPUPS", "FCHARGE_FREE");
		DoubleText.text = StringDataManager.GetString("POPUPS", "FCHARGE_DOUBLE");
		GetButtonText.text = StringDataManager.GetString("POPUPS", "FCHARGE_GETBTN");
		SubscribeButtonText.text = StringDataManager.GetString("POPUPS", "FCHARGE_SUBBTN");
	}

	public override void Show(){
		base.Show ();
		PopupManager.HidePopups (new string[]{ "WebViewPopup" });
		SetupString ();
	}

	/// <summary>
	/// ClaimBankrupt is called before Hide; the claim's result is not waited for here.
	/// </summary>
	public void GetCoins_Click(){
		SoundManager.instance.PlayButtonSound ();
		ServerManager.Instance.ClaimBankrupt ();
		Hide ();
	}

	/// <summary>
	/// Sets the static StoreScene.openedTabs to 1 after requesting the scene load; this popup is
	/// not hidden here.
	/// </summary>
	public void Subscribe_Click(){
		SoundManager.instance.PlayButtonSound ();
		SceneManager.LoadScene ("StoreScene");
		StoreScene.openedTabs = 1;
	}
}
