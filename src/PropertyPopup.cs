/*
 * Shows the details of one property ID using PropertyDataManager and localized strings, then picks
 * a button set for where it was opened from. Show fills every field and leaves the buy and gift
 * buttons on. SetUpForProfilePopup, called afterwards, leaves only OK. SetUpForProfileScene shows
 * sell and gift-owned with the sell price, and reads the propertyID that Show stored. Selling
 * subscribes HandleSellProperty to the server's OnSellProperty event. On the reply, the handler
 * unsubscribes, stores the new in-hand money, updates the ProfileScene labels and decrements the
 * scene's current item.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class PropertyPopup : Popup {
	public PropertyCategory propertyType;
	public int propertyID;

	public Text txtName;
	public Image thisImage;
	public Text txtBonus;
	public GameObject bonusObject;
	public Text txtDesc;
	public Text txtSpec1,txtSpec2,txtSpec3,txtSpec4,txtSpec5;
	public Text txtVal1,txtVal2,txtVal3,txtVal4,txtVal5;
	public Text txtPrice;


	public GameObject BuyButton;
	public GameObject GiftButton;
	public GameObject OkButton;
	public GameObject GiftOwnedButton;
	public GameObject SellButton;
	public Text SellPrice;


	/// <summary>
	/// Any value assigned here is replaced in Awake by the Image component on this object.
	/// </summary>
	public Image DimBG;

    //Text
    public Text CloseText;
    public Text GiftText;
    public Text GiftOwnedText;

    #region Setup string
    void SetupString()
    {
        CloseText.text = StringDataManager.GetString("OTHER", "CLOSE");
        GiftText.text = StringDataManager.GetString("POPUPS", "GTF_GIFTTOFRIEND");
        GiftOwnedText.text = StringDataManager.GetString("POPUPS", "GTF_GIFTTOFRIEND");
    }
    #endregion

    void Awake()
	{
		DimBG = GetComponent<Image>();

		// The background is fully transparent in RoomScene and dimmed to alpha 200 of 255
		// everywhere else.
		if(SceneManager.CurrentScene.GetType()==typeof(RoomScene))
		{
			DimBG.color = new Color32(0,0,0,0);
		}
		else
		{
			DimBG.color = new Color32(0,0,0,200);
		}
	}

	public void OnClick()
	{
		Hide();
	}
	
	
	public void SetPropertyParameter()
	{
		// i builds the string keys. For example, ID 7 gives "PROP7_NAME" and "PROP7_SPEC3".
		int i =propertyID;
		
		thisImage.sprite = Resources.Load("Images/Property Icons/prop"+PropertyDataManager.Data[propertyID].ImageCode,typeof(Sprite))as Sprite;
		thisImage.SetNativeSize();					
		txtName.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_NAME");
		
		txtDesc.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_DESC");
		
		txtSpec1.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_SPEC1");
		txtSpec2.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_SPEC2");
		txtSpec3.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_SPEC3");
		txtSpec4.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_SPEC4");
		txtSpec5.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_SPEC5");
		
		txtVal1.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_VAL1");
		txtVal2.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_VAL2");
		txtVal3.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_VAL3");
		txtVal4.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_VAL4");
		txtVal5.text = StringDataManager.GetString("PROPERTY","PROP"+i+"_VAL5");

		// A spec label is blanked when its value string is empty, so a label never shows without a
		// value.
		if(txtVal1.text == string.Empty) txtSpec1.text =string.Empty;
		if(txtVal2.text == string.Empty) txtSpec2.text =string.Empty;
		if(txtVal3.text == string.Empty) txtSpec3.text =string.Empty;
		if(txtVal4.text == string.Empty) txtSpec4.text =string.Empty;
		if(txtVal5.text == string.Empty) txtSpec5.text =string.Empty;
		
		// The bonus row appears only when the bonus coin is positive.
		if(PropertyDataManager.Data[propertyID].BonusCoin > 0)
		{
			bonusObject.SetActive(true);
			txtBonus.text = CapsaUtilities.ConvertDisplayNumber(PropertyDataManager.Data[propertyID].BonusCoin) + " " + StringDataManager.GetString("OTHER","COINS");
		}
		else
		{
			bonusObject.SetActive(false);
		}
		
		// The Cash price type is labelled in diamonds; every other type is labelled in coins.
		if(PropertyDataManager.Data[propertyID].PriceType == PriceTagType.Cash)
		{
			txtPrice.text = StringDataManager.GetString("OTHER","BUY_FOR")+ " " + MoneyTranslator.translatedComma(PropertyDataManager.Data[propertyID].Price) + " "+StringDataManager.GetString("OTHER", "DIAMONDS");
		}
		else
		{
            txtPrice.text = StringDataManager.GetString("OTHER", "BUY_FOR") + " " + MoneyTranslator.translatedComma(PropertyDataManager.Data[propertyID].Price) + " " + StringDataManager.GetString("OTHER", "COINS");
        }
	}
	
	/// <summary>
	/// The ID must be set before SetPropertyParameter reads it, and the buttons default to buy and
	/// gift.
	/// </summary>
	public void Show(int Id)
	{
        SetupString();
		propertyID = Id;
		
		SetPropertyParameter();
		
		OkButton.SetActive(false);
		BuyButton.SetActive(true);
		GiftButton.SetActive(true);
		GiftOwnedButton.SetActive(false);
		SellButton.SetActive(false);
	}
	/// <summary>
	/// Called after Show to replace its buttons; it also hides the bonus row that
	/// SetPropertyParameter may have turned on.
	/// </summary>
	public void SetUpForProfilePopup()
	{
		OkButton.SetActive(true);
		BuyButton.SetActive(false);
		GiftButton.SetActive(false);
		GiftOwnedButton.SetActive(false);
		SellButton.SetActive(false);
		bonusObject.SetActive(false);
	}
	
	
	public void SetUpForProfileScene()
	{
		OkButton.SetActive(false);
		BuyButton.SetActive(false);
		GiftButton.SetActive(false);
		SellButton.SetActive(true);
		GiftOwnedButton.SetActive(true);
		bonusObject.SetActive(false);
		
		PropertyData data = PropertyDataManager.Data[propertyID];
		// The displayed price is the calculated sell price, not the data price used for buying.
		int price =CapsaUtilities.CalculatePropertySellPrice(data);
		SellPrice.text = StringDataManager.GetString("OTHER","SELL_FOR")+" "+MoneyTranslator.translatedComma(price)+" "+StringDataManager.GetString("OTHER", "COINS");
	}

	public void GiftPropertyToFriends()
	{
		// Guest logins get a sign-in question instead of the gift popup, and this popup hides in
		// both branches.
		if(ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
		{
			PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION","NEED_SIGN_IN"),StringDataManager.GetString("OTHER","SIGN_IN"),StringDataManager.GetString("OTHER","CANCEL"),()=>{
				
				PopupManager.ShowPopup("SignInPopup");
			});
		}
		else
		{
			PopupManager.ShowGiftToFriendPopup(propertyID,true);
		}
		
		Hide();
	}
	
	public void BuyProperty()
	{
		SoundManager.instance.PlayButtonSound();

		if(ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
		{
			PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION","NEED_SIGN_IN"),StringDataManager.GetString("OTHER","SIGN_IN"),StringDataManager.GetString("OTHER","CANCEL"),()=>{
				
				PopupManager.ShowPopup("SignInPopup");
            });
        }

        else
        {
            // Cash-priced properties are bought with diamonds and others with coins; the recipient
            // list holds only the player's own ID.
            if (PropertyDataManager.Data[propertyID].PriceType == PriceTagType.Cash)
            {
                ServerManager.Instance.BuyPropertyUseDiamond(propertyID, new List<int>() { ServerManager.Instance.PlayerID });
            }
            else
            {
                ServerManager.Instance.BuyProperty(propertyID, new List<int>() { ServerManager.Instance.PlayerID });
            }
		}
		
		Hide();
	}
	
	public void SellProperty()
	{
		
		SoundManager.instance.PlayButtonSound();
		PopupManager.ShowPopup("LoadingTransactionPopup");
		// The handler is subscribed before the request is sent, and it removes itself on the
		// reply, so repeated sales do not stack handlers.
		ServerManager.Instance.OnSellProperty+=HandleSellProperty;
		ServerManager.Instance.SellProperty(propertyID);
	}
	
	public void HandleSellProperty(string jsonData)
	{
		PopupManager.HidePopups(new string[]{"LoadingTransactionPopup"});
		ServerManager.Instance.OnSellProperty-=HandleSellProperty;
		// The reply must carry an InHandMoney field, which is read as a long.
		JObject jsonObject = JObject.Parse(jsonData);
		long InHand = (long)jsonObject["InHandMoney"];

		// The cast assumes ProfileScene, where selling is set up and where CurrentItem was
		// assigned on click.
		ProfileScene profileScene = SceneManager.CurrentScene as ProfileScene;
		
		ServerManager.Instance.PlayerData.InHandMoney = InHand;
		
		profileScene.InHandMoney.text=CapsaUtilities.ConvertDisplayNumber(InHand);
		// The same amount is shown twice: abbreviated, and with grouped thousands through
		// "{0:n0}", for example 1234567 as "1,234,567" in cultures that use commas.
		profileScene.CurrentCoins.text=string.Format("{0:n0}",InHand);
			
		profileScene.CurrentItem.DecreaseItem();
		Hide();
	}
	
	public void GiftOwnedPropertyToFriends()
	{
		// No guest check is made here, and false is passed where GiftPropertyToFriends passes
		// true.
		PopupManager.ShowGiftToFriendPopup(propertyID,false);
		Hide();
	}
}
