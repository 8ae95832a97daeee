/*
 * Displays one property for sale using values set on its public fields, which must be filled
 * before Init is called. Init shows the sprite at its native size and shows a bonus-coin badge
 * when bonusCoins is positive. It then shows at most one price: the diamond price when priceRp is
 * positive, otherwise the coin price when priceCoins is positive, and no price when both are zero
 * or less. Clicking opens the property popup in store mode for propertyID.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropertyInStoreObject : MonoBehaviour {
    public PropertyCategory propertyType;
    public int propertyID;
    public Sprite thisImage;
    public string desc;
    public int priceRp;
    public int priceCoins;
    public int bonusCoins;

    public GameObject PricesDiamonds;
    public Text txtPriceRp;
    public GameObject PricesCoins;
    public Text txtPriceCoins;
    public Image theScreen;
    public GameObject bonusNotif;
    public Text txtBonusCoins;
    
    void Start() {

    }

    public void Init()
    {
        theScreen.sprite = thisImage;
        theScreen.SetNativeSize();
        
        if (bonusCoins > 0)
        {
            bonusNotif.SetActive(true);
            txtBonusCoins.text = CapsaUtilities.ConvertDisplayNumber(bonusCoins) + " " + StringDataManager.GetString("OTHER", "COINS");
        }
        else
        {
            bonusNotif.SetActive(false);
        }

        if (priceRp > 0)
        {          
            PricesDiamonds.SetActive(true);
            PricesCoins.SetActive(false);
            txtPriceRp.gameObject.SetActive(true);
            txtPriceRp.text = MoneyTranslator.translatedComma(priceRp);
        }
        else if (priceCoins > 0)
        {          
            PricesDiamonds.SetActive(false);
            txtPriceRp.gameObject.SetActive(false);
            PricesCoins.SetActive(true);
            txtPriceCoins.text = MoneyTranslator.translatedComma(priceCoins);
        }
        else
        {
            PricesDiamonds.SetActive(false);
            txtPriceRp.gameObject.SetActive(false);
            PricesCoins.SetActive(false);
        }
    }

    public void ShowPropertyPopup()
    {
        PopupManager.ShowPropertyPopup(propertyID, PropertyPopupType.Store);
    }
}
