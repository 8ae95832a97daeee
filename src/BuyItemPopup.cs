/*
 * Confirmation dialog for buying an item with diamonds. The caller fills itemID, buyDia, itemName
 * and itemDay, calls initLocalize to build the prompt, and OnOk sends the purchase.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class BuyItemPopup : Popup
{
    public Text buyConent;
    public Text buyCancel;
    public Text buyOk;

    [HideInInspector]
    public int itemID;
    [HideInInspector]
    public int buyDia;
    [HideInInspector]
    public string itemName = "";
    [HideInInspector]
    public string itemDay = "";

    public override void Show()
    {
        base.Show();

        buyCancel.text = StringDataManager.GetString("POPUPS", "RESTRICT_CANCEL");
        buyOk.text = StringDataManager.GetString("POPUPS", "RESTRICT_OK");
    }

    public override void Hide()
    {
        base.Hide();
    }

    public void OnCancel()
    {
        Hide();
    }

    public void OnOk()
    {
        PropertyData tmpPropertyData;
        // The purchase is sent only if itemID is a key in PropertyDataManager.Data; the popup
        // hides either way.
        if (PropertyDataManager.Data.TryGetValue(itemID, out tmpPropertyData))
        {
            ServerManager.Instance.BuyItemUseDiamond(tmpPropertyData.ItemID);
        }
        base.Hide();
    }

    public void initLocalize()
    {
        // The format arguments are, in order, the name, the day text and the diamond price.
        buyConent.text = string.Format(StringDataManager.GetString("POPUPS", "GAME_ITEM_BUY_CONTENT"), itemName, itemDay, buyDia.ToString());
    }
}
