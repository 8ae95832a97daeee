/*
 * Holds one lobby table's room settings and four parallel per-slot player arrays, and draws them
 * onto the table's UI widgets. Data arrives either through AssignTableValue's flat parameter list
 * or by copying another TableObject with CopyTableValue or the UpdateTable coroutine. UpdateTable
 * and UpdateTableStatus then show or hide each slot by its seat value and fill in names, levels
 * and room labels, while UpdateTable and loadUserPic download player photos and fall back to
 * default male or female pictures. JoinRoom_Click checks the hidden flag, the VIP rule and the
 * coin balance before it loads the room scene.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TableObject : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Image tableTitleBG;

    public long betGrade;
    public int roomKey;
    public int maxPlayer;
    public string host;

    public string[] nickname;   // 0:self; 1~3:ply1~3
    /// <summary>
    /// Parallel to nickname: index i of gender, level, seat, vipSign and superAdmin all describe
    /// the same slot, and the assigning and copying methods rebuild each array with length 4. A
    /// gender of 0 selects the male default picture and any other value selects the female one.
    /// </summary>
    public int[] gender;
    public int[] level;
    /// <summary>
    /// A negative seat marks an empty slot, so the display methods hide that slot. A non-negative
    /// seat is also used as the photo file name and is passed to the profile popup.
    /// </summary>
    public int[] seat;
    public bool[] vipSign;
    public bool[] superAdmin;
    public bool hasMission = false;
    public bool winnerOnly = false;

    public bool isRoomPlaying = false;
    public bool hiddenRoom = false;
    public bool extraRules = false;
    public bool speedRoom = false;
    public bool vipRoom = false;
    /// <summary>
    /// These UI lists are indexed by slot in the same order as the arrays above. Every refresh loop
    /// walks indices 0 to 3, so each list needs at least four entries.
    /// </summary>
    public List<RawImage> Photo;
    public List<GameObject> nicknamePlayer;
    public List<Text> txtPlayer;
    public List<Text> txtPlayerLevel;
    public List<Image> txtPlayerImg;
    public List<GameObject> emptyPlayerSeat;
    public Image roomLockImg;

    public Text txtBetValue;
    public Text txtMission;
    public Text txtWinnerOnly;

    public Text[] PlayText;
    /// <summary>
    /// Hidden when maxPlayer is 3 and shown otherwise, by both UpdateTable and UpdateTableStatus.
    /// </summary>
    public GameObject seat2GameObj;
    public GameObject fastRoomSign;
    public GameObject[] vipProfillSign;

    /// <summary>
    /// Gives every PlayText label the localized "PLAY" string from the "OTHER" group.
    /// </summary>
    public void SetUpString()
    {
        for (int i = 0; i < PlayText.Length; i++)
        {
            PlayText[i].text = StringDataManager.GetString("OTHER", "PLAY");
        }
    }

    /// <summary>
    /// Stores the values in parameter order into slots 0 to 3 with no three-player remapping, so
    /// the caller must already pass the seats in display order. The UI is not touched here;
    /// UpdateTableStatus has to run afterwards to show the data. Omitted arguments default to level
    /// 0, false flags and maxPly 4.
    /// </summary>
    public void AssignTableValue(int roomKey, string host, long betGrade, bool hasMission,bool winnerOnly, bool isRoomPlaying,
        string nickname1, string nickname2, string nickname3, string nickname4,
        int seat1, int seat2, int seat3, int seat4,
        int gender1, int gender2, int gender3, int gender4,
        int level1 = 0, int level2 = 0, int level3 = 0, int level4 = 0,
        bool hidden = false,  bool exrRules = false, bool viproom = false, bool fastroom = false,int maxPly = 4,bool vip1 = false, bool vip2 = false, bool vip3 = false, bool vip4 = false,
        bool admin1 = false, bool admin2 = false, bool admin3 = false, bool admin4 = false)
    {
        this.roomKey = roomKey;
        this.host = host;
        this.betGrade = betGrade;
        this.hasMission = hasMission;
        this.winnerOnly = winnerOnly;
        this.isRoomPlaying = isRoomPlaying;
        this.extraRules = exrRules;
        this.vipRoom = viproom;
        this.speedRoom = fastroom;
        this.maxPlayer = maxPly;

        this.nickname = new string[4];
        this.nickname[0] = nickname1;
        this.nickname[1] = nickname2;
        this.nickname[2] = nickname3;
        this.nickname[3] = nickname4;

        this.seat = new int[4];
        this.seat[0] = seat1;
        this.seat[1] = seat2;
        this.seat[2] = seat3;
        this.seat[3] = seat4;

        this.gender = new int[4];
        this.gender[0] = gender1;
        this.gender[1] = gender2;
        this.gender[2] = gender3;
        this.gender[3] = gender4;

        this.level = new int[4];
        this.level[0] = level1;
        this.level[1] = level2;
        this.level[2] = level3;
        this.level[3] = level4;

        this.vipSign = new bool[4];
        this.vipSign[0] = vip1;
        this.vipSign[1] = vip2;
        this.vipSign[2] = vip3;
        this.vipSign[3] = vip4;

        this.superAdmin = new bool[4];
        this.superAdmin[0] = admin1;
        this.superAdmin[1] = admin2;
        this.superAdmin[2] = admin3;
        this.superAdmin[3] = admin4;
        this.hiddenRoom = hidden;
    }

    /// <summary>
    /// Copies another table's data, remapping the slots when maxPlayer is 3: the source's third
    /// entry moves to index 3 and index 2 becomes the gap. For example, source seats {5, 8, 12}
    /// become {5, 8, -1, 12}. The source arrays need at least three entries in that case and four
    /// otherwise. Only the photos are refreshed here; visibility and text wait for
    /// UpdateTableStatus.
    /// </summary>
    public void CopyTableValue(TableObject otherTable)
    {
        roomKey = otherTable.roomKey;
        host = otherTable.host;
        betGrade = otherTable.betGrade;
        hasMission = otherTable.hasMission;
        winnerOnly = otherTable.winnerOnly;
        isRoomPlaying = otherTable.isRoomPlaying;
        extraRules = otherTable.extraRules;
        vipRoom = otherTable.vipRoom;
        speedRoom = otherTable.speedRoom;
        maxPlayer = otherTable.maxPlayer;
         
        nickname = new string[4];
        nickname[0] = otherTable.nickname[0];
        nickname[1] = otherTable.nickname[1];
        // With three players, nickname[2] is left at its new-array value of null, because the
        // display methods skip slot 2 once its seat is -1.
        if(maxPlayer == 3)
        {
            nickname[3] = otherTable.nickname[2];
        }
        else {
            nickname[2] = otherTable.nickname[2];
            nickname[3] = otherTable.nickname[3];
        }

        seat = new int[4];
        seat[0] = otherTable.seat[0];
        seat[1] = otherTable.seat[1];
        if(maxPlayer == 3)
        {
            // -1 is the empty-seat marker that the display loops test with seat < 0.
            seat[2] = -1;
            seat[3] = otherTable.seat[2];
        }
        else
        {
            seat[2] = otherTable.seat[2];
            seat[3] = otherTable.seat[3];
        }

        gender = new int[4];
        gender[0] = otherTable.gender[0];
        gender[1] = otherTable.gender[1];
        if (maxPlayer == 3)
        {
            gender[3] = otherTable.gender[2];
        }
        else {
            gender[2] = otherTable.gender[2];
            gender[3] = otherTable.gender[3];
        }

        level = new int[4];
        level[0] = otherTable.level[0];
        level[1] = otherTable.level[1];
        if (maxPlayer == 3)
        {
            level[3] = otherTable.level[2];
        }
        else {
            level[2] = otherTable.level[2];
            level[3] = otherTable.level[3];
        }

        vipSign = new bool[4];
        vipSign[0] = otherTable.vipSign[0];
        vipSign[1] = otherTable.vipSign[1];
        if (maxPlayer == 3)
        {
            vipSign[3] = otherTable.vipSign[2];
        }else {
            vipSign[2] = otherTable.vipSign[2];
            vipSign[3] = otherTable.vipSign[3];
        }


        superAdmin = new bool[4];
        superAdmin[0] = otherTable.superAdmin[0];
        superAdmin[1] = otherTable.superAdmin[1];
        if (maxPlayer == 3)
        {
            superAdmin[3] = otherTable.superAdmin[2];
        }
        else {
            superAdmin[2] = otherTable.superAdmin[2];
            superAdmin[3] = otherTable.superAdmin[3];
        }

        hiddenRoom = otherTable.hiddenRoom;

        // Sets a default picture for all four slots by gender. In a three-player copy, gender[2]
        // stays 0 from the new array, so the empty slot 2 gets the male default.
        for (int a = 0; a < 4; a++) {
            if (gender[a] == 0)        // male
            {
                Photo[a].texture = Resources.Load<Texture2D>("Images/DefaultMale");
            }
            else
            {
                Photo[a].texture = Resources.Load<Texture2D>("Images/DefaultFemale");
            }
        }
       
    }

    /// <summary>
    /// Points each of the four Photo images at the matching texture in photo, which must hold at
    /// least four entries. SetNativeSize then resizes each RawImage to its new texture's pixel
    /// size.
    /// </summary>
    public void UpdateImg(List<RawImage> photo)
    {
        for (int a = 0; a < 4; a++)
        {
            Photo[a].texture = photo[a].texture;
            Photo[a].SetNativeSize();
        }
    }


    /// <summary>
    /// A coroutine that has to be run with StartCoroutine. It copies the data exactly as
    /// CopyTableValue does, then refreshes every slot. The fields all change before the first
    /// yield, but the UI updates slot by slot while the downloads run one after another. Slot i+1
    /// only starts after slot i's request has finished.
    /// </summary>
    public IEnumerator UpdateTable(TableObject otherTable)
    {
        roomKey = otherTable.roomKey;
        host = otherTable.host;
        betGrade = otherTable.betGrade;
        hasMission = otherTable.hasMission;
        winnerOnly = otherTable.winnerOnly;
        isRoomPlaying = otherTable.isRoomPlaying;
        extraRules = otherTable.extraRules;
        vipRoom = otherTable.vipRoom;
        speedRoom = otherTable.speedRoom;
        maxPlayer = otherTable.maxPlayer;

        nickname = new string[4];
        nickname[0] = otherTable.nickname[0];
        nickname[1] = otherTable.nickname[1];
        if (maxPlayer == 3)
        {
            nickname[3] = otherTable.nickname[2];
        }
        else {
            nickname[2] = otherTable.nickname[2];
            nickname[3] = otherTable.nickname[3];
        }

        seat = new int[4];
        seat[0] = otherTable.seat[0];
        seat[1] = otherTable.seat[1];
        if (maxPlayer == 3)
        {
            seat[2] = -1;
            seat[3] = otherTable.seat[2];
        }
        else
        {
            seat[2] = otherTable.seat[2];
            seat[3] = otherTable.seat[3];
        }

        gender = new int[4];
        gender[0] = otherTable.gender[0];
        gender[1] = otherTable.gender[1];
        if (maxPlayer == 3)
        {
            gender[3] = otherTable.gender[2];
        }
        else {
            gender[2] = otherTable.gender[2];
            gender[3] = otherTable.gender[3];
        }

        level = new int[4];
        level[0] = otherTable.level[0];
        level[1] = otherTable.level[1];
        if (maxPlayer == 3)
        {
            level[3] = otherTable.level[2];
        }else {
            level[2] = otherTable.level[2];
            level[3] = otherTable.level[3];
        }

        vipSign = new bool[4];
        vipSign[0] = otherTable.vipSign[0];
        vipSign[1] = otherTable.vipSign[1];
        if (maxPlayer == 3)
        {
            vipSign[3] = otherTable.vipSign[2];
        }
        else {
            vipSign[2] = otherTable.vipSign[2];
            vipSign[3] = otherTable.vipSign[3];
        }

        superAdmin = new bool[4];
        superAdmin[0] = otherTable.superAdmin[0];
        superAdmin[1] = otherTable.superAdmin[1];
        if (maxPlayer == 3)
        {
            superAdmin[3] = otherTable.superAdmin[2];
        }else {
            superAdmin[2] = otherTable.superAdmin[2];
            superAdmin[3] = otherTable.superAdmin[3];
        }
        hiddenRoom = otherTable.hiddenRoom;

 

        for (int i = 0; i < 4; i++)
        {
            // An empty seat shows the placeholder and hides the photo, level badge, name and VIP
            // mark.
            if(seat[i]<0)
            {
                Photo[i].gameObject.SetActive(false);
                txtPlayerImg[i].gameObject.SetActive(false);
                nicknamePlayer[i].SetActive(false);
                emptyPlayerSeat[i].SetActive(true);
                vipProfillSign[i].SetActive(false);
            }
            else
            {
                emptyPlayerSeat[i].SetActive(false);
                txtPlayerImg[i].gameObject.SetActive(true);
                Photo[i].gameObject.SetActive(true);
                nicknamePlayer[i].SetActive(true);
                if (vipSign[i])
                {
                    vipProfillSign[i].SetActive(true);
                }
                else
                {
                    vipProfillSign[i].SetActive(false);
                }
                txtPlayer[i].text = nickname[i];
                txtPlayerLevel[i].text = "Lv."+level[i].ToString();
                // The level badge sprite comes from "Images/lv" followed by the ID that
                // GetLevelTextureID returns for the level.
                txtPlayerImg[i].sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}", CapsaUtilities.GetLevelTextureID(level[i])));
                // The photo URL is the server's ImageURL with the seat number and ".jpg" appended.
                // For seat 1234, the URL is ImageURL followed by "1234.jpg".
                string photoURL = ServerManager.Instance.ImageURL + seat[i] + ".jpg";
                WWW WebServer = new WWW(photoURL);
                yield return WebServer;
                if (string.IsNullOrEmpty(WebServer.error))
                {
                    // Each read of WWW.texture makes a new texture, so it is read once.
                    Texture2D downloaded = WebServer.texture;
                    if (downloaded != null)
                    {
                        // LoadImage resizes this 1x1 ARGB32 texture to the decoded image's size.
                        // The downloaded texture is re-encoded at JPG quality 100, copied in here,
                        // and then destroyed, so only the new copy stays alive.
                        Texture2D PlayerPhoto = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                        PlayerPhoto.LoadImage(downloaded.EncodeToJPG(100));
                        Destroy(downloaded);
                        Photo[i].texture = PlayerPhoto;
                    }
                    else
                    {
                        // The request succeeded but gave no texture, so the slot falls back to the
                        // gender default.
                        if (gender[i] == 0)        // male
                        {
                            Photo[i].texture = Resources.Load<Texture2D>("Images/DefaultMale");
                        }
                        else
                        {
                            Photo[i].texture = Resources.Load<Texture2D>("Images/DefaultFemale");
                        }
                    }
                }
                else
                {
                    // The request failed, so the slot shows the gender default picture instead.
                    if (gender[i] == 0)        // male
                    {
                        Photo[i].texture = Resources.Load<Texture2D>("Images/DefaultMale");
                    }
                    else
                    {
                        Photo[i].texture = Resources.Load<Texture2D>("Images/DefaultFemale");
                    }
                }
                // Each request is released after its slot is handled, on both the success and
                // failure paths.
                WebServer.Dispose();
            }
        }

        if(maxPlayer == 3)
        {
            seat2GameObj.SetActive(false);
        }else
        {
            seat2GameObj.SetActive(true);
        }
        fastRoomSign.SetActive(speedRoom);
        roomLockImg.gameObject.SetActive(hiddenRoom);
        // When Indonesian is the active language, the title background swaps to the in-room logo
        // sprite.
        if(StringDataManager.ActiveLanguages == Languages.ID)
        {
            capsaBantingTitle();
        }

        // The bet is formatted by ConvertDisplayNumber, and the mission and winner labels pick
        // between two localized strings from each flag.
        txtBetValue.text = CapsaUtilities.ConvertDisplayNumber(betGrade);
        txtMission.text = hasMission ? StringDataManager.GetString("OTHER", "MISSION") : StringDataManager.GetString("OTHER", "NORMAL");
        txtWinnerOnly.text = winnerOnly ? StringDataManager.GetString("OTHER", "WINNER_ONLY") : StringDataManager.GetString("OTHER", "REGULAR");
    }

    /// <summary>
    /// Does the same visibility, text, badge and room-label refresh as UpdateTable, but downloads
    /// nothing and leaves the Photo textures alone. This suits data set by AssignTableValue or
    /// CopyTableValue.
    /// </summary>
    public void UpdateTableStatus()
    {
        for (int i = 0; i < 4; i++)
        {
            if (seat[i] < 0)
            {
                Photo[i].gameObject.SetActive(false);
                txtPlayerImg[i].gameObject.SetActive(false);
                nicknamePlayer[i].SetActive(false);
                emptyPlayerSeat[i].SetActive(true);
                vipProfillSign[i].SetActive(false);
            }
            else
            {
                emptyPlayerSeat[i].SetActive(false);
                txtPlayerImg[i].gameObject.SetActive(true);
                Photo[i].gameObject.SetActive(true);
                nicknamePlayer[i].SetActive(true);
                txtPlayer[i].text = nickname[i];
                if (vipSign[i])
                {
                    vipProfillSign[i].SetActive(true);
                }
                else
                {
                    vipProfillSign[i].SetActive(false);
                }
                txtPlayerLevel[i].text = "Lv." + level[i].ToString();
                txtPlayerImg[i].sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}", CapsaUtilities.GetLevelTextureID(level[i])));
            }
        }

        if (maxPlayer == 3)
        {
            seat2GameObj.SetActive(false);
        }
        else
        {
            seat2GameObj.SetActive(true);
        }
        fastRoomSign.SetActive(speedRoom);
        roomLockImg.gameObject.SetActive(hiddenRoom);
        if (StringDataManager.ActiveLanguages == Languages.ID)
        {
            capsaBantingTitle();
        }

        txtBetValue.text = CapsaUtilities.ConvertDisplayNumber(betGrade);
        txtMission.text = hasMission ? StringDataManager.GetString("OTHER", "MISSION") : StringDataManager.GetString("OTHER", "NORMAL");
        txtWinnerOnly.text = winnerOnly ? StringDataManager.GetString("OTHER", "WINNER_ONLY") : StringDataManager.GetString("OTHER", "REGULAR");
    }


    /// <summary>
    /// The checks run in a fixed order. A hidden room only shows a notice. A VIP room needs
    /// ActiveGirl above 0. Then comes the coin test, and a player who fails it is offered either a
    /// not-enough-coin notice or a store prompt.
    /// </summary>
    public void JoinRoom_Click()     // click join button
    {
        SoundManager.instance.PlayButtonSound();
        if (hiddenRoom)
        {
            PopupManager.ShowNotificationPopup(StringDataManager.GetString("SCENES", "FIND_ROOM_ENTER_SCERIPT"));
            return;
        }
        if (vipRoom && ServerManager.Instance.PlayerData.ActiveGirl <= 0) { 
            PopupManager.ShowNotificationPopup(StringDataManager.GetString("POPUPS", "NOT_ENTER_VIPROOM"));
            return;
        }
        // Entry needs a balance of at least 20 times the bet. With the jump-room buff the balance counts
        // double, so a bet of 1,000 needs 20,000 coins normally but only 10,000 with the buff. The
        // && terms bind tighter than ||, so each side of the || is one complete buff case.
        if (ServerManager.Instance.playerBuffList.buffData.ContainsKey((int)CapsaUtilities.PLAYER_BUFF_INDEX.PLAYER_BUFF_JUMPROOM) && ServerManager.Instance.PlayerData.InHandMoney * 2 >= betGrade * 20
            || !ServerManager.Instance.playerBuffList.buffData.ContainsKey((int)CapsaUtilities.PLAYER_BUFF_INDEX.PLAYER_BUFF_JUMPROOM) && ServerManager.Instance.PlayerData.InHandMoney >= betGrade * 20)
        {
            // Entry shows a loading popup, and after 2 seconds the callback loads RoomScene,
            // stores this table's room key and host on ServerManager, and starts the server
            // connection. SceneManager.LoadScene finishes in a later frame, so these values are
            // set before the new scene runs. The callback reads roomKey and host when it fires,
            // not when it is scheduled.
            PopupManager.ShowLoadingPopup(StringDataManager.GetString("OTHER", "ENTERING"));
            CapsaUtilities.CallDelayedMethod(2f, () =>
            {
                SceneManager.LoadScene("RoomScene");
                                                ServerManager.Instance.CurrentRoomKey = roomKey;
                ServerManager.Instance.GameHost = host;
                ServerManager.Instance.StartSFServer();
            });
        }
        else if(ServerManager.Instance.PlayerData.InHandMoney >= CapsaUtilities.MINIMUM_BET)
        {
            // This runs when the player cannot cover this table's bet but still holds at least
            // MINIMUM_BET, so only a notice is shown.
            PopupManager.ShowNotificationPopup(StringDataManager.GetString("NOTIFICATION", "ROOM_NOT_ENOUGH_COIN"));
        }
        else
        {
            { PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION", "ROOM_NO_COIN"), StringDataManager.GetString("OTHER", "STORE"), StringDataManager.GetString("OTHER", "CLOSE"),() =>
                {
                        // Choosing the store button loads StoreScene and sets
                        // StoreScene.openedTabs to 0.
                        SceneManager.LoadScene("StoreScene");
                        StoreScene.openedTabs = 0;
                 });
            }
        }
    }

    /// <summary>
    /// Replaces the title background with the "Images/inroom_logo" sprite and sets its size to 180
    /// by 130.
    /// </summary>
    public void capsaBantingTitle()
    {
        tableTitleBG.sprite = Resources.Load<Sprite>("Images/inroom_logo");
        tableTitleBG.rectTransform.sizeDelta = new Vector2(180f, 130f);
    }

    /// <summary>
    /// Index is a slot from 0 to 3. The popup gets that slot's seat value and whatever texture its
    /// photo currently shows.
    /// </summary>
    public void ShowProfile_Click(int index) {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPlayerProfilePopup(seat[index], Photo[index].texture);
    }
   
    /// <summary>
    /// A coroutine that downloads the photo for every slot from 0 to 3 in turn, building each URL
    /// from the seat value as UpdateTable does. It falls back to the gender default when the
    /// request fails or returns no texture. Only the Photo textures change; the data, visibility
    /// and text stay as they are.
    /// </summary>
    public IEnumerator loadUserPic()
    {
        for (int a = 0; a < 4; a++)
        {
            string photoURL = ServerManager.Instance.ImageURL + seat[a] + ".jpg";
            WWW WebServer = new WWW(photoURL);
            yield return WebServer;
            if (string.IsNullOrEmpty(WebServer.error))
            {
                Texture2D downloaded = WebServer.texture;
                if (downloaded != null)
                {
                    Texture2D PlayerPhoto = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    PlayerPhoto.LoadImage(downloaded.EncodeToJPG(100));
                    Destroy(downloaded);
                    Photo[a].texture = PlayerPhoto;
                }
                else
                {
                    if (gender[a] == 0)        // male
                    {
                        Photo[a].texture = Resources.Load<Texture2D>("Images/DefaultMale");
                    }
                    else
                    {
                        Photo[a].texture = Resources.Load<Texture2D>("Images/DefaultFemale");
                    }
                  
                }
            }
            else
            {
                if (gender[a] == 0)        // male
                {
                    Photo[a].texture = Resources.Load<Texture2D>("Images/DefaultMale");
                }
                else
                {
                    Photo[a].texture = Resources.Load<Texture2D>("Images/DefaultFemale");
                }
            }
            WebServer.Dispose();
        }
    }

    /// <summary>
    /// Sets the flag that JoinRoom_Click checks before allowing entry without an active girl.
    /// </summary>
    public void setVipRoom(bool vip) {
        vipRoom = vip;
    }

    public bool isVipRoom() {
        return vipRoom;
    }
}
