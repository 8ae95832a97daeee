/*
 * Lists players the user can invite to the current game, drawn from either the lobby or the friend
 * list. Show positions the panel, selects the lobby tab and starts UpdateList, which calls
 * Lobby_Click or Friends_Click according to m_isLobby, once straight away and then every 60
 * seconds. Each tab click clears the grid, restyles both tabs and sends an INVITE_GET_USERS
 * extension request over the Sfs2X connection in MServer. AddNewProfileObject builds one row per
 * player, and ShowNotification flashes a short message.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class InvitePopup : Popup
{
    public Image LobbyButton;
    public Image FriendsButton;
    public Text LobbyText;
    public Text FriendsText;
    public Transform Grid;
    public GameObject ScrollBar;
    public GameObject Notification;
    public Text NotificationText;
    public Text NoPlayerNotification;
    public GameObject LoadingIcon;
    /// <summary>
    /// Records which tab is current, so each periodic refresh repeats the same kind of query.
    /// </summary>
    private bool m_isLobby;

    public Text TitleText;
    void SetupString()
    {
        TitleText.text = StringDataManager.GetString("POPUPS", "INVITE_TITLE");
        LobbyText.text = StringDataManager.GetString("POPUPS", "INVITE_LOBBY");
        FriendsText.text = StringDataManager.GetString("POPUPS", "INVITE_FRIENDS");
    }

    public override void Show()
    {
        base.Show();
        SetupString();
        // Places the panel at a fixed offset each time it opens.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(-220, 0);
        m_isLobby = true;
        StartCoroutine(UpdateList());
    }

    /// <summary>
    /// UpdateList passes playSound false, so timed refreshes are silent and only real clicks make a
    /// sound.
    /// </summary>
    public void Lobby_Click(bool playSound)
    {
        if(playSound)
        {
            SoundManager.instance.PlayButtonSound();
        }
        ScrollBar.SetActive(false);
        NoPlayerNotification.gameObject.SetActive(false);
        // Sets the empty-list text for this tab but leaves it hidden. The grid is cleared and the
        // loading icon turned on before the new request goes out.
        NoPlayerNotification.text = StringDataManager.GetString("NOTIFICATION", "NO_PLAYER_TO_JOIN");
        LoadingIcon.SetActive(true);
        m_isLobby = true;
        ClearProfileObject();
        LobbyButton.sprite = Resources.Load<Sprite>("Images/ButtonWithBorder");
        FriendsButton.sprite = Resources.Load<Sprite>("Images/ButtonNormal");
        LobbyButton.SetNativeSize();
        FriendsButton.SetNativeSize();
        LobbyText.color = new Color32(255, 255, 255, 255);
        FriendsText.color = new Color32(155, 155, 155, 255);

        // The VIP flag takes priority over the tournament flag. Every variant sends BaseBet with
        // FRIEND_ROOM_ONLY set to false. VIP adds VIP_ROOM, and tournament adds TOURNAMENT_ROOM
        // together with the player's TournamentRound.
        if(GameManager.Instance.VipRoom)
        {
            var request = new Sfs2X.Entities.Data.SFSObject();
            request.PutLong(ServerConstant.BASE_BET, GameManager.Instance.BaseBet);
            request.PutBool(ServerConstant.FRIEND_ROOM_ONLY, false);   // false Lobby, true Friend
            request.PutBool(ServerConstant.VIP_ROOM, true);    //find VIP room
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.INVITE_GET_USERS, request));
        }
        else if (ServerManager.Instance.tournamentRoom)
        {
            var request = new Sfs2X.Entities.Data.SFSObject();
            request.PutLong(ServerConstant.BASE_BET, GameManager.Instance.BaseBet);
            request.PutBool(ServerConstant.FRIEND_ROOM_ONLY, false);    // false Lobby, true Friend
            request.PutBool(ServerConstant.TOURNAMENT_ROOM, true);    //find Tournamen room
            request.PutInt(ServerConstant.TOURNAMENT_ROUND, ServerManager.Instance.PlayerData.TournamentRound);//round of Tournamen
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.INVITE_GET_USERS, request));
        }
        else
        {
            var request = new Sfs2X.Entities.Data.SFSObject();
            request.PutLong(ServerConstant.BASE_BET, GameManager.Instance.BaseBet);
            request.PutBool(ServerConstant.FRIEND_ROOM_ONLY, false);    // false Lobby, true Friend
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.INVITE_GET_USERS, request));
        }
    }

    /// <summary>
    /// Mirrors Lobby_Click with the tab styling swapped and FRIEND_ROOM_ONLY set to true. It sends
    /// the same three request variants, chosen in the same order.
    /// </summary>
    public void Friends_Click(bool playSound)
    {
        if (playSound)
        {
            SoundManager.instance.PlayButtonSound();
        }
        ScrollBar.SetActive(false);
        NoPlayerNotification.gameObject.SetActive(false);
        NoPlayerNotification.text = StringDataManager.GetString("NOTIFICATION", "NO_FRIEND_TO_JOIN");
        LoadingIcon.SetActive(true);
        m_isLobby = false;
        ClearProfileObject();
        LobbyButton.sprite = Resources.Load<Sprite>("Images/ButtonNormal");
        FriendsButton.sprite = Resources.Load<Sprite>("Images/ButtonWithBorder");
        LobbyButton.SetNativeSize();
        FriendsButton.SetNativeSize();
        LobbyText.color = new Color32(155, 155, 155, 255);
        FriendsText.color = new Color32(255, 255, 255, 255);

        if (GameManager.Instance.VipRoom)
        {
            var request = new Sfs2X.Entities.Data.SFSObject();
            request.PutLong(ServerConstant.BASE_BET, GameManager.Instance.BaseBet);
            request.PutBool(ServerConstant.FRIEND_ROOM_ONLY, true);    // false Lobby, true Friend
            request.PutBool(ServerConstant.VIP_ROOM, true);    //find VIP room
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.INVITE_GET_USERS, request));
        }
        else if(ServerManager.Instance.tournamentRoom)
        {
            var request = new Sfs2X.Entities.Data.SFSObject();
            request.PutLong(ServerConstant.BASE_BET, GameManager.Instance.BaseBet);
            request.PutBool(ServerConstant.FRIEND_ROOM_ONLY, true);    // false Lobby, true Friend
            request.PutBool(ServerConstant.TOURNAMENT_ROOM, true);    //find Tournamen room
            request.PutInt(ServerConstant.TOURNAMENT_ROUND, ServerManager.Instance.PlayerData.TournamentRound);//round of Tournamen
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.INVITE_GET_USERS, request));
        }
        else
        {
            var request = new Sfs2X.Entities.Data.SFSObject();
            request.PutLong(ServerConstant.BASE_BET, GameManager.Instance.BaseBet);
            request.PutBool(ServerConstant.FRIEND_ROOM_ONLY, true);    // false Lobby, true Friend
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.INVITE_GET_USERS, request));
        }
    }

    public void AddNewProfileObject(int playerID, int gender, string nickname, int level)
    {
        var profile = (GameObject)Instantiate(Resources.Load("Prefabs/ProfileInviteObject"));
        profile.transform.SetParent(Grid);
        // Rows are scaled to 0.8 after reparenting, whereas GiftBoxPopup uses 1.
        profile.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        ProfileInviteObject profileScript = profile.GetComponent<ProfileInviteObject>();
        profileScript.Initialize(playerID, gender, nickname, level);

        // Players in RestrictedInviteID still get a row, but it is drawn at half opacity and
        // cannot be interacted with.
        if (ServerManager.Instance.RestrictedInviteID.Contains(playerID))
        {
            profileScript.Group.alpha = 0.5f;
            profileScript.Group.interactable = false;
        }

        // The scrollbar appears once the grid holds more than six rows, for example when the
        // seventh row is added. Only a tab click turns it off again.
        if (Grid.childCount > 6)
        {
            ScrollBar.SetActive(true);
        }
    }

    public void ClearProfileObject()
    {
        for (int i = Grid.childCount - 1; i >= 0; i--)
        {
            Destroy(Grid.GetChild(i).gameObject);
        }
    }

    public override void Hide()
    {
        Notification.SetActive(false);
        StopCoroutine("UpdateList");
        ClearProfileObject();
        base.Hide();
    }

    /// <summary>
    /// Restarts the one-second hide timer, so a newer message always gets its full second. Both
    /// stopping and starting use the coroutine's name, which lets StopCoroutine find the pending
    /// run.
    /// </summary>
    public void ShowNotification(string text)
    {
        StopCoroutine("HideNotification");
        Notification.SetActive(true);
        NotificationText.text = text;
        StartCoroutine("HideNotification");
    }

    public IEnumerator HideNotification()
    {
        yield return new WaitForSeconds(1f);
        Notification.SetActive(false);
    }

    public IEnumerator UpdateList()
    {
        while (true)
        {
            // Queries are sent only while the popup is active in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                if (m_isLobby)
                {
                    Lobby_Click(false);
                }
                else
                {
                    Friends_Click(false);
                }
            }
            // The first query runs immediately when the coroutine starts, and each later one
            // follows 60 seconds after the previous.
            yield return new WaitForSeconds(60);
        }
    }
}
