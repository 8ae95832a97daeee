/*
 * Popup for entering a referral code. Show subscribes to two ServerManager events and Hide removes
 * them, so every close should go through Hide to avoid leftover handlers. SendReferralCode sends
 * the code and opens a loading popup; the success or error handler then hides it, either closing
 * this popup with a fade message or showing a localized error.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class ReferralPopup : Popup
{
	public InputField ReferralCodeInputField;
	public Text ErrorText;
	/// <summary>
	/// Set when editing ends, letting OnEditRefeChange accept the next change even if it is empty.
	/// </summary>
	bool refeInputEnd = false;
	string refeText = string.Empty;

	public Text TitleText;
	public Text DescriptionText;
	public Text EnterText;
	public Text PlaceholderText;

	void SetupString()
	{
		TitleText.text = StringDataManager.GetString("POPUPS", "REFERRAL_TITLE");
		DescriptionText.text = StringDataManager.GetString("POPUPS", "REFERRAL_DESCRIPTION");
		EnterText.text = StringDataManager.GetString("POPUPS", "REFERRAL_ENTER");
		PlaceholderText.text = StringDataManager.GetString("POPUPS", "REFERRAL_PLACEHOLDER");
	}

	public override void Show ()
	{
		base.Show ();
		SetupString();
		ErrorText.gameObject.SetActive(false);
		ServerManager.Instance.OnInputReferralCodeSuccess += HandleOnInputReferralCodeSuccess;
		ServerManager.Instance.OnServerError += HandleOnServerError;
	}

	void HandleOnServerError (string JsonData)
	{
		ErrorReport response = JsonConvert.DeserializeObject<ErrorReport>(JsonData);
		// Only error codes containing "E5" are shown here; others just close the loading popup.
		// The message array is indexed by the active language's enum value.
		if(response.ErrorCode.Contains("E5"))
		{
			ErrorText.gameObject.SetActive(true);
			ErrorText.text = response.ErrorMessage[(int)StringDataManager.ActiveLanguages];
		}
		PopupManager.HidePopups(new string[] { "LoadingTransactionPopup" });
	}

	void HandleOnInputReferralCodeSuccess (string JsonData)
	{
		PopupManager.HidePopups(new string[] { "LoadingTransactionPopup" });
		Hide();
		PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("NOTIFICATION", "REFERRAL_SUCCESS"), Color.cyan);
	}


	public void SendReferralCode()
	{
		SoundManager.instance.PlayButtonSound();
		ServerManager.Instance.InputReferralCode(ReferralCodeInputField.text);
		PopupManager.ShowPopup("LoadingTransactionPopup");
	}

	public void OnClose()
	{
		SoundManager.instance.PlayButtonSound();
		Hide();
	}

	public override void Hide ()
	{
		ServerManager.Instance.OnInputReferralCodeSuccess -= HandleOnInputReferralCodeSuccess;
		ServerManager.Instance.OnServerError -= HandleOnServerError;
		base.Hide ();
	}

	public void OnEditRefeChange(string value)
	{
		// While editing, a change that empties the field after more than one character was stored
		// is ignored, so refeText keeps the earlier code; e.g. stored "ABC", field cleared, flag
		// false: returns early.
		if (ReferralCodeInputField.text.Length == 0 && refeText.Length > 1)
		if (!refeInputEnd)
			return;
		refeInputEnd = false;
		refeText = ReferralCodeInputField.text;
	}

	public void OnEditRefeEnd(string value)
	{
		refeInputEnd = true;
		// Puts the stored code back into the field, undoing an ignored clear.
		ReferralCodeInputField.text = refeText;
	}
}
