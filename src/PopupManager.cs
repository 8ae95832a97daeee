/*
 * Keeps one instance of each popup prefab, created on first request under a persistent manager
 * object, and shows, hides and orders them by name. GetPopup loads "Popups/<name>" from Resources,
 * parents it under the manager and caches it; ShowPopup calls Show and moves it in the sibling
 * order. The typed helpers fetch a popup, cast it to its subclass and pass it their data. The
 * manager also listens for ServerManager errors, hiding loading popups and showing a notification
 * for some codes, and can fetch a maintenance message for announcements.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PopupManager : MonoBehaviour {

    /// <summary>
    /// Depth value meaning "move to the end of the sibling list", which in Unity UI draws the popup
    /// above its siblings.
    /// </summary>
    public const int ATTACH_TO_LAST_SIBLING = -1;

    static PopupManager _instance;

    /// <summary>
    /// Created lazily from the PopupManager prefab on first access and kept across scene loads; the
    /// server error handler is attached only at that moment, so once per instance.
    /// </summary>
    public static PopupManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = Instantiate(Resources.Load("Prefabs/PopupManager")) as GameObject;
                DontDestroyOnLoad(go);
                _instance = go.GetComponent<PopupManager>();
                _instance._cachedTransform = go.transform;

                ServerManager.Instance.OnServerError += _instance.OnServerError;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Popups keyed by the name used to load them; an entry is added only after a prefab loads and
    /// carries a Popup component.
    /// </summary>
    Dictionary<string, Popup> _popups = new Dictionary<string, Popup>();

    Transform _cachedTransform;

    #region [Public Static Function]

    public static Popup GetPopup(string name)
    {
        return GetPopup(name, true);
    }

    public static Popup GetPopup(string name, bool instantiate)
    {
        if (instance._popups.ContainsKey(name))
        {
            return instance._popups[name];
        }

        // With instantiate false this is a pure lookup, so calls that only inspect or hide a popup
        // never create one.
        if (!instantiate)
            return null;

        GameObject go = Instantiate(Resources.Load("Popups/" + name)) as GameObject;
        if (go == null)
        {
            return null;
        }

        Popup popup = go.GetComponent<Popup>();
        if (popup == null)
        {
            return null;
        }

        var transform = go.transform;
        // The prefab's local position is saved before SetParent and restored after it, and scale
        // is reset to one, so the popup keeps its authored placement under the manager.
        var localPosition = transform.localPosition;

        transform.SetParent(instance._cachedTransform);
        transform.localPosition = localPosition;
        transform.localScale = Vector3.one;
        // New popups start hidden; ShowPopup or the popup's own Show activates them.
        go.SetActive(false);

        instance._popups.Add(name, popup);

        return popup;
    }

    public static bool isShowPopups(string name)
    {
        Popup popup = GetPopup(name, false);

        if (popup != null)
        {
            return popup.isShow;
        }

        return false;
    }

    public static Popup ShowPopup(string name)
    {
        return ShowPopup(name, ATTACH_TO_LAST_SIBLING);
    }

    public static Popup ShowPopup(string name, int depth)
    {
        // A depth other than -1 goes to SetSiblingIndex, so 0 puts the popup first and therefore
        // beneath the others.
        Popup popup = GetPopup(name);
        if (popup == null)
            return null;

        popup.Show();

        if (depth == ATTACH_TO_LAST_SIBLING)
        {
            popup.GetComponent<RectTransform>().SetAsLastSibling();
        }
        else
        {
            popup.GetComponent<RectTransform>().SetSiblingIndex(depth);
        }
               
        return popup;
    }

    public static void HidePopups(params string[] popups)
    {
        for (int i = 0, iMax = popups.Length; i < iMax; i++)
        {
            Popup popup = GetPopup(popups[i], false);
            if (popup != null)
            {
                if (popup.isShow)
                    popup.Hide();
            }
        }
    }

    /// <summary>
    /// Walks children from last to first; the popup loaded under the name rName stays open, and
    /// the default empty rName hides everything.
    /// </summary>
    public static void HideAllPopups(string rName = "")
    {
        Transform popupsTransform = instance._cachedTransform;
        for (int i = popupsTransform.childCount - 1; i >= 0; i--)
        {
            Transform child = popupsTransform.GetChild(i);
            Popup popup = child.GetComponent<Popup>();
            if (popup == null)
                continue;

            if (rName.Length > 0)
            {
                // Looked up without instantiating, so a name that was never loaded excludes
                // nothing.
                if (popup == GetPopup(rName, false))
                    continue;
            }

            if (popup != null)
            {
                if (popup.isShow)
                    popup.Hide();
            }
        }
    }

    #endregion

    public static Popup ShowNotificationPopup(string notificationText)
    {
        NotificationPopup popup = ShowPopup("NotificationPopup") as NotificationPopup;
        popup.NotificationText.text = notificationText;
        return popup;
    }
    IEnumerator getMaintenance()
    {
        WWW www = new WWW("http://www.studio-host.example/message/maintenance/banting.msg.json");
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            JObject result = JObject.Parse(www.text);
            // Four texts are read, and the array is indexed by the numeric value of
            // ActiveLanguages, so that enum's values 0 to 3 must follow this order.
            string[] langMainTen = new string[4];

            Languages clientLanguage = StringDataManager.ActiveLanguages;
            langMainTen[0] = (string)result["LANG_ENG"];
            langMainTen[1] = (string)result["LANG_INI"];
            langMainTen[2] = (string)result["LANGTHAI"];
            langMainTen[3] = (string)result["LANG_KOR"];
            var p = GetPopup("ServerAnnouncementPopup") as ServerAnnouncementPopup;
            // Uses GetPopup, not ShowPopup, so activation and sibling order are left to
            // ServerAnnouncementPopup.Show.
            p.Show(langMainTen[(int)clientLanguage]);
        }
    }

    public static void ShowServerAnnouncementPopup(string notificationText)
    {
        // The length check keeps Substring from throwing on texts shorter than the 13-character
        // "[MAINTENANCE]" prefix; a message with that prefix is replaced by one fetched in the
        // coroutine.
        if (notificationText.Length >= 13)
        {
            if (notificationText.Substring(0,13).Equals("[MAINTENANCE]"))
            {
                instance.StartCoroutine(instance.getMaintenance());
                return;
            }
        }

        var popup = GetPopup("ServerAnnouncementPopup") as ServerAnnouncementPopup;
        popup.Show(notificationText);
    }

    public static Popup ShowFadeMessagePopup(string notificationText , Color notificationColor)
    {
        FadeMessagePopup popup = ShowPopup("FadeMessagePopup") as FadeMessagePopup;
        popup.Show(notificationText, notificationColor);
        return popup;
    }

    public static Popup ShowQuestionPopup(string notificationText, string yesText, string noText, QuestionPopup.OnFinished method)
    {
        QuestionPopup popup = ShowPopup("QuestionPopup") as QuestionPopup;
        popup.NotificationText.text = notificationText;        
        popup.SetButton(method, yesText, noText);
        return popup;
    }

    public static Popup ShowRequestAcceptedPopup(int playerID,string playerNickname, GenderType playerGender)
    {
        // Like several helpers below, this uses GetPopup rather than ShowPopup, leaving activation
        // and sibling order to the popup's own Show overload.
        RequestAcceptedPopup popup = GetPopup("RequestAcceptedPopup") as RequestAcceptedPopup;
        popup.Show(playerID, playerNickname, playerGender);
        return popup;
    }

    public static Popup ShowReceiveInvitationPopup(int userID, int gender, string nickname, long baseBet, bool winnerOnly, bool hasMission, bool hiddenRoom, bool isFriend)
    {
        ReceiveInvitationPopup popup = ShowPopup("ReceiveInvitationPopup") as ReceiveInvitationPopup;
        popup.Show(userID, gender, nickname, baseBet, winnerOnly, hasMission, hiddenRoom, isFriend);
        return popup;
    }

    public static Popup ShowDecorationPopup(int seatIndex)
    {
        DecorationPopup popup = ShowPopup("DecorationPopup") as DecorationPopup;
        popup.SeatIndex = seatIndex;
        return popup;
    }

    public static Popup ShowLoadingPopup()
    {
        LoadingPopup popup = ShowPopup("LoadingPopup") as LoadingPopup;
        return popup;
    }

    public static Popup ShowLoadingPopup(string notificationText)
    {
        LoadingPopup popup = ShowPopup("LoadingPopup") as LoadingPopup;
        // This overload sets the text and turns off the status icon; the parameterless one leaves
        // both as they were.
        popup.loadingText = notificationText;
        popup.activeStatusIcon = false;
        return popup;
    }
 
    public static Popup ShowLoadingTransactionPopup(bool dim, float yPosition)
    {
        LoadingTransactionPopup popup = ShowPopup("LoadingTransactionPopup") as LoadingTransactionPopup;
        popup.Show(dim);
        // Position is set after Show and only along y, with x and z forced to zero in local space.
        popup.transform.localPosition = new Vector3(0, yPosition, 0);
        return popup;
    }

    // Show Popups from Profile

    public static Popup ShowPlayerProfilePopup(int PlayerID, Texture uImg)
    {
        PlayerProfilePopup popup = GetPopup("PlayerProfilePopup", true) as PlayerProfilePopup;
        popup.Show(PlayerID, uImg);
        return popup;
    }

    public static Popup ShowTransferCoinPopup(int PlayerID, string Nickname, long balance)
    {
        TransferCoinsPopup popup = GetPopup("TransferCoinsPopup") as TransferCoinsPopup;
        popup.Show(PlayerID, Nickname, balance);
        return popup;
    }

    public static Popup ShowPropertyPopup(int Id, PropertyPopupType type)
    {
        PropertyPopup popup = ShowPopup("PropertyPopup") as PropertyPopup;
        popup.Show(Id);

        // Types other than ProfilePopup and ProfileScene get no extra setup.
        if (type == PropertyPopupType.ProfilePopup)
        {
            popup.SetUpForProfilePopup();
        }
        else if (type == PropertyPopupType.ProfileScene)
        {
            popup.SetUpForProfileScene();
        }

        return popup;
    }

    public static Popup ShowGiftToFriendPopup(int Id, bool inStore)
    {
        GiftToFriendPopup popup = ShowPopup("GiftToFriendPopup") as GiftToFriendPopup;
        popup.Show(Id, inStore);
        return popup;
    }

    public static Popup ShowNotificationStorePopup(string serverMessage)
    {
        // OnClick on the loading transaction popup runs before the store notification is shown.
        CloseLoadingTransactionPopup();
        NotificationStorePopup popup = ShowPopup("NotificationStorePopup") as NotificationStorePopup;
        popup.Show(serverMessage);
        return popup;
    }

    public static Popup CloseLoadingTransactionPopup()
    {
        LoadingTransactionPopup popup = GetPopup("LoadingTransactionPopup") as LoadingTransactionPopup;
        popup.OnClick();
        return popup;
    }

    // Show Popups from Table Interface

    public static Popup ShowFriendRequestPopup(int PlayerID)
    {
        FriendRequestPopup popup = GetPopup("FriendRequestPopup") as FriendRequestPopup;
        popup.Show(PlayerID);
        return popup;
    }

    public static Popup ShowFriendRequestPopup(int PlayerID, bool CountDown)
    {
        FriendRequestPopup popup = GetPopup("FriendRequestPopup") as FriendRequestPopup;
        popup.Show(PlayerID, CountDown);
        return popup;
    }

    public static Popup ShowReportPlayerPopup(int PlayerID, string nickname)
    {
        ReportPlayerPopup popup = GetPopup("ReportPlayerPopup") as ReportPlayerPopup;
        popup.Show(PlayerID, nickname);
        return popup;
    }

    public static Popup ShowSendGiftPopup(int PlayerID, string nickname)
    {
        SendGiftPopup popup = GetPopup("SendGiftPopup") as SendGiftPopup;
        popup.Show(PlayerID, nickname);
        return popup;
    }

    #region Event Handler

    public void OnServerError(string jsonString)
    {
        // Loading popups are hidden on every server error, whatever its code.
        HidePopups("LoadingPopup", "LoadingTransactionPopup");
        ErrorReport response = JsonConvert.DeserializeObject<ErrorReport>(jsonString);
        // Codes containing E0 or E301 clear all popups and show the message, except E001 and E002,
        // which stop once the loading popups close. For example, E003 shows the notice and E500
        // shows nothing.
        if (response.ErrorCode.Contains("E0") || response.ErrorCode.Contains("E301"))
        {
            if (response.ErrorCode.Contains("E001") || response.ErrorCode.Contains("E002"))
                return;

            HideAllPopups();
            // ErrorMessage is indexed by the numeric value of ActiveLanguages, one entry per
            // language.
            ShowNotificationPopup(response.ErrorMessage[(int)StringDataManager.ActiveLanguages]);
        }
    }

    #endregion

}
