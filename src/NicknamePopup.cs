using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class NicknamePopup : Popup
{
    public InputField NicknameField;
    public Text ErrorText;
	public Text DescriptionText;
    
    public GameObject FreeNicknameButton;
    public GameObject PaidNicknameButton;
    
    private string chNickName = string.Empty;
    private bool nickInputEnd = false;
    
    public Text TitleText;
    
    /// <summary>
    /// Only the title is localized here. The description is set in Show from the free/paid flag.
    /// </summary>
    private void SetupString()
    {
		TitleText.text = StringDataManager.GetString("POPUPS", "NICKNAME_TITLE");
    }
    
    public void OK_Click()
    {
        SoundManager.instance.PlayButtonSound();
        
        // Length is checked on the cached chNickName, not the field, and allows 6 to 16 characters
        // inclusive.
        if(chNickName.Length > 16)
        {
        	ErrorText.text = StringDataManager.GetString("NOTIFICATION", "NICKNAME_LONG");
        }
        else if(chNickName.Length < 6)
        {
            ErrorText.text = StringDataManager.GetString("NOTIFICATION", "NICKNAME_SHORT");
        }
        else
        {
            PopupManager.ShowPopup("LoadingTransactionPopup");
            ServerManager.Instance.ChangeNickname(chNickName);
            // Started by name, so the method must stay named answerWait. It closes the popup after
            // 5 seconds unless a reply closed it first or an error shown here stopped it.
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
            NicknameField.text = ServerManager.Instance.PlayerData.Nickname;
            chNickName = NicknameField.text;
        }
        
        
        // FreeNickname 1 offers the free change and 0 the paid one. Buttons and description follow
        // the same flag.
        FreeNicknameButton.SetActive(ServerManager.Instance.PlayerData?.FreeNickname == 1);
        PaidNicknameButton.SetActive(ServerManager.Instance.PlayerData?.FreeNickname == 0);
		
		if(ServerManager.Instance.PlayerData?.FreeNickname == 1)
		{
			DescriptionText.text = StringDataManager.GetString("NOTIFICATION", "FREE_NICKNAME");
		}
		else
		{
			DescriptionText.text = StringDataManager.GetString("NOTIFICATION", "PAID_NICKNAME");
		}

        // Subscribed on every Show and removed in Hide. A second Show without a Hide in between
        // subscribes twice.
        ServerManager.Instance.OnProfileNickEdit += HandleOnProfileNickEdit;
        ServerManager.Instance.OnServerError += HandleOnServerError;
    }
    
    public void OnEditNickChange(string value)
    {
        // Clearing the field while editing keeps the previous nickname cached, as long as it is
        // longer than one character.
        if (NicknameField.text.Length == 0 &&
            chNickName.Length > 1 &&
            !nickInputEnd)
        {
            //Do nothing
            return;
        }
        else
        {
            nickInputEnd = false;
            chNickName = NicknameField.text;
        }
    }

    
    public void OnEditNickEnd(string value)
    {
        nickInputEnd = true;
        // Ending the edit puts the cached value back, so an emptied field shows the last kept
        // nickname.
        NicknameField.text = chNickName;
    }
    
    
    #region SocketEventHandle
    
    void HandleOnServerError(string JsonData)
    {
        ErrorReport error = JsonConvert.DeserializeObject<ErrorReport>(JsonData);

        // Only error codes containing "E3" are shown here, and the popup then stays open with them.
        // Other errors leave the popup as it is.
        if (error.ErrorCode.Contains("E3"))
        {
            ErrorText.text = error.ErrorMessage[0];
            StopCoroutine("answerWait");
        }
    }

    void HandleOnProfileNickEdit(string JsonData)
    {
        PopupManager.HidePopups(new string[] { "LoadingTransactionPopup" });

        // Writes to the profile screen labels, so this expects the current scene to be a
        // ProfileScene.
        ProfileScene profileScene = SceneManager.CurrentScene as ProfileScene;
        profileScene.Nickname.text = chNickName;
        ServerManager.Instance.PlayerData.Nickname = chNickName;
        if(ServerManager.Instance.PlayerData.FreeNickname == 0)
        {
        	// A paid change deducts 100000 locally, e.g. 250000 becomes 150000.
        	ServerManager.Instance.PlayerData.InHandMoney = ServerManager.Instance.PlayerData.InHandMoney - 100000;
            profileScene.InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(ServerManager.Instance.PlayerData.InHandMoney);
            profileScene.CurrentCoins.text = string.Format("{0:n0}", ServerManager.Instance.PlayerData.InHandMoney);
        }
        // After any successful change the next one is paid.
        ServerManager.Instance.PlayerData.FreeNickname = 0;

        Hide();
    }
    
    public override void Hide()
    {
        ServerManager.Instance.OnProfileNickEdit -= HandleOnProfileNickEdit;
        ServerManager.Instance.OnServerError -= HandleOnServerError;
        base.Hide ();
    }
    #endregion
    
    void Update ()
    {
    }
    
     IEnumerator answerWait()
	{
		yield return new WaitForSeconds(5f);
		Hide();
	}
}
