/*
 * Fills one row of the in-game item store from the PropertyDataManager entry keyed by gameItemID,
 * and hands that item to the purchase popup. Init must run first. It writes the title and duration
 * texts that buyItem later copies into BuyItemPopup, and it picks the currency icon, the discount
 * tooltip and the strikethrough line. buyItem looks up the same PropertyData again to work out the
 * price charged, using the same truncating discount formula as the display, so the popup and the
 * row agree.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameItemsStoreObject : MonoBehaviour
{
    public int gameItemID;
    public Image itemImg;
    public Text titleName;
    public Text useDay;
    public Text itemContent;
    public Text toolTipsText;
    public Text diaText;
    public Text coinText;
    public Text dropLine;
    public GameObject dayX5;
    public GameObject toolTips;
    public GameObject diaIcon;
    public GameObject coinIcon;

    void Start()
    {

    }

    public void Init()
    {
        // The tooltip and both currency icons are hidden first, and only the branches below turn
        // pieces back on. If the lookup fails, the row keeps its existing texts with no currency
        // icon and no tooltip.
        toolTips.SetActive(false);
        diaIcon.SetActive(false);
        coinIcon.SetActive(false);

        PropertyData data;

        if (PropertyDataManager.Data.TryGetValue(gameItemID, out data))
        {
            itemImg.sprite     = Resources.Load("Images/Property Icons/item" + data.ImageCode, typeof(Sprite)) as Sprite;
            titleName.text     = StringDataManager.GetString("PROPERTY", "GAMEITEM_TITLE" + data.PropertyID.ToString());
            // Exactly one day gets the singular label in yellow, with the x5 badge hidden. Any
            // other count, zero included, gets the plural label in a red tint and shows the badge.
            if (data.UseDay == 1)
            {
                useDay.color = Color.yellow;
                useDay.text = data.UseDay.ToString() + StringDataManager.GetString("PROPERTY", "GAMEITEM_DAY");
                dayX5.SetActive(false);
            }
            else
            {
                useDay.color = CapsaUtilities.MakeColor(255, 75, 75);
                useDay.text = data.UseDay.ToString() + StringDataManager.GetString("PROPERTY", "GAMEITEM_DAYS");
                dayX5.SetActive(true);
            }
            
            itemContent.text   = StringDataManager.GetString("PROPERTY", "GAMEITEM_CONTENT" + data.PropertyID.ToString());

            // Cash prices show the diamond icon, and every other PriceTagType falls to the coin
            // icon, so after a successful lookup exactly one of the two is enabled.
            if (data.PriceType == PriceTagType.Cash)
            {
                diaIcon.SetActive(true);
            }
            else
            {
                coinIcon.SetActive(true);
            }

            // BonusCoin serves as a percent discount here: price 100 with 20 shows "100" in pink
            // and then 80. The discounted price is cut to whole diamonds, as buyItem does.
            if (data.BonusCoin > 0)
            {
                toolTipsText.text = data.BonusCoin.ToString() + "% OFF";
                // The color tag is Unity rich-text markup, so the Text component needs rich text
                // enabled for the pink to show instead of the raw tag.
                diaText.text = "<color=#f25579>" + data.Price.ToString() + "</color>   " + (int)(data.Price - data.Price * (data.BonusCoin / 100f));

                // Puts one dash per digit of the original price so the line covers it as a
                // strikethrough.
                dropLine.text = string.Empty;
                for (int i = 0; i < data.Price.ToString().Length; i++)
                {
                    dropLine.text = dropLine.text + "─";
                }
                toolTips.SetActive(true);
            }
            else
            {
                // Clears any dashes set by an earlier discounted Init on this row.
                dropLine.text = string.Empty;
                diaText.text = data.Price.ToString();
                toolTips.SetActive(false);
            }
        }
    }

    public void buyItem()
    {
        // Guests only get a sign-in prompt. Accepting it opens SignInPopup, and no purchase popup
        // is created.
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION", "NEED_SIGN_IN"), StringDataManager.GetString("OTHER", "SIGN_IN"), StringDataManager.GetString("OTHER", "CANCEL"), delegate ()
            {
                PopupManager.ShowPopup("SignInPopup");
            });
        }
        else
        {
            Popup p = PopupManager.ShowPopup("BuyItemPopup");
            BuyItemPopup BuyItemRoot = p.GetComponent<BuyItemPopup>();
            if (BuyItemRoot != null)
            {
                // itemName and itemDay are read from the Text components that Init filled, so
                // calling buyItem before Init passes whatever text the prefab held.
                BuyItemRoot.itemID = gameItemID;
                BuyItemRoot.itemName = titleName.text;
                BuyItemRoot.itemDay = useDay.text;

                PropertyData data;

                // If the ID is missing from the data, buyDia is never assigned and keeps the value
                // the popup component already had.
                if (PropertyDataManager.Data.TryGetValue(gameItemID, out data))
                {
                    if (data.BonusCoin > 0)
                    {
                        // Truncates to int: price 99 at 15% gives 84.15, which the popup and the
                        // row both show as 84.
                        BuyItemRoot.buyDia = (int)(data.Price - data.Price * (data.BonusCoin / 100f));
                    }
                    else
                    {
                        BuyItemRoot.buyDia = data.Price;
                    }
                }

                BuyItemRoot.initLocalize();
            }
        }
    }
}
