/*
 * Asks the player to sign up. It fills its texts from the POPUPS string table on each Show, and
 * its button opens SignUpPopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceSignUpPopup : Popup {
	public Text TitleText;
	public Text DescriptionText;
	public Text BenefitsText;
	public Text Benefit1Text;
	public Text Benefit2Text;
	public Text Benefit3Text;
	public Text BonusText;
	public Text ButtonText;

	public void SetupString(){
		TitleText.text = StringDataManager.GetString("POPUPS", "FSIGNUP_TITLE");
		DescriptionText.text = StringDataManager.GetString("POPUPS", "FSIGNUP_DESC");
		BenefitsText.text = StringDataManager.GetString("POPUPS", "FSIGNUP_BENEFITS");
		Benefit1Text.text = StringDataManager.GetString("POPUPS", "FSIGNUP_BENEFIT1");
		Benefit2Text.text = StringDataManager.GetString("POPUPS", "FSIGNUP_BENEFIT2");
		Benefit3Text.text = StringDataManager.GetString("POPUPS", "FSIGNUP_BENEFIT3");
		BonusText.text = StringDataManager.GetString("POPUPS", "FSIGNUP_BONUS");
		ButtonText.text = StringDataManager.GetString("POPUPS", "FSIGNUP_BTN");
	}

	public override void Show(){
		base.Show ();
        	SetupString ();
	}

	/// <summary>
	/// Opens SignUpPopup before hiding this popup.
	/// </summary>
	public void SignUp_Click(){
		SoundManager.instance.PlayButtonSound ();
		PopupManager.ShowPopup ("SignUpPopup");
		Hide ();
	}
}
