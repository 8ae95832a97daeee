/*
 * Asks the player to confirm entry to a tournament round. The caller sets enterCoins, useVip,
 * errMessage and roundNum, then calls Localize. Localize shows either the entry text with cancel
 * and OK, or an error with only a shop button. OK shows a loading popup and sends a
 * PLAY_TOURNAMENT extension request carrying the round number.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class TournamentInPopup : Popup
{
	public Text contenttext;
	public Text cancelBtnText;
	public Text okBtnText;
	public Text shopBtnText;

	public GameObject cancelBtn;
	public GameObject okBtn;
	public GameObject shopBtn;

	[HideInInspector]
	public int enterCoins;
	[HideInInspector]
	public bool useVip;
	[HideInInspector]
	public bool errMessage;
	[HideInInspector]
	public string roundNum = "";

	public override void Show()
	{
		base.Show ();
	}

	public override void Hide()
	{
		base.Hide ();
	}

	public void Localize()
	{
		// The error state replaces both confirm buttons with the shop button only.
		if (errMessage == false)
		{
			// The VIP text takes only the round and leaves out the entry coin amount.
			if (useVip == false)
				contenttext.text = string.Format(StringDataManager.GetString ("POPUPS", "TOURNAMENT_IN_CONTENT"),roundNum,CapsaUtilities.ConvertDisplayNumber(enterCoins));
			else
				contenttext.text = string.Format(StringDataManager.GetString ("POPUPS", "TOURNAMENT_IN_VIP_CONTENT"),roundNum);
			cancelBtnText.text = StringDataManager.GetString ("POPUPS", "RESTRICT_CANCEL");
			okBtnText.text = StringDataManager.GetString ("POPUPS", "RESTRICT_OK");

			cancelBtn.SetActive (true);
			okBtn.SetActive (true);
			shopBtn.SetActive (false);
		}
		else
		{
			contenttext.text = string.Format(StringDataManager.GetString ("TOURNAMENT", "NOT_ENTER_TOUNAMENT_ROOM"));
			shopBtnText.text = string.Format(StringDataManager.GetString ("POPUPS", "SENDGIFT_GOTOSTORE"));

			cancelBtn.SetActive (false);
			okBtn.SetActive (false);
			shopBtn.SetActive (true);
		}
	}

	public void OnCancel()
	{
		SoundManager.instance.PlayButtonSound();
		Hide();
	}

	public void OnOk()
	{
		SoundManager.instance.PlayButtonSound();
		sendEnterTournamentRoom ();
	}

	public void OnGotoShop()
	{
		SoundManager.instance.PlayButtonSound();
		
		SceneManager.LoadScene("StoreScene");
		StoreScene.openedTabs=0;
	}


	//--------------------functions---------------------------------
	public void  sendEnterTournamentRoom()
	{
		// The loading popup is shown before sending, and nothing in this class hides it again.
		PopupManager.ShowLoadingPopup(StringDataManager.GetString("OTHER", "ENTERING"));

		ISFSObject param = new SFSObject();
		// roundNum must parse as an int; its default empty string would make int.Parse throw a
		// FormatException.
		param.PutInt (ServerConstant.TOURNAMENT_ROUND, int.Parse (roundNum));
		ServerManager.Instance.MServer.Send(new ExtensionRequest (ServerConstant.PLAY_TOURNAMENT, param));
	}
}
