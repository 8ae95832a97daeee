/*
 * Lets the player give coins to another player. Show(int, string, long) fills the texts and caps
 * the slider at the largest preset step within 30% of the balance. It also subscribes to the
 * server's send-gift completion event, which Hide removes. The slider holds an index into a fixed
 * ladder of amounts, not a coin value, and GetAmount turns that index into coins. SendButton_Click
 * sends the request; the completion handler closes the popup, shows a success message and stores
 * the new balance from the reply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Newtonsoft.Json.Linq;

public class TransferCoinsPopup : Popup {

    public Text DescriptionText;
    public Text BalanceText;
    public Text MinText;
    public Text MaxText;
    public Text SelectedValue;
    public Slider AmountSlider;
    /// <summary>
    /// Coin amount for each slider index, rebuilt on every Show; index 0 is 500 and index 14 is
    /// 1000000.
    /// </summary>
    private List<long> predefinedValues;
    /// <summary>
    /// Receiver's player id; the parameterless Show sets 0, which SendButton_Click treats as no
    /// target.
    /// </summary>
    private int targetID;

    /// <summary>
    /// Used only for the minimum label.
    /// </summary>
    public long MinValue = 500;
    /// <summary>
    /// Overwritten by Show with 30% of the balance before it is read.
    /// </summary>
    public long MaxValue = 1000;

    public Text TitleText;
	public Text SendText;
    private void SetupString()
    {
        TitleText.text = StringDataManager.GetString("POPUPS", "TRANSFERCOINS_TITLE");
        SendText.text = StringDataManager.GetString("POPUPS", "TRANSFERCOINS_SEND");
    }

    #region OVERRIDE

    void SetPredefinedValues()
    {
        predefinedValues = new List<long>();
        predefinedValues.Add(500);
        predefinedValues.Add(1000);
        predefinedValues.Add(2000);
        predefinedValues.Add(3000);
        predefinedValues.Add(4000);
        predefinedValues.Add(5000);
        predefinedValues.Add(6000);
        predefinedValues.Add(8000);
        predefinedValues.Add(10000);
        predefinedValues.Add(20000);
        predefinedValues.Add(50000);
        predefinedValues.Add(100000);
        predefinedValues.Add(250000);
        predefinedValues.Add(500000);
        predefinedValues.Add(1000000);
    }

    /// <summary>
    /// Rounds the slider value to the nearest index and returns that ladder entry; values outside 0
    /// to below 15 give 0.
    /// </summary>
    public long GetAmount()
    {
        if ((AmountSlider.value >= 0) && (AmountSlider.value < 15))
        {
            return predefinedValues[Mathf.RoundToInt(AmountSlider.value)];
        }
        else
        {
            return 0;
        }
    }   

    public override void Show()
    {
        // Placeholder data with id 0, so Send does nothing from this view.
        Show(0, "Template", 9999999);
    }

    public void Show(int PlayerID,string Nickname, long balance)
    {
        SetupString();
        targetID = PlayerID;
        SetPredefinedValues();
        // Integer 30% of the balance, rounded down: 10000 gives 3000, and 1666 gives 499.
        MaxValue = balance * 3 / 10;

        // Finds the largest step that fits under the cap. If none fits (cap below 500), the
        // smallest step is the maximum, and the server refuses it as over the cap.
        for(int i = predefinedValues.Count - 1; i >= 0; i--)
        {
            if(MaxValue>=predefinedValues[i] || i == 0)
            {
                MaxText.text = string.Format("{0}", CapsaUtilities.ConvertDisplayNumber(predefinedValues[i]));
                AmountSlider.maxValue = i;
                break;
            }
        }

        // Starts at the middle step: with maxValue 3 (balance 10000), Mathf.Round(1.5) gives 2, so
        // 2000 is preselected.
        AmountSlider.value = Mathf.Round(AmountSlider.maxValue / 2);
        SelectedValue.text = CapsaUtilities.ConvertDisplayNumber(GetAmount());
        DescriptionText.text = string.Format(StringDataManager.GetString("NOTIFICATION", "TRANSFER_COIN_CONFIRMATION"),Nickname);
        BalanceText.text = string.Format(StringDataManager.GetString("NOTIFICATION", "YOUR_BALANCE"), balance);
        MinText.text = string.Format("{0}",CapsaUtilities.ConvertDisplayNumber(MinValue));
        base.Show();
        ServerManager.Instance.OnCompleteSendGift += HandleOnCompleteSendGift;
    }

    void HandleOnCompleteSendGift(string JsonData)
    {
        // Hide runs first, which also unsubscribes this handler.
        Hide();
        JObject resonseData = JObject.Parse(JsonData);
        PopupManager.HidePopups("PlayerProfilePopup");
        PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("NOTIFICATION", "SENT_COINS_SUCCESS"), new Color(124.0f/255, 239.0f/255,1));
        // The balance comes from the server's reply rather than being computed locally.
        ServerManager.Instance.PlayerData.InHandMoney =(long)resonseData["InHandMoney"];
    }

    public override void Hide()
    {
        ServerManager.Instance.OnCompleteSendGift -= HandleOnCompleteSendGift;
        base.Hide();
    }
    #endregion

    #region EVENT HANDLER

    public void OnAmountSliderValueChange()
    {
        SelectedValue.text = CapsaUtilities.ConvertDisplayNumber(GetAmount());
    }

    public void CloseButtonClick()
    {
        SoundManager.instance.PlayButtonSound();
        Hide();
    }

    public void SendButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        // Only a positive target id sends; the amount is the ladder value at the slider's current
        // index.
        if (targetID > 0)
        {
            SFSObject obj = new SFSObject();
            obj.PutInt(ServerConstant.USER_ID,targetID);
            obj.PutLong(ServerConstant.COINS , GetAmount());
            ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.SEND_COIN_TO_USER, obj));
        }
    }

    public void PlusButton_Click()
    {
        // Steps one index up and holds the value at maxValue; MinusButton_Click mirrors this at
        // minValue.
        AmountSlider.value++;
        if (AmountSlider.value > AmountSlider.maxValue)
        {
            AmountSlider.value = AmountSlider.maxValue;
        }
    }

    public void MinusButton_Click()
    {
        AmountSlider.value--;
        if(AmountSlider.value<AmountSlider.minValue)
        {
            AmountSlider.value = AmountSlider.minValue;
        }
    }
    #endregion
}
