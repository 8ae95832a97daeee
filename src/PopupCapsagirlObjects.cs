/*
 * Fills one girl's card in the girl selection window and handles its buttons and bonus tooltip.
 * Init must run after the public fields (ID, name, sprite, isAvailable, isBought, expireDate,
 * listBonusAttachment) are set; it fills the texts and bonus icons and picks which of the buy or
 * change buttons appears. SetTooltip opens a bonus description at its icon, and FixedUpdate closes
 * it after three seconds. SelectCapsaGirl asks the server to make this girl active, and
 * HandleChangeActiveGirl stores the reply in PlayerData.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class PopupCapsagirlObjects : MonoBehaviour
{

    public int CapsaGirlsPopupID;
    public string nameCapsagirl;
    public int coinsCapsagirl;
    public int priceCapsagirl;
    public Sprite spriteCapsagirl;
    public bool isAvailable;
    public bool isBought;
    public string expireDate;

    public int bonusAttachment;
    /// <summary>
    /// Bonus IDs for this girl; each value picks a sprite from bonusEffectSprite and forms the
    /// BONUS{n} string keys, so it must be a valid index there.
    /// </summary>
    public List<int> listBonusAttachment;
    public List<Sprite> bonusEffectSprite;

    public Text girlContent;
    public Text txtName;
    public Text txtCoins;
    public Image imageCoins;
    public Text txtExpireDate;

    public Text txtAvailable;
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

    public Button btnChangeHer;
    public Button btnBuyHer;
    public GameObject LoadingCircle;

    public Text ChangeText;
    public Text GetText;

    /// <summary>
    /// State for the auto-close: isTooltipActive starts the count, and timeToCloseTooltip holds the
    /// seconds since the tooltip opened.
    /// </summary>
    public bool isTooltipActive;
    public float timeToCloseTooltip;

    private void SetupString()
    {
        ChangeText.text = StringDataManager.GetString("POPUPS", "GIRL_CHANGE");
        GetText.text = StringDataManager.GetString("POPUPS", "GIRL_GET");
    }

    void Start ()
    {
        
    }
	
	void FixedUpdate ()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the three-second close
        // counts fixed steps rather than rendered frames.
        DisablingTooltip();
    }

    public void Init()
    {
        SetupString();

        txtName.text = nameCapsagirl;

        txtExpireDate.text = StringDataManager.GetString("OTHER", "EXPIRY_DATE") + expireDate;
        // ID 0 never shows an expiry date; unavailable girls also hide it in the branch below.
        if (CapsaGirlsPopupID == 0) {
            txtExpireDate.gameObject.SetActive (false);
        }


        if (isAvailable)
        {
            txtAvailable.gameObject.SetActive(true);    
        }
        else
        {
            txtAvailable.gameObject.SetActive(false);
            txtExpireDate.gameObject.SetActive(false);
        }

        // The girl already active for the player gets an orange CURRENT label, and the others a
        // white AVAILABLE one.
        if (CapsaGirlsPopupID == (int)ServerManager.Instance.PlayerData.ActiveGirl)
        {
            txtAvailable.color = new Color32(255, 170, 0, 255);
            txtAvailable.text = StringDataManager.GetString("OTHER", "CURRENT");
        }
        else
        {
            txtAvailable.color = new Color32(255, 255, 255, 255);
            txtAvailable.text = StringDataManager.GetString("OTHER", "AVAILABLE");
        }

        girlContent.text = StringDataManager.GetString("CAPSAGIRL", "CAPSAGIRL_WINDOW_" + CapsaGirlsPopupID.ToString());

        ///// Setting for Bonus Attachment /////
        imageCapsagirl.sprite = spriteCapsagirl;
        SetBonusAttachment();
        // SetNativeSize runs after the sprite is assigned, so the image takes the new sprite's
        // pixel size.
        imageCapsagirl.SetNativeSize();
        DetectCapsaGirl();
    }

    private string translatedCoinsCapsaGirl()
    {
        string tempCoins = coinsCapsagirl.ToString();
        string hasilCoins = "";

        for (int i = 0; i < tempCoins.Length; i++)
        {
            if (i > 5)
            {
                hasilCoins = hasilCoins.Insert(hasilCoins.Length, tempCoins[i].ToString());
            }

        }

        print(hasilCoins);

        return hasilCoins;
    }

    private string translatedPriceCapsaGirl()
    {
        string tempPrice = priceCapsagirl.ToString();
        string hasilPrice = "";

        for (int i = 0; i < tempPrice.Length; i++)
        {
            hasilPrice = hasilPrice.Insert(hasilPrice.Length, tempPrice[i].ToString());
            int check = tempPrice.Length % 3;
            print(check);
            if (check == 0)
            {
                hasilPrice = hasilPrice.Insert(hasilPrice.Length, ",");
            }
        }
        print(hasilPrice);
        return hasilPrice;
    }

    private void SetBonusAttachment()
    {
        // One slot per image; slots past the end of listBonusAttachment are hidden. With three
        // images and two bonuses, for example, slots 0 and 1 show and slot 2 hides.
        for (int i = 0; i < imageBonusAttachment.Count; i++)
        {
            if (i < listBonusAttachment.Count)
            {
                imageBonusAttachment[i].gameObject.SetActive(true);
                txtBuffAttachment[i].text = StringDataManager.GetString("CAPSAGIRL", "BONUS" + getBonusList(i) + "_SHORTDESC");
                imageBuffAttachment[i].sprite = bonusEffectSprite[getBonusList(i)];
            }
            else
            {
                imageBonusAttachment[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetTooltip(int bonusID)
    {
        // Acts as a toggle: a second click on the icon the tooltip already sits on hides it, while
        // a click on another icon, or any click while it is hidden, opens it there.
        if (tooltipBonus.transform.position != imageBonusAttachment[bonusID].transform.position || !tooltipBonus.activeInHierarchy)
        {
            tooltipBonus.SetActive(true);
            txtTooltipBonus.text = StringDataManager.GetString("CAPSAGIRL", "BONUS" + getBonusList(bonusID) + "_LONGDESC");
            tooltipBonus.transform.position = imageBonusAttachment[bonusID].transform.position;
            ActivateTooltip();
            txtShownTooltip.text = txtTooltipBonus.text;

            // Forces the size fitter to compute the text width now, so sizeDelta below reflects
            // the new text.
            sizerTooltip.SetLayoutHorizontal();
            // Text wider than 450 gets a 60-high box two thirds as wide plus 20, so 600 becomes
            // 420; shorter text gets a 40-high box of its width plus 20, so 300 becomes 320.
            if (rectTxtTooltip.sizeDelta.x > 450)
            {
                tooltipContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
                tooltipContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (rectTxtTooltip.sizeDelta.x * 2 / 3 + 20));
                tooltipContainer.anchoredPosition = new Vector2(tooltipContainer.anchoredPosition.x, 43f);
            }
            else
            {
                tooltipContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 40);
                tooltipContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTxtTooltip.sizeDelta.x + 20);
                tooltipContainer.anchoredPosition = new Vector2(tooltipContainer.anchoredPosition.x, 33f);
            }

            // The box is then shifted right by a third of its width, for example 140 for a width
            // of 420.
            tooltipContainer.anchoredPosition = new Vector2(tooltipContainer.sizeDelta.x / 3f, tooltipContainer.anchoredPosition.y);
        }
        else
        {
            DisableTooltip();
        }
    }

    public void DisableTooltip()
    {
        // Only an open tooltip is hidden and its timer reset, so calling this while it is closed
        // does nothing.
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
        timeToCloseTooltip = 0;
    }

    public void DeactivateTooltip()
    {
        isTooltipActive = false;
        timeToCloseTooltip = 0;    
    }

    public void DisablingTooltip()
    {      
        if (isTooltipActive)
        {
            timeToCloseTooltip += Time.deltaTime;
            if (timeToCloseTooltip > 3)
            {
                DisableTooltip();
                timeToCloseTooltip = 0;
                isTooltipActive = false;
            }
        }
    }

    public void DetectCapsaGirl()
    {
        // Unbought girls get only the buy button; bought ones get the change button unless already
        // active, so the active girl shows neither.
        if (isBought)
        {
            btnBuyHer.gameObject.SetActive(false);

            if ((int)ServerManager.Instance.PlayerData.ActiveGirl != CapsaGirlsPopupID)
            {
                btnChangeHer.gameObject.SetActive(true);
            }
            else
            {
                btnChangeHer.gameObject.SetActive(false);
            }
        }
        else
        {
            btnBuyHer.gameObject.SetActive(true);
            btnChangeHer.gameObject.SetActive(false);
        }
    }

    public void SelectCapsaGirl()
    {
        LoadingCircle.SetActive(true);
        // Subscribed per request; HandleChangeActiveGirl removes itself when the reply comes.
        ServerManager.Instance.OnChangeActiveGirl += HandleChangeActiveGirl;
        ServerManager.Instance.ChangeActiveGirl(CapsaGirlsPopupID);
    }

    public void HandleChangeActiveGirl(string jsonData)
    {
        LoadingCircle.SetActive(false);
        PopupManager.HidePopups("CapsaGirlPopup");
        ServerManager.Instance.OnChangeActiveGirl -= HandleChangeActiveGirl;
        JObject jsonObject = JObject.Parse(jsonData);
        // PlayerData takes ActiveGirl and ExpiryDate from the reply, while PlayerPrefs below
        // stores this card's own ID.
        ServerManager.Instance.PlayerData.ActiveGirl = (CapsaGirl)(int)jsonObject["ActiveGirl"];
        ServerManager.Instance.PlayerData.ExpiryDate = (long)jsonObject["ExpiryDate"];

        PlayerPrefs.SetInt("CapsaGirl", CapsaGirlsPopupID);

        // Only the profile scene's girl image is refreshed; other scenes are left as they are.
        if (SceneManager.CurrentScene.GetType() == typeof(ProfileScene))
        {
            (SceneManager.CurrentScene as ProfileScene).LoadCapsaGirlImage();
        }

    }

    public void OpenShopScreen()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("StoreScene");
        // The store receives the ID minus one, so girl 3 is requested as 2, and tab index 1.
        StoreScene.capsagirlIDToShow = CapsaGirlsPopupID - 1;
        StoreScene.openedTabs = 1;
        PopupManager.HidePopups("CapsaGirlPopup");
    }
}
