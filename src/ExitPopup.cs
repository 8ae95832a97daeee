/*
 * Confirms whether to leave the game. OnClick highlights Cancel and hides the popup. QuitGame
 * shows the loading transaction popup, highlights Exit and then calls Application.Quit after a
 * delay of 1 through CapsaUtilities.CallDelayedMethod.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ExitPopup : Popup {
	public Image ExitButton;
	public Image CancelButton;
	public Text DescriptionText;
	public Text ExitButtonText;
	public Text CancelButtonText;
    

	// Use this for initialization
	public void SetupString(){
		DescriptionText.text = StringDataManager.GetString("POPUPS", "EXIT_DESC");
		ExitButtonText.text = StringDataManager.GetString("POPUPS", "EXIT_BTN");
        CancelButtonText.text = StringDataManager.GetString("POPUPS", "EXIT_CANCEL");
	}

	public override void Show(){
		base.Show ();
		SetupString ();
	}

	/// <summary>
	/// Cancel path: swaps the highlight onto the Cancel button before hiding.
	/// </summary>
	public void OnClick(){
		SoundManager.instance.PlayButtonSound ();
		ExitButton.sprite = Resources.Load<Sprite> ("Images/ButtonNormal");
		CancelButton.sprite = Resources.Load<Sprite> ("Images/ButtonWithBorder");
		ExitButton.SetNativeSize ();
		CancelButton.SetNativeSize ();
		Hide ();
	}

	/// <summary>
	/// Application.Quit has no effect in the Unity editor, so there this leaves the loading popup
	/// shown.
	/// </summary>
	public void QuitGame(){
		PopupManager.ShowLoadingTransactionPopup (false, 0.0f);
		SoundManager.instance.PlayButtonSound ();
		ExitButton.sprite = Resources.Load<Sprite> ("Images/ButtonWithBorder");
		CancelButton.sprite = Resources.Load<Sprite> ("Images/ButtonNormal");
		ExitButton.SetNativeSize ();
		CancelButton.SetNativeSize ();
		CapsaUtilities.CallDelayedMethod (1,()=>{
			Application.Quit();
		});
	}
    
    
    IEnumerator DelayQuit(float timeSec)
    {
        yield return new WaitForSeconds(timeSec);
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }
}
