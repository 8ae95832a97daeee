using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Newtonsoft.Json;

public class PersonalMessagePopup : Popup
{
    public InputField PMField;
    public Text ErrorText;
    
    public Text TitleText;
    public Text DescriptionText;
    public Text WarningText;
    
    private string PMText = string.Empty;
    private bool pmInputEnd = false;

    public void SetupString()
    {
        TitleText.text = StringDataManager.GetString("POPUPS", "PERSONALMESSAGE_TITLE");
        DescriptionText.text = StringDataManager.GetString("POPUPS", "PERSONALMESSAGE_DESC");
        WarningText.text = StringDataManager.GetString("POPUPS", "PERSONALMESSAGE_WARNING");
    }
    
    public void OK_Click()
    {
        SoundManager.instance.PlayButtonSound();
     
        // Up to 75 characters. An empty message sends the localized INPUT_INTRODUCTION text
        // instead.
        if(PMText.Length > 75)
        {
            ErrorText.text = StringDataManager.GetString("NOTIFICATION", "PM_LONG");

        }
        else if (PMText.Length <= 0)
        {
            PopupManager.ShowPopup("LoadingTransactionPopup");
            ServerManager.Instance.ChangePersonalMessage(StringDataManager.GetString("NOTIFICATION", "INPUT_INTRODUCTION"));
            StartCoroutine( "answerWait" );
        }
        else
        {
            PopupManager.ShowPopup("LoadingTransactionPopup");
            ServerManager.Instance.ChangePersonalMessage(PMText);
            StartCoroutine( "answerWait" );
        }
    }
    
    public override void Show()
    {
        base.Show();
        SetupString();
        ErrorText.text = string.Empty;
        if (ServerManager.Instance.PlayerData != null)
        {
            PMField.text = ServerManager.Instance.PlayerData.PersonalMessage;
            PMText = PMField.text;
        }

        ServerManager.Instance.OnProfilePerEdit += HandleOnProfilePerEdit;
        ServerManager.Instance.OnServerError += HandleOnServerError;
    }
    
     #region SocketEventHandle
    
    void HandleOnServerError(string JsonData)
    {
        ErrorReport error = JsonConvert.DeserializeObject<ErrorReport>(JsonData);
        // The loading popup is closed on every server error, not only on E3 codes.
        PopupManager.HidePopups(new string[] { "LoadingTransactionPopup" });
        if (error.ErrorCode.Contains("E3"))
        {
            // ErrorMessage holds one entry per language, indexed by the active language's value.
            ErrorText.text = error.ErrorMessage[(int)StringDataManager.ActiveLanguages];
        }
    }

    void HandleOnProfilePerEdit(string JsonData)
    {
        PopupManager.HidePopups(new string[] { "LoadingTransactionPopup" });

        ProfileScene profileScene = SceneManager.CurrentScene as ProfileScene;
        // Stores PMText as typed, which differs from what was sent when the introduction text
        // replaced an empty message.
        profileScene.PersonalMessage.text = PMText;
        ServerManager.Instance.PlayerData.PersonalMessage = PMText;

        Hide();
    }
    
    public override void Hide()
    {
        ServerManager.Instance.OnProfilePerEdit -= HandleOnProfilePerEdit;
        ServerManager.Instance.OnServerError -= HandleOnServerError;
        base.Hide ();
    }
    #endregion
    
    public void OnEditPMChange(string value)
    {
        // Clearing the field mid-edit keeps the previous message cached. Ending the edit restores
        // it to the field.
        if (PMField.text.Length == 0 &&
            PMText.Length > 1 &&
            !pmInputEnd)
        {
            //Do nothing
            return;
        }
        else
        {
            pmInputEnd = false;
			PMText = PMField.text;
        }
    }
    public void OnEditPMEnd(string value)
    {
        pmInputEnd = true;
        PMField.text = PMText;
    }
    
    /// <summary>
    /// Started by name in OK_Click. It closes the popup after 5 seconds even if the server never
    /// answers.
    /// </summary>
    IEnumerator answerWait()
	{
		yield return new WaitForSeconds(5f);
		Hide();
	}
}
