/*
 * Shows one capsa girl for sale and handles her bonus tooltip and purchase. Init reads the public
 * fields, which must be set beforehand, and fills the name, price, duration and localized texts.
 * SetBonusAttachment then fills one slot per entry of listBonusAttachment. SetTooltip toggles a
 * shared tooltip over a slot and starts a timer that FixedUpdate advances through
 * DisablingTooltip, closing the tooltip after three seconds. BuyCapsaGirl_Click sends a non-guest
 * player's purchase to ServerManager by CapsaGirlsStoreID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoreCapsagirlObjects : MonoBehaviour
{
    public int CapsaGirlsStoreID;
    public string nameCapsagirl;
    public int coinsCapsagirl;
    public int priceCapsagirl;
    public Sprite spriteCapsagirl;
    public bool isAvailable;
    public int expireDate;
    private StoreScene storeScene;
    public int bonusAttachment;
    /// <summary>
    /// Bonus IDs. Each one indexes bonusEffectSprite and forms the BONUS&lt;id&gt;_SHORTDESC and
    /// BONUS&lt;id&gt;_LONGDESC string keys.
    /// </summary>
    public List<int> listBonusAttachment;
    public List<Sprite> bonusEffectSprite;
    public Text girlNickName;
    public Text girlContent;
    public Text txtName;
    public Text txtCoins;
    public Text txtVipInfo;
    public Image imageCoins;
    public Text txtPrice;
    public Text txtExpireDate;
    public Image imageCapsagirl;
    public GameObject tooltipBonus;
    public RectTransform tooltipContainer;
    public ContentSizeFitter sizerTooltip;
    public RectTransform rectTxtTooltip;
    public Text txtTooltipBonus;
    public Text txtShownTooltip;
    public List<Image> imageBonusAttachment;
    public List<Image> imageBuffAttachment;
    public List<Text> txtBuffAttachment;
    public Text BuyForText;
    public bool isTooltipActive;
    public float timeToCloseTooltip;

    private void SetupString() {
        BuyForText.text = StringDataManager.GetString("OTHER", "BUY_FOR");      
    }

    private void FixedUpdate()
    {
        DisablingTooltip();
    }

    public void Init()
    {
        SetupString();
        storeScene = SceneManager.CurrentScene as StoreScene;

        txtName.text = nameCapsagirl;
        txtPrice.text = translatedPriceCapsaGirl();
        // SetBonusAttachment, called at the end of Init, replaces this text whenever
        // coinsCapsagirl is positive.
        txtCoins.text = translatedCoinsCapsaGirl();
        txtExpireDate.text = StringDataManager.GetString("OTHER", "DURATION") + string.Format(StringDataManager.GetString("OTHER", "DAYS"), expireDate);
        girlNickName.text = StringDataManager.GetString("CAPSAGIRL", "CAPSAGIRL_NICKNAME_" + CapsaGirlsStoreID.ToString());
        girlContent.text = StringDataManager.GetString("CAPSAGIRL", "CAPSAGIRL_STORE_" + CapsaGirlsStoreID.ToString());
        txtVipInfo.text = StringDataManager.GetString("SCENES", "CAPSAGIRL_VIPROOM_INFO");
        imageCapsagirl.sprite = spriteCapsagirl;
        imageCapsagirl.SetNativeSize();
        
        SetBonusAttachment();
    }

    private string translatedCoinsCapsaGirl()
    {
        // Keeps only the digits past the sixth from the right. For 12500000, the reversed string
        // is 00000521, indices 6 and 7 give 21, and reversing back yields 12. Amounts below
        // 1,000,000 give an empty string.
        string inputReversed = reverseString(coinsCapsagirl.ToString());
        string tweakedText = string.Empty;
        for(int a=0;a<inputReversed.Length;a++)
        {
            if (a > 5)
            {
                tweakedText = tweakedText.Insert(tweakedText.Length, inputReversed[a].ToString());
                print("the coins > M: "+inputReversed[a].ToString());
            }
        }
        
        return reverseString(tweakedText);
    }

    /// <summary>
    /// Adds a comma after every third digit counted from the right. For 1234567, the reversed
    /// string 7654321 becomes 765,432,1, which reverses to 1,234,567. The length check stops a
    /// leading comma when the digit count is a multiple of three, so 123456 gives 123,456.
    /// </summary>
    private string translatedPriceCapsaGirl()
    {
        string inputReversed = reverseString(priceCapsagirl.ToString());
        string tweakedPrice = string.Empty;
        for (int a = 0; a < inputReversed.Length; a++)
        {
            tweakedPrice = tweakedPrice.Insert(tweakedPrice.Length, inputReversed[a].ToString());
            int b = (a + 1) % 3;
            if (b == 0 && (a+1) < inputReversed.Length)
                tweakedPrice = tweakedPrice.Insert(tweakedPrice.Length, ",");
        }

        return reverseString(tweakedPrice);
    }

    private string reverseString(string input)
    {
        string output = string.Empty;
        int fi = input.Length - 1;
        for (int a = 0; a < input.Length; a++)
        {
            output = output.Insert(output.Length, input[fi - a].ToString());
        }
        
        return output;
    }

    private void SetBonusAttachment()
    {
        // The slot count comes from imageBonusAttachment. The first listBonusAttachment.Count
        // slots are shown and the rest hidden, so txtBuffAttachment and imageBuffAttachment need
        // at least as many entries as there are shown slots. With bonuses [2, 5] and three slots,
        // slots 0 and 1 show bonus 2 and bonus 5, and slot 2 is hidden.
        for (int a = 0; a < imageBonusAttachment.Count; a++)
        {
            if (a < listBonusAttachment.Count)
            {
                (imageBonusAttachment[a]).gameObject.SetActive(true);
                txtBuffAttachment[a].text = StringDataManager.GetString("CAPSAGIRL", "BONUS" + getBonusList(a) + "_SHORTDESC");
                imageBuffAttachment[a].sprite = bonusEffectSprite[getBonusList(a)];
            }
            else
            {
                (imageBonusAttachment[a]).gameObject.SetActive(false);
            }
        }

        if (coinsCapsagirl > 0)
        {
            imageCoins.gameObject.SetActive(true);
            txtCoins.text = CapsaUtilities.ConvertDisplayNumber(coinsCapsagirl) + " "+StringDataManager.GetString("OTHER","COINS");
        }
        else
        {
            imageCoins.gameObject.SetActive(false);
        }
    }

    public void SetTooltip(int bonusID)
    {
        // Clicking the slot whose tooltip is already open closes it. Clicking another slot, or
        // clicking while the tooltip is hidden, moves the tooltip there and refills it.
        if (tooltipBonus.transform.position != imageBonusAttachment[bonusID].transform.position || !tooltipBonus.activeInHierarchy)
        {
            tooltipBonus.SetActive(true);
            txtTooltipBonus.text = StringDataManager.GetString("CAPSAGIRL", "BONUS" + getBonusList(bonusID) + "_LONGDESC");
            tooltipBonus.transform.position = imageBonusAttachment[bonusID].transform.position;
            ActivateTooltip();
            txtShownTooltip.text = txtTooltipBonus.text;
            // Forces the fitter to size the text now, so rectTxtTooltip's width is current when
            // the container is made 20 units wider and shifted left by a third of sizeDelta.x. For
            // example, when sizeDelta.x matches the width, text 280 wide gives a 300-unit
            // container at x -100.
            sizerTooltip.SetLayoutHorizontal();
            tooltipContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 20 + rectTxtTooltip.sizeDelta.x);
            tooltipContainer.anchoredPosition = new Vector2(-1f * (tooltipContainer.sizeDelta.x / 3f), tooltipContainer.anchoredPosition.y);
        }
        else
        {
            DisableTooltip();
        }
    }

    public void DisableTooltip()
    {
        // Acts only while the tooltip is shown. It also clears the timer flag, so DisablingTooltip
        // stops counting.
        if (tooltipBonus.activeInHierarchy)
        {
            tooltipBonus.SetActive(false);
            DeactivateTooltip();
        }
    }

    private int getBonusList(int bonusDescGetter)
    {
        return listBonusAttachment[bonusDescGetter];
    }

    public void ActivateTooltip()
    {
        isTooltipActive = true;
        timeToCloseTooltip = 0f;
    }

    public void DeactivateTooltip()
    {
        isTooltipActive = false;
        timeToCloseTooltip = 0f;
    }

    public void DisablingTooltip()
    {
        if (isTooltipActive)
        {
            // Runs from FixedUpdate, where Time.deltaTime is the fixed timestep. The tooltip
            // closes on the first step where the total passes 3 seconds.
            timeToCloseTooltip += Time.deltaTime;
            if (timeToCloseTooltip > 3f)
            {
                DisableTooltip();
                timeToCloseTooltip = 0f;
                isTooltipActive = false;
            }
        }
    }

    public void BuyCapsaGirl_Click()
    {
        SoundManager.instance.PlayButtonSound();
        // Plays the button sound first. A guest then only gets the sign-in prompt, and nothing is
        // bought.
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION", "NEED_SIGN_IN"), StringDataManager.GetString("OTHER", "SIGN_IN"), StringDataManager.GetString("OTHER", "CANCEL"), delegate ()
            {
                PopupManager.ShowPopup("SignInPopup");
            });
        }
        else
        {
            ServerManager.Instance.BuyCapsaGirlUseDiamond(CapsaGirlsStoreID);
        }
    }
}
