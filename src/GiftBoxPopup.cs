/*
 * Shows the player's pending gifts as a grid of item rows and claims them all with one request.
 * Show clears the grid, turns on the loading circle and subscribes HandleGift before asking the
 * server for the list. HandleGift unsubscribes, builds one row per gift and records each GiftID.
 * ReceiveAll_Click sends the recorded IDs, and HandleAcceptGift shows the new coin balance and
 * empties the grid and the ID list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class GiftBoxPopup : Popup
{
    public RectTransform Grid;
    public Scrollbar ScrollBar;
    public GameObject LoadingCircle;
    /// <summary>
    /// The batch that ReceiveAll_Click sends. It is filled only in HandleGift and emptied again
    /// whenever a server reply arrives.
    /// </summary>
    public List<int> GiftIDs;

    public Text TitleText;
	public Text DescriptionText;
	public Text ReceiveAllText;

    void SetupString()
    {
        TitleText.text = StringDataManager.GetString("POPUPS", "GIFTBOX_TITLE");
        DescriptionText.text = StringDataManager.GetString("POPUPS", "GIFTBOX_DESCRIPTION");
        ReceiveAllText.text = StringDataManager.GetString("POPUPS", "GIFTBOX_RECEIVEALL");
    }

    public override void Show()
    {
        base.Show();
        SetupString();
        ClearGrid();
        GiftIDs = new List<int>();
        LoadingCircle.SetActive(true);
        ServerManager.Instance.OnListMyGift += HandleGift;
        ServerManager.Instance.ListMyGift();
    }

    public void HandleGift(string jsonData)
    {
        LoadingCircle.SetActive(false);
        ServerManager.Instance.OnListMyGift -= HandleGift;
        ClearGrid();
        GiftIDs.Clear();

        var json = JObject.Parse(jsonData);
        int total = (int)json["Total"];
        if(total > 0)
        {
            var giftArray = JArray.Parse(json["Data"].ToString());
            // Walks the array from its last entry down to index 0, so rows appear in reverse
            // server order. This relies on Total matching the length of Data: Total 3 builds rows
            // for indexes 2, 1 and 0.
            for(int i = total - 1; i >= 0; i--)
            {
                var obj = (GameObject)Instantiate(Resources.Load("Prefabs/GiftBoxItem"));
                obj.transform.SetParent(Grid);
                // Resets the scale after reparenting, because SetParent keeps world scale by
                // default.
                obj.transform.localScale = new Vector3(1, 1, 1);
                int giftID = (int)giftArray[i]["GiftID"];
                GiftBoxItem giftBoxItem = obj.GetComponent<GiftBoxItem>();
                giftBoxItem.Initialize(giftArray[i]);
                GiftIDs.Add(giftID);
            }

            // The scrollbar appears only past four rows: five gifts show it, and four hide it.
            if(total > 4)
            {
                ScrollBar.gameObject.SetActive(true);
            }
            else
            {
                ScrollBar.gameObject.SetActive(false);
            }
        }
        else
        {
            ScrollBar.gameObject.SetActive(false);
        }
    }

    public void ReceiveAll_Click()
    {
        SoundManager.instance.PlayButtonSound();
        LoadingCircle.SetActive(true);
        ServerManager.Instance.OnAcceptGift += HandleAcceptGift;
        ServerManager.Instance.AcceptGift(GiftIDs);
    }

    public void HandleAcceptGift(string jsonData)
    {
        LoadingCircle.SetActive(false);
        ServerManager.Instance.OnAcceptGift -= HandleAcceptGift;

        //{"IsSucess":true,"InHandMoney":227090,"$log":"","$exLogged":""}
        var json = JObject.Parse(jsonData);

        long coin = (long)json["InHandMoney"];
        (SceneManager.CurrentScene as MainMenuScene).PlayerProfile.InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(coin);
        // Zeroes the gift badge count locally instead of re-reading it; GiftIDs is emptied with
        // the grid, so a second Receive All does not resend the same IDs.
        SpecialEvetButtonList.specialEventData.TotalGift = 0;

        ClearGrid();
        GiftIDs.Clear();
    }

    public void ClearGrid()
    {
        for (int i = Grid.childCount - 1; i >= 0; i--)
        {
            Destroy(Grid.GetChild(i).gameObject);
        }
    }
}
