/*
 * Shows the player's block list as a grid of rows loaded from the server, and lets selected
 * entries be unblocked. Show resets the grid and the selection, subscribes HandleLoadBlockList to
 * ServerManager and asks for the list. The handler unsubscribes, parses the JSON reply and builds
 * one BlacklistItem per entry. UnblockButton_Click sends SelectedBlockID the same way, and
 * HandleUnblockPlayer removes the matching rows through RemoveItem, showing the empty notice once
 * none remain.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BlacklistPopup : Popup
{

    public Transform Grid;
    public Scrollbar BlacklistScrollbar;
    public GameObject UnblockButton;
    public GameObject LoadingCircle;
    public Text NoBlacklistNotification;

    public Text TitleText;
    public Text EmptyMessageText;
    public Text UnblockText;
    public Text BackText;

    /// <summary>
    /// Block IDs sent on unblock; UpdateUnblockButtonState shows the unblock button only while this
    /// holds at least one ID.
    /// </summary>
    public List<int> SelectedBlockID = new List<int>();

    /// <summary>
    /// Rows currently in the grid, searched by BlockedID when rows are removed after an unblock.
    /// </summary>
    private List<BlacklistItem> m_blacklistItem = new List<BlacklistItem>();

    private void SetupString()
    {
        TitleText.text = StringDataManager.GetString("POPUPS", "BLACKLIST_TITLE");
        EmptyMessageText.text = StringDataManager.GetString("POPUPS", "BLACKLIST_EMPTY");
        UnblockText.text = StringDataManager.GetString("POPUPS", "BLACKLIST_UNBLOCK");
        BackText.text = StringDataManager.GetString("POPUPS", "BLACKLIST_BACK");
    }

    public override void Show()
    {
        base.Show();
        SetupString();
        NoBlacklistNotification.gameObject.SetActive(false);
        UnblockButton.SetActive(false);
        ClearGrid();
        SelectedBlockID.Clear();
        m_blacklistItem.Clear();
        LoadingCircle.SetActive(true);
        // The handler removes itself on the first reply, so each Show subscribes once per request.
        ServerManager.Instance.OnLoadBlockList += HandleLoadBlockList;
        ServerManager.Instance.LoadBlockList();
    }

    public void ClearGrid()
    {
        // Destroy only takes effect at the end of the frame, so the children stay counted while
        // the loop runs from the last index down.
        for (int i = Grid.childCount - 1; i >= 0; i--)
        {
            Destroy(Grid.GetChild(i).gameObject);
        }
    }

    public void HandleLoadBlockList(string jsonData)
    {
        ServerManager.Instance.OnLoadBlockList -= HandleLoadBlockList;
        LoadingCircle.SetActive(false);

        ClearGrid();
        SelectedBlockID.Clear();
        m_blacklistItem.Clear();

        JObject jsonObject = JObject.Parse(jsonData);
        int total = (int)jsonObject["Total"];

        if (total > 0)
        {
            // Rows are created from the Data array's own length; Total only chooses between the
            // list and the empty notice, and decides whether the scrollbar shows.
            JArray data = JArray.Parse(jsonObject["Data"].ToString());
            for (int i = 0; i < data.Count; i++)
            {
                GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/BlacklistItem")); 
                go.transform.SetParent(Grid);
                go.transform.localScale = new Vector3(1f, 1f, 1f);

                BlacklistItem bList = go.GetComponent<BlacklistItem>();
                bList.Initialize(
                    (int)data[i]["BlockID"],
                    (string)data[i]["BlockTime"],
                    (int)data[i]["Gender"],
                    (string)data[i]["Nickname"]
                );

                m_blacklistItem.Add(bList);
            }

            // More than eight entries turns the scrollbar on, so Total 8 hides it and Total 9
            // shows it.
            if (total > 8)
            {
                BlacklistScrollbar.gameObject.SetActive(true);
            }
            else
            {
                BlacklistScrollbar.gameObject.SetActive(false);
            }
        }
        else
        {
            NoBlacklistNotification.gameObject.SetActive(true);
        }
    }

    public void BackButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        Hide();
    }

    public void UnblockButton_Click()
    {
        SoundManager.instance.PlayButtonSound();
        LoadingCircle.SetActive(true);
        ServerManager.Instance.OnUnblockPlayer += HandleUnblockPlayer;
        ServerManager.Instance.UnblockPlayers(SelectedBlockID);
    }

    public void HandleUnblockPlayer(string jsonData)
    {
        ServerManager.Instance.OnUnblockPlayer -= HandleUnblockPlayer;
        LoadingCircle.SetActive(false);

        JObject jsonObject = JObject.Parse(jsonData);
        if ((bool)jsonObject["IsSucess"])
        {
            // The count is formatted into the message before the loop and Clear below, so it
            // reports how many IDs were sent.
            PopupManager.ShowFadeMessagePopup(string.Format(StringDataManager.GetString("NOTIFICATION", "PLAYERS_UNBLOCKED"), SelectedBlockID.Count), new Color32(124, 239, 255, 255));
        }

        // Rows are removed for every selected ID whatever IsSucess holds; only the fade message
        // depends on that flag.
        for (int i = 0; i < SelectedBlockID.Count; i++)
        {
            RemoveItem(SelectedBlockID[i]);
        }
        SelectedBlockID.Clear();
        UpdateUnblockButtonState();
    }

    public void UpdateUnblockButtonState()
    {
        if (SelectedBlockID.Count > 0)
        {
            UnblockButton.SetActive(true);
        } 
        else
        {
            UnblockButton.SetActive(false);
        }
    }
    /// <summary>
    /// Destroys and drops only the first row whose BlockedID matches; an ID with no row changes
    /// nothing except the empty-notice check below.
    /// </summary>
    public void RemoveItem(int blockID)
    {
        for (int i = 0; i < m_blacklistItem.Count; i++)
        {
            if (m_blacklistItem[i].BlockedID == blockID)
            {
                Destroy(m_blacklistItem[i].gameObject);
                m_blacklistItem.RemoveAt(i);
                break;
            }
        }

        if (m_blacklistItem.Count == 0){
            NoBlacklistNotification.gameObject.SetActive(true);
        }
    }
}
