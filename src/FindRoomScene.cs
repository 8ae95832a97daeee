/*
 * Runs the find-room lobby screen. The player picks a stake tier (beginner, intermediate, expert
 * or VIP) or sets filters in a sliding search panel, and ChangeValues packs the current bet range
 * and filter values into a find-room request to the server. Replies come back through RoomCount
 * and CreateTables, which fill a fixed pool of TableObject cards on a horizontal scroll strip, and
 * DeleteRoom and UpdateRoom keep that pool current afterwards. Update first slides the strip in,
 * then runs per-frame card scaling, snap-to-centre and back-button handling. Awake must run before
 * Start, and OnLoadingCircle starts a 10 second timeout that only RoomCount cancels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X;

/// <summary>
/// Contain all properties functional of the find room scene
/// </summary>
/// 
public class FindRoomScene : Scene 
{
    #region Public Variables
    #region Variable Game Component
    /// <summary>
    /// Scene references wired in the inspector. The label, toggle and slider groups below are
    /// recoloured and moved by the methods of this class and are not created in code.
    /// </summary>
    public Image findRoomBG;
    public Image vipBtnBG;
    public GameObject RecommendButtonBG;
    public GameObject FriendButtonBG;
    public Image RecommendButtonIcon;
    public Image FriendButtonIcon;
    public RectTransform SearchPanel;
    public GameObject SearchPanelDisableLayer;
    public GameObject Hidden1FillSliderImg;
    public GameObject Hidden2FillSliderImg;
    public GameObject CreateButton;
    /// <summary>
    /// Each of the four toggle rows starts with an "All" toggle that takes priority in the
    /// Get*CreateRoom readers, so the specific toggles only matter while their "All" toggle is off.
    /// </summary>
    public Toggle AllRewardType, WinnerOnlyToggle, RegularToggle;
    public Toggle AllMissionType, MissionToggle, MissionOffToggle;
    public Toggle AllSpeedType, NormalToggle, FastToggle;
    public Toggle AllMaxType, Player3Toggle, Pplauer4Toggle;
    public Text RecommendButtonText, SearchButtonText, FriendButtonText;
    public Text CreateButtonText, BeginnerButtonText, InterButtonText, ExpertButtonText;
    public Text SearchValueText, SearchTypeText, SearchMissionText, SearchNowText;
    public Text SBeginnerText, SInterText, SExpertText;
    public Text AllType, RegularType, WinnerOnlyType;
    public Text AllMission, OnMission, OffMission;
    public Text AllSpeed, NormalSpeed, FastSpeed;
    public Text AllMaxUser, Max3User, Max4User;
    public Text SpeedType, MaxUserType;
    /// <summary>
    /// S-prefixed labels mark the twelve stops of the search panel's main bet slider, indexes 0 to
    /// 11. Yellow marks stops inside the selected range and white marks stops outside it.
    /// </summary>
    public Text SValue500, SValue1K, SValue3K, SValue5K, SValue8K;
    public Text SValue10K, SValue20K, SValue50K, SValue100K;
    public Text SValue250K, SValue500K, SValue1M;
    /// <summary>
    /// M-prefixed labels mark the same twelve stake values on the three tier sliders: 500 to 8K
    /// beginner, 10K to 100K intermediate, 250K to 1M expert.
    /// </summary>
    public Text MValue500, MValue1K, MValue3K, MValue5K, MValue8K;
    public Text MValue10K, MValue20K, MValue50K, MValue100K;
    public Text MValue250K, MValue500K, MValue1M;
    /// <summary>
    /// Room counts per tier, filled by RoomCount as "(n)".
    /// </summary>
    public Text BRoomCnt, IRoomCnt, ERoomCnt, VRoomCnt;
    public Text FindFailedText;
    public Slider BeginerSliderBet;
    public Slider IntermediaSliderBet;
    public Slider ExpertSliderBet;
    public GameObject BeginerBG, IntermediaBG, ExpertBG;
    public Text BeginerToolTipsText, InterToolTipsText, ExpertToolTipsText;
    public Image BeginerToolTipsImg, InterToolTipsImg, ExpertToolTipsImg;
    /// <summary>
    /// Fetched in Start. Their "OnType" integer and the beginner "ON" bool are the only record of
    /// which tier panel is open, and the tier methods read and rewrite them.
    /// </summary>
    private Animator BeginerAni, IntermediaAni, ExpertAni;
    public bool bStartAni;
    /// <summary>
    /// Set by SearchRooms_Click just before it opens a closed tier; the next ChangeValues call
    /// clears it and returns without sending a request.
    /// </summary>
    public bool bSearchFind;
    /// <summary>
    /// X position where the strip's slide-in animation stops, computed in CountTableLength from the
    /// card count.
    /// </summary>
    float movLowPostion;
    /// <summary>
    /// Tier slider indexes at the time of the last request. The tier slider end-drag handlers
    /// compare against them to skip a search when the handle ends where it started.
    /// </summary>
    int bBackupIdx;
    int iBackupIdx;
    int eBackupIdx;
    public GameObject LoadingCircle;
    /// <summary>
    /// Remembers whether the friends tab was active when the search panel opened, so cancelling the
    /// panel restores that tab instead of the recommend tab.
    /// </summary>
    private bool m_isFriendToggle;
    private float m_maxBetValue;
    private bool m_isONFriendsRoom;
    private bool m_isONRecommendRoom;
    /// <summary>
    /// Set only by BtnVClick. ChangeValues sends it as the VIP flag, and CreateTables reads it for
    /// the VIP base bet and then clears it.
    /// </summary>
    private bool m_findVipRoom;
    public GameObject FriendsRoomButton;
    public Image BGFriendsRoom;
    public Text txtFriendsRoom;
    public GameObject BetValuesSliders;
    public Text txtBet;
    public GameObject TooltipBet;
    public RectTransform rectTooltipBet;
    public GameObject HandleBet;
    public Slider thisSliderBet;
    public GameObject RoomtypeSliders;
    public Text txtRoomtype;
    public GameObject TooltipRoomtype;
    public RectTransform rectTooltipRoomtype;
    public GameObject HandleRoomType;
    public Slider thisSliderRoomtype;
    public GameObject MissionSliders;
    public Text txtMission;
    public GameObject TooltipMission;
    public RectTransform rectTooltipMission;
    public GameObject HandleMission;
    public Slider thisSliderMission;
    public GameObject highlighter;
    public Text txtHighlighter;
    /// <summary>
    /// One highlighter object is shared by the bet, room-type and mission sliders and is
    /// re-parented to whichever handle is being dragged.
    /// </summary>
    private RectTransform rectHighlighter;
    public GameObject theConnecterSliderBet;
    private Slider thisConnecterSliderBet;
    public GameObject theConnecterSliderRoomtype;
    private Slider thisConnecterSliderRoomtype;
    public GameObject theConnecterSliderMission;
    private Slider thisConnecterSliderMission;
    public GameObject TableGenerators;
    /// <summary>
    /// Number of leading entries in tableObjects that currently show a room. UpdateRoom caps it at
    /// 20, and the strip width is derived from it.
    /// </summary>
    public int tableNumber;
    /// <summary>
    /// Fixed pool of card objects. Cards are reused by copying values into them rather than being
    /// created or destroyed.
    /// </summary>
    public List<TableObject> tableObjects;
    /// <summary>
    /// Extra card placed after the room cards; its values come from CheckBetValue and the filters,
    /// and CreateInstantButton_Click uses them to create a room.
    /// </summary>
    public TableObject endTable;
    private RectTransform tableRectTransform;
    
    public GameObject ScrollRectEnsuresVisibles;
    public bool Snap;
    public RectTransform MaskTransform;
    /// <summary>
    /// Cards that take part in centring and scaling. CountTableLength resets the scale of the first
    /// two entries directly.
    /// </summary>
    public RectTransform[] TargetList;
    public RectTransform CenteredObject;
    /// <summary>
    /// Both colliders are taken from the scroll object in Awake: the first BoxCollider2D detects
    /// the centred card, the second marks the zone where cards are scaled.
    /// </summary>
    public Collider2D CenterCollider;
    public Collider2D TransformCollider;
    private ScrollRect _mScrollRect;
    private RectTransform _mScrollTransform;
    private RectTransform _mContent;
    private Vector2 tempNormalizedPosition;
    public float scaleMinimal;
    public float distances;
    private Vector3 minScale;
    /// <summary>
    /// The full-size zone around the scaling collider is the screen resolution width divided by
    /// this value.
    /// </summary>
    public float screenDivider;
    /// <summary>
    /// State for EndScrollDetectTableScroller: the last sampled normalized position, a time
    /// accumulator between samples, the newest sample and the distance between the two.
    /// </summary>
    private float lastScrollPosition;
    private float timeDetector;
    private float tempPos;
    private float tempDistance;
    /// <summary>
    /// Set when CenterOnItem starts a tween. While set, the settle detector does no further
    /// centring; it is cleared at drag end or when tables are rebuilt.
    /// </summary>
    private bool isTweening;
    private bool isDrag;
    /// <summary>
    /// Single base bet chosen from hand money by CheckBetValue; it is shown on endTable and sent as
    /// the base bet of an instant room.
    /// </summary>
    private long betRoomsValue;
    private bool winnerOnlyInstantRoomsValue;
    /// <summary>
    /// Filter values sent with each search: -1 means any, 0 and 1 pick one of the two options read
    /// from the toggles.
    /// </summary>
    private int roomtypeRoomsValue;
    private int speedtypeRoomsValue;
    private int maxtypeRoomsValue;
    /// <summary>
    /// True while the slide-in animation is waiting or running. It blocks the drag handlers and the
    /// per-frame scroll logic in Update.
    /// </summary>
    private bool bScrollFirstCk = true;
    /// <summary>
    /// -9999 means no slide-in is armed. ChangeValues writes it and CountTableLength replaces it
    /// with the start position.
    /// </summary>
    private float movPostion = -9999f;
    public float AnimTime = 0.5f;
    private Vector3 maxScale = new Vector3(1f, 1f, 1f);
    private Vector3 tempScale = Vector3.zero;
    private bool missionInstantRoomsValue = true;
    private int missionRoomsValue = 1;
    /// <summary>
    /// Stake range sent as MINIMUM_RANGE and MAXIMUM_RANGE. Several slider and tier methods
    /// overwrite these; the last one before ChangeValues wins.
    /// </summary>
    private long minBetValue = 500;
    private long maxBetValue = 500;

    #endregion
    #endregion
    #region Public Methods

    /// <summary>
    /// Fills every label from the string tables, then moves toggles and labels to hand-placed x
    /// positions for the active language.
    /// </summary>
    private void SetupString()
    {
        RecommendButtonText.text = StringDataManager.GetString("SCENES", "FIND_RECOMMEND");
        SearchButtonText.text = StringDataManager.GetString("SCENES", "FIND_SEARCH_ADVANCED");
        FriendButtonText.text = StringDataManager.GetString("SCENES", "FIND_FRIENDROOMS");
        BeginnerButtonText.text = SBeginnerText.text = StringDataManager.GetString("SCENES", "FIND_BEGINNER");
        InterButtonText.text = SInterText.text = StringDataManager.GetString("SCENES", "FIND_INTERMEDIATE");
        ExpertButtonText.text = SExpertText.text = StringDataManager.GetString("SCENES", "FIND_EXPERT");
        FindFailedText.text = StringDataManager.GetString("SCENES", "FIND_ROOM_SEARCH_FAILED");
        CreateButtonText.text = StringDataManager.GetString("SCENES", "FIND_CREATE");
        SearchValueText.text = StringDataManager.GetString("POPUPS", "RINVITE_VALUE");
        SearchTypeText.text = StringDataManager.GetString("POPUPS", "RINVITE_TYPE");
        SearchMissionText.text = StringDataManager.GetString("POPUPS", "RINVITE_MISSION");
        SearchNowText.text = StringDataManager.GetString("SCENES", "FIND_SEARCHROOMS");
        SpeedType.text = StringDataManager.GetString("OTHER", "FIND_ROOM_SPEED");
        MaxUserType.text = StringDataManager.GetString("POPUPS", "CREATEROOM_MAXPLAYER");
        AllType.text = StringDataManager.GetString("OTHER", "ALL");
        RegularType.text = StringDataManager.GetString("OTHER", "REGULAR");
        WinnerOnlyType.text = StringDataManager.GetString("OTHER", "WINNER_ONLY");
        AllMission.text = StringDataManager.GetString("OTHER", "ALL");
        OnMission.text = StringDataManager.GetString("OTHER", "ON");
        OffMission.text = StringDataManager.GetString("OTHER", "OFF");
        AllSpeed.text = StringDataManager.GetString("OTHER", "ALL");
        AllMaxUser.text = StringDataManager.GetString("OTHER", "ALL");
        NormalSpeed.text = StringDataManager.GetString("POPUPS", "SPEED_NORMAL");
        FastSpeed.text = StringDataManager.GetString("POPUPS", "SPEED_FAST");
        // The two speed labels get their positions here before the language branches, so a
        // language matching no branch still has them placed.
        NormalSpeed.transform.localPosition = new Vector3(110f, -2f, 0);
        FastSpeed.transform.localPosition = new Vector3(190f, -2f, 0);
        // Each pooled card and the end card load their own strings.
        for(int i = 0; i < tableObjects.Count; i++)
        {
            tableObjects[i].SetUpString();
        }
        endTable.SetUpString();

        // Only these four languages have layouts. The ID and TH branches leave RegularType and
        // WinnerOnlyType where the scene placed them; any other language keeps scene positions for
        // all but the two speed labels.
        if(StringDataManager.ActiveLanguages == Languages.EN){ //English
            AllRewardType.transform.localPosition = new Vector3(35f, -2f, 0f);
            RegularToggle.transform.localPosition = new Vector3(128f, -2f, 0f);
            WinnerOnlyToggle.transform.localPosition = new Vector3(244f, -2f, 0f);

            AllMissionType.transform.localPosition = new Vector3(70f, -2f, 0f);
            MissionToggle.transform.localPosition = new Vector3(130f, -2f, 0f);
            MissionOffToggle.transform.localPosition = new Vector3(200f, -2f, 0f);

            AllSpeedType.transform.localPosition = new Vector3(86f, -2f, 0f);
            NormalToggle.transform.localPosition = new Vector3(176f, -2f, 0f);
            FastToggle.transform.localPosition = new Vector3(295f, -2f, 0f);

            AllMaxType.transform.localPosition = new Vector3(105f, -2f, 0f);
            Player3Toggle.transform.localPosition = new Vector3(165f, -2f, 0f);
            Pplauer4Toggle.transform.localPosition = new Vector3(235f, -2f, 0f);

            AllType.transform.localPosition = new Vector3(70f, -2f, 0f);
            RegularType.transform.localPosition = new Vector3(110f, -2f, 0f);
            WinnerOnlyType.transform.localPosition = new Vector3(190f, -2f, 0f);

            AllMission.transform.localPosition = new Vector3(50f, -2f, 0f);
            OnMission.transform.localPosition = new Vector3(55f, -2f, 0f);
            OffMission.transform.localPosition = new Vector3(55f, -2f, 0f);

            AllSpeed.transform.localPosition = new Vector3(70f, -2f, 0f);
            NormalSpeed.transform.localPosition = new Vector3(110f, -2f, 0f);
            FastSpeed.transform.localPosition = new Vector3(190f, -2f, 0f);

            AllMaxUser.transform.localPosition = new Vector3(50f, -2f, 0f);
            Max3User.transform.localPosition = new Vector3(55f, -2f, 0f);
            Max4User.transform.localPosition = new Vector3(55f, -2f, 0f);
        }else if(StringDataManager.ActiveLanguages == Languages.ID){
            AllRewardType.transform.localPosition = new Vector3(35f, -2f, 0f);
            RegularToggle.transform.localPosition = new Vector3(162f, -2f, 0f);
            WinnerOnlyToggle.transform.localPosition = new Vector3(275f, -2f, 0f);

            AllMissionType.transform.localPosition = new Vector3(70f, -2f, 0f);
            MissionToggle.transform.localPosition = new Vector3(180f, -2f, 0f);
            MissionOffToggle.transform.localPosition = new Vector3(250f, -2f, 0f);

            AllSpeedType.transform.localPosition = new Vector3(86f, -2f, 0f);
            NormalToggle.transform.localPosition = new Vector3(213f, -2f, 0f);
            FastToggle.transform.localPosition = new Vector3(325f, -2f, 0f);

            AllMaxType.transform.localPosition = new Vector3(105f, -2f, 0f);
            Player3Toggle.transform.localPosition = new Vector3(215f, -2f, 0f);
            Pplauer4Toggle.transform.localPosition = new Vector3(285f, -2f, 0f);

            AllType.transform.localPosition = new Vector3(115f, -2f, 0f);

            AllMission.transform.localPosition = new Vector3(95f, -2f, 0f);
            OnMission.transform.localPosition = new Vector3(54f, -2f, 0f);
            OffMission.transform.localPosition = new Vector3(54f, -2f, 0f);

            AllSpeed.transform.localPosition = new Vector3(115f, -2f, 0f);
            NormalSpeed.transform.localPosition = new Vector3(110f, -2f, 0f);
            FastSpeed.transform.localPosition = new Vector3(190f, -2f, 0f);

            AllMaxUser.transform.localPosition = new Vector3(95f, -2f, 0f);
            Max3User.transform.localPosition = new Vector3(54f, -2f, 0f);
            Max4User.transform.localPosition = new Vector3(54f, -2f, 0f);
        }else if(StringDataManager.ActiveLanguages == Languages.TH){ //Thailand
            AllRewardType.transform.localPosition = new Vector3(35f, -2f, 0f);
            RegularToggle.transform.localPosition = new Vector3(162f, -2f, 0f);
            WinnerOnlyToggle.transform.localPosition = new Vector3(240.5f, -2f, 0f);

            AllMissionType.transform.localPosition = new Vector3(70f, -2f, 0f);
            MissionToggle.transform.localPosition = new Vector3(180f, -2f, 0f);
            MissionOffToggle.transform.localPosition = new Vector3(250f, -2f, 0f);
            
            AllSpeedType.transform.localPosition = new Vector3(86f, -2f, 0f);
            NormalToggle.transform.localPosition = new Vector3(213f, -2f, 0f);
            FastToggle.transform.localPosition = new Vector3(291.3f, -2f, 0f);
            
            AllMaxType.transform.localPosition = new Vector3(105f, -2f, 0f);
            Player3Toggle.transform.localPosition = new Vector3(215f, -2f, 0f);
            Pplauer4Toggle.transform.localPosition = new Vector3(285f, -2f, 0f);

            AllType.transform.localPosition = new Vector3(110f, -2f, 0f);

            AllMission.transform.localPosition = new Vector3(90f, -2f, 0f);
            OnMission.transform.localPosition = new Vector3(54f, -2f, 0f);
            OffMission.transform.localPosition = new Vector3(54f, -2f, 0f);

            AllSpeed.transform.localPosition = new Vector3(110f, -2f, 0f);
            NormalSpeed.transform.localPosition = new Vector3(110f, -2f, 0f);
            FastSpeed.transform.localPosition = new Vector3(190f, -2f, 0f);

            AllMaxUser.transform.localPosition = new Vector3(90f, -2f, 0f);
            Max3User.transform.localPosition = new Vector3(54f, -2f, 0f);
            Max4User.transform.localPosition = new Vector3(54f, -2f, 0f);
        }else if(StringDataManager.ActiveLanguages == Languages.KR){ //Korean
            AllRewardType.transform.localPosition = new Vector3(35f, -2f, 0f);
            RegularToggle.transform.localPosition = new Vector3(128f, -2f, 0f);
            WinnerOnlyToggle.transform.localPosition = new Vector3(210f, -2f, 0f);

            AllMissionType.transform.localPosition = new Vector3(70f, -2f, 0f);
            MissionToggle.transform.localPosition = new Vector3(140f, -2f, 0f);
            MissionOffToggle.transform.localPosition = new Vector3(220f, -2f, 0f);

            AllSpeedType.transform.localPosition = new Vector3(86f, -2f, 0f);
            NormalToggle.transform.localPosition = new Vector3(176f, -2f, 0f);
            FastToggle.transform.localPosition = new Vector3(258f, -2f, 0f);

            AllMaxType.transform.localPosition = new Vector3(105f, -2f, 0f);
            Player3Toggle.transform.localPosition = new Vector3(175f, -2f, 0f);
            Pplauer4Toggle.transform.localPosition = new Vector3(255f, -2f, 0f);

            AllType.transform.localPosition = new Vector3(85f, -2f, 0f);
            RegularType.transform.localPosition = new Vector3(110f, -2f, 0f);
            WinnerOnlyType.transform.localPosition = new Vector3(190f, -2f, 0f);

            AllMission.transform.localPosition = new Vector3(65f, -2f, 0f);
            OnMission.transform.localPosition = new Vector3(65f, -2f, 0f);
            OffMission.transform.localPosition = new Vector3(65f, -2f, 0f);

            AllSpeed.transform.localPosition = new Vector3(85f, -2f, 0f);
            NormalSpeed.transform.localPosition = new Vector3(110f, -2f, 0f);
            FastSpeed.transform.localPosition = new Vector3(190f, -2f, 0f);

            AllMaxUser.transform.localPosition = new Vector3(65f, -2f, 0f);
            Max3User.transform.localPosition = new Vector3(55f, -2f, 0f);
            Max4User.transform.localPosition = new Vector3(55f, -2f, 0f);
        }
    }

    /// <summary>
    /// Sends EXIT_FIND_ROOM with an empty payload when this object is destroyed, such as when
    /// another scene is loaded.
    /// </summary>
    void OnDestroy()
    {
        ISFSObject SFSR = new SFSObject();
        ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.EXIT_FIND_ROOM, SFSR));   
    }

    /// <summary>
    /// Start runs after Awake, so the scroll rect and colliders are already cached when the first
    /// search and its tables arrive.
    /// </summary>
    void Start()
    {
        bStartAni = false;
        bScrollFirstCk = true;

        SetupString();
        // Puts the main search-panel slider on the highest stop the player's hand money reaches
        // and highlights the stops below it in that tier.
        GetBetSliderValue(ServerManager.Instance.PlayerData.InHandMoney);
        
        // The search starts with every filter at "any" except mission, which is 1 (mission rooms
        // only).
        roomtypeRoomsValue = -1;
        missionRoomsValue = 1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;

        // Cached here because CountTableLength and the drag handlers use them; it has to happen
        // before any search reply reaches CreateTables.
        tableRectTransform = TableGenerators.GetComponent<RectTransform>();
        rectHighlighter = highlighter.GetComponent<RectTransform>();
        // Selects the recommend tab without sound and sends the first search, using whatever bet
        // range is held at this point.
        RecommendButton_Click(false, true);

        // The animators must be fetched before CheckBetSliderValue, which sets their parameters to
        // open the tier matching hand money.
        BeginerAni = BeginerBG.GetComponent<Animator>();
        IntermediaAni = IntermediaBG.GetComponent<Animator>();
        ExpertAni = ExpertBG.GetComponent<Animator>();

        CheckBetSliderValue(ServerManager.Instance.PlayerData.InHandMoney);
        // A positive ActiveGirl value selects the VIP background; zero or less uses the regular
        // one.
        if ((int)ServerManager.Instance.PlayerData.ActiveGirl > 0)
        {
            findRoomBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
        }
        else
        {
            findRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }
    }

    #region Go to Scene
    public void GoToMainMenuScene()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("MainMenuScene");
    }
    public void GoToFriendsScene()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("FriendsScene");
    }
    public void ShowSettingsPopup()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("SettingsPopup");
    }
    public void ShowCreateRoomPopup()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("CreateRoomPopup");
    }

    public void GoToStoreScene()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("StoreScene");
    }
    #endregion

    /// <summary>
    /// Maps the main slider's value to one of twelve stake labels by thresholds, writing both the
    /// tooltip and the shared highlighter. For example 4.5 is below 5 and shows "8K"; any value of
    /// 11 or more shows "1M".
    /// </summary>
    public void ChangeBet()
    {
        string txtBetConvert;

        if (thisSliderBet.value < 1f) {
            txtBetConvert = "500";
            txtBet.text = "500";
            txtHighlighter.text = "500";
        } else if (thisSliderBet.value < 2f) {
            txtBetConvert = "1K";
            txtBet.text = "1K";
            txtHighlighter.text = "1K";
        } else if (thisSliderBet.value < 3f) {
            txtBetConvert = "3K";
            txtBet.text = "3K";
            txtHighlighter.text = "3K";
        } else if (thisSliderBet.value < 4f) {
            txtBetConvert = "5K";
            txtBet.text = "5K";
            txtHighlighter.text = "5K";
        } else if (thisSliderBet.value < 5f) {
            txtBetConvert = "8K";
            txtBet.text = "8K";
            txtHighlighter.text = "8K";
        } else if (thisSliderBet.value < 6f) {
            txtBetConvert = "10K";
            txtBet.text = "10K";
            txtHighlighter.text = "10K";
        } else if (thisSliderBet.value < 7f) {
            txtBetConvert = "20K";
            txtBet.text = "20K";
            txtHighlighter.text = "20K";
        } else if (thisSliderBet.value < 8f) {
            txtBetConvert = "50K";
            txtBet.text = "50K";
            txtHighlighter.text = "50K";
        } else if (thisSliderBet.value < 9f) {
            txtBetConvert = "100K";
            txtBet.text = "100K";
            txtHighlighter.text = "100K";
        } else if (thisSliderBet.value < 10f) {
            txtBetConvert = "250K";
            txtBet.text = "250K";
            txtHighlighter.text = "250K";
        } else if (thisSliderBet.value < 11f) {
            txtBetConvert = "500K";
            txtBet.text = "500K";
            txtHighlighter.text = "500K";
        } else {
            txtBetConvert = "1M";
            txtBet.text = "1M";
            txtHighlighter.text = "1M";
        }
    }

    /// <summary>
    /// Chooses one base bet from hand money, the highest stop it reaches. Non-VIP example: 450,000
    /// is at least 400,000, so the bet is 20,000; anything below 20,000 gets 500.
    /// </summary>
    public void CheckBetValue(long handMoney, bool vip)
    {
        if (!vip) {
            if (handMoney >= 20000000) {
                betRoomsValue = 1000000;
            } else if (handMoney >= 10000000) {
                betRoomsValue = 500000;
            } else if (handMoney >= 5000000) {
                betRoomsValue = 250000;
            } else if (handMoney >= 2000000) {
                betRoomsValue = 100000;
            } else if (handMoney >= 1000000) {
                betRoomsValue = 50000;
            } else if (handMoney >= 400000) {
                betRoomsValue = 20000;
            } else if (handMoney >= 200000) {
                betRoomsValue = 10000;
            } else if (handMoney >= 160000) {
                betRoomsValue = 8000;
            } else if (handMoney >= 100000) {
                betRoomsValue = 5000;
            } else if (handMoney >= 60000) {
                betRoomsValue = 3000;
            } else if (handMoney >= 20000) {
                betRoomsValue = 1000;
            } else {
                betRoomsValue = 500;
            }
        } else {
            // The VIP ladder starts at 5,000,000; with less hand money betRoomsValue keeps its
            // previous value, which CreateTables has just set from the non-VIP ladder.
            if (handMoney >= 100000000) {
                betRoomsValue = 5000000;
            } else if (handMoney >= 20000000) {
                betRoomsValue = 1000000;
            } else if (handMoney >= 10000000) {
                betRoomsValue = 500000;
            } else if (handMoney >= 5000000) {
                betRoomsValue = 250000;
            }
        }
    }

    /// <summary>
    /// Opens the tier that hand money reaches, puts that tier's slider on the highest affordable
    /// stop, highlights the stops up to it and sets the bet range. For example 1,500,000 opens
    /// intermediate at index 2 with a range of 10,000 to 50,000. The thresholds match
    /// CheckBetValue.
    /// </summary>
    public void CheckBetSliderValue(long handMoney)
    {
        if (handMoney >= 20000000) {
            MValue1M.color = new Color32(255, 255, 0, 255);
            MValue500K.color = new Color32(255, 255, 0, 255);
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertButtonText.color = new Color32(255, 255, 0, 255);
            ExpertAni.SetInteger("OnType", 1);
            ExpertSliderBet.value = eBackupIdx = 2;
            minBetValue = 250000;
            maxBetValue = 1000000;
        } else if (handMoney >= 10000000) {
            MValue500K.color = new Color32(255, 255, 0, 255);
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertButtonText.color = new Color32(255, 255, 0, 255);
            ExpertAni.SetInteger("OnType", 1);
            ExpertSliderBet.value = eBackupIdx = 1;
            minBetValue = 250000;
            maxBetValue = 500000;
        } else if (handMoney >= 5000000) {
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertButtonText.color = new Color32(255, 255, 0, 255);
            ExpertAni.SetInteger("OnType", 1);
            ExpertSliderBet.value = eBackupIdx = 0;
            minBetValue = 250000;
            maxBetValue = 250000;
        } else if (handMoney >= 2000000) {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            MValue100K.color = new Color32(255, 255, 0, 255);
            InterButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 1);
            IntermediaSliderBet.value = iBackupIdx = 3;
            minBetValue = 10000;
            maxBetValue = 100000;
        } else if (handMoney >= 1000000) {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            InterButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 1);
            IntermediaSliderBet.value = iBackupIdx = 2;
            minBetValue = 10000;
            maxBetValue = 50000;
        } else if (handMoney >= 400000) {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            InterButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 1);
            IntermediaSliderBet.value = iBackupIdx = 1;
            minBetValue = 10000;
            maxBetValue = 20000;
        } else if (handMoney >= 200000) {
            MValue10K.color = new Color32(255, 255, 0, 255);
            InterButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 1);
            IntermediaSliderBet.value = iBackupIdx = 0;
            minBetValue = 10000;
            maxBetValue = 10000;
        } else if (handMoney >= 160000) {
            // In every beginner branch the intermediate animator gets OnType 8 and the beginner
            // animator is switched on.
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            MValue8K.color = new Color32(255, 255, 0, 255);
            BeginnerButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 8);
            BeginerAni.SetBool("ON", true);
            BeginerSliderBet.value = bBackupIdx = 4;
            minBetValue = 500;
            maxBetValue = 8000;
        } else if (handMoney >= 100000) {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            BeginnerButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 8);
            BeginerAni.SetBool("ON", true);
            BeginerSliderBet.value = bBackupIdx = 3;
            minBetValue = 500;
            maxBetValue = 5000;
        } else if (handMoney >= 60000) {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            BeginnerButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 8);
            BeginerAni.SetBool("ON", true);
            BeginerSliderBet.value = bBackupIdx = 2;
            minBetValue = 500;
            maxBetValue = 3000;
        } else if (handMoney >= 20000) {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            BeginnerButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 8);
            BeginerAni.SetBool("ON", true);
            BeginerSliderBet.value = bBackupIdx = 1;
            minBetValue = 500;
            maxBetValue = 1000;
        } else {
            MValue500.color = new Color32(255, 255, 0, 255);
            BeginnerButtonText.color = new Color32(255, 255, 0, 255);
            IntermediaAni.SetInteger("OnType", 8);
            BeginerAni.SetBool("ON", true);
            BeginerSliderBet.value = bBackupIdx = 0;
            minBetValue = 500;
            maxBetValue = 500;
        }
    }
    
    /// <summary>
    /// Same thresholds as CheckBetSliderValue, but on the single 0–11 main slider. For example
    /// 250,000 reaches the 200,000 step, giving index 5 (10K) with only the 10K label highlighted.
    /// The bet range is not changed here.
    /// </summary>
    public void GetBetSliderValue (long handMoney)
    {
        if (handMoney >= 20000000) {
            thisSliderBet.value = 11;
            SValue250K.color = new Color32(255, 255, 0, 255);
            SValue500K.color = new Color32(255, 255, 0, 255);
            SValue1M.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 10000000) {
            thisSliderBet.value = 10;
            SValue250K.color = new Color32(255, 255, 0, 255);
            SValue500K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 5000000) {
            thisSliderBet.value = 9;
            SValue250K.color = new Color32(255, 255,0, 255);
            
        } else if (handMoney >= 2000000) {
            thisSliderBet.value = 8;
            SValue10K.color = new Color32(255, 255, 0, 255);
            SValue20K.color = new Color32(255, 255, 0, 255);
            SValue50K.color = new Color32(255, 255, 0, 255);
            SValue100K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 1000000) {
            thisSliderBet.value = 7;
            SValue10K.color = new Color32(255, 255, 0, 255);
            SValue20K.color = new Color32(255, 255, 0, 255);
            SValue50K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 400000) {
            thisSliderBet.value = 6;
            SValue10K.color = new Color32(255, 255, 0, 255);
            SValue20K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 200000) {
            thisSliderBet.value = 5;
            SValue10K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 160000) {
            thisSliderBet.value = 4;
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
            SValue3K.color = new Color32(255, 255, 0, 255);
            SValue5K.color = new Color32(255, 255, 0, 255);
            SValue8K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 100000) {
            thisSliderBet.value = 3;
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
            SValue3K.color = new Color32(255, 255, 0, 255);
            SValue5K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 60000) {
            thisSliderBet.value = 2;
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
            SValue3K.color = new Color32(255, 255, 0, 255);
        } else if (handMoney >= 20000) {
            thisSliderBet.value = 1;
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
        } else {
            thisSliderBet.value = 0;
            SValue500.color = new Color32(255, 255, 0, 255);
        }
        m_maxBetValue = thisSliderBet.value;
    }

    /// <summary>
    /// Room-type slider: below 1 is "all", below 2 "winner only", anything else "regular". Both the
    /// tooltip and the shared highlighter get the text.
    /// </summary>
    public void ChangeType()
    {
        if (thisSliderRoomtype.value < 1f) {
            txtRoomtype.text = StringDataManager.GetString("OTHER", "ALL");
            txtHighlighter.text = StringDataManager.GetString("OTHER", "ALL");
        } else if (thisSliderRoomtype.value < 2f) {
            txtRoomtype.text = StringDataManager.GetString("OTHER", "WINNER_ONLY");
            txtHighlighter.text = StringDataManager.GetString("OTHER", "WINNER_ONLY");
        } else {
            txtRoomtype.text = StringDataManager.GetString("OTHER", "REGULAR");
            txtHighlighter.text = StringDataManager.GetString("OTHER", "REGULAR");
        }
    }

    /// <summary>
    /// Mission slider: below 1 is "all", below 2 "on", anything else "off".
    /// </summary>
    public void ChangeMission()
    {
        if (thisSliderMission.value < 1f) {
            txtMission.text = StringDataManager.GetString("OTHER", "ALL");
            txtHighlighter.text = StringDataManager.GetString("OTHER", "ALL");
        } else if (thisSliderMission.value < 2f) {
            txtMission.text = StringDataManager.GetString("OTHER", "ON");
            txtHighlighter.text = StringDataManager.GetString("OTHER", "ON");
        } else {
            txtMission.text = StringDataManager.GetString("OTHER", "OFF");
            txtHighlighter.text = StringDataManager.GetString("OTHER", "OFF");
        }
    }
#region Synchronize Slider Bet, Roomtype, Mission
    /// <summary>
    /// Refreshes all three tooltip texts after a drag, because the shared highlighter text was last
    /// written by only one slider.
    /// </summary>
    private void ChangeFirstValue() {
        ChangeBet(); 
        ChangeType();
        ChangeMission();
    }
    /// <summary>
    /// While the handle is dragged, the static tooltip is hidden and the shared highlighter sits 13
    /// units above the handle so the value follows the finger.
    /// </summary>
    public void OnDragTooltipBet() {
        ChangeBet();
        TooltipBet.SetActive(false);
        rectHighlighter.SetParent(HandleBet.transform);
        rectHighlighter.anchoredPosition = new Vector2(0f, 13f);
        highlighter.SetActive(true);
    }
    public void OnDragTooltipMission() {
        ChangeMission();
        TooltipMission.SetActive(false);
        rectHighlighter.SetParent(HandleMission.transform);
        rectHighlighter.anchoredPosition = new Vector2(0f, 13f);
        highlighter.SetActive(true);
    }
    public void OnDragTooltipRoomtype()
    {
        ChangeType();
        TooltipRoomtype.SetActive(false);
        rectHighlighter.SetParent(HandleRoomType.transform);
        rectHighlighter.anchoredPosition = new Vector2(0f, 13f);
        highlighter.SetActive(true);
    }
    /// <summary>
    /// On release the highlighter goes back under the slider group's parent and hides, and the
    /// static tooltip returns.
    /// </summary>
    public void EndDragTooltipBet() {
        ChangeFirstValue();
        rectHighlighter.SetParent(BetValuesSliders.transform.parent);
        highlighter.SetActive(false);
        TooltipBet.SetActive(true);
    }
    public void EndDragTooltipMission() {
        ChangeFirstValue();
        rectHighlighter.SetParent(MissionSliders.transform.parent);
        highlighter.SetActive(false);
        TooltipMission.SetActive(true);
    }
    public void EndDragTooltipRoomtype()
    {
        ChangeFirstValue();
        rectHighlighter.SetParent(RoomtypeSliders.transform.parent);
        highlighter.SetActive(false);
        TooltipRoomtype.SetActive(true);
    }
    /// <summary>
    /// Copies the companion slider's value onto the displayed slider, so the two stay at the same
    /// stop.
    /// </summary>
    public void SynchronizeSliderBet()
    {
        thisSliderBet.value = thisConnecterSliderBet.value;
    }
    public void SynchronizeSliderMission()
    {
        thisSliderMission.value = thisConnecterSliderMission.value;
    }
    public void SynchronizeSliderRoomtype()
    {
        thisSliderRoomtype.value = thisConnecterSliderRoomtype.value;
    }
    #endregion
    /// <summary>
    /// Reply handler for room counts; cancels the pending search timeout and hides the failure
    /// text. rCnt is indexed by main-slider stop and needs at least 12 entries: 0–4 beginner, 5–8
    /// intermediate, 9–11 expert. With every entry 1 the labels read (5), (4) and (3); vrCnt is
    /// summed whatever its length.
    /// </summary>
    public void RoomCount(int[] rCnt, int[] vrCnt)
    {
        StopCoroutine("WaitFindRoom");
        FindFailedText.gameObject.SetActive(false);
        int BCount = rCnt[0] + rCnt[1] + rCnt[2] + rCnt[3] + rCnt[4];
        int ICount = rCnt[5] + rCnt[6] + rCnt[7] + rCnt[8];
        int ECount = rCnt[9] + rCnt[10] + rCnt[11];
        int VCount = 0;
        for (int i = 0; i < vrCnt.Length; i++) {
            VCount += vrCnt[i];
        }
        
        BRoomCnt.text = "(" + BCount.ToString() + ")";
        IRoomCnt.text = "(" + ICount.ToString() + ")";
        ERoomCnt.text = "(" + ECount.ToString() + ")";
        VRoomCnt.text = "(" + VCount.ToString() + ")";
    }
    /// <summary>
    /// Rebuilds the strip from a search reply. tableNumber is set first because ClearTable leaves
    /// the count alone and CountTableLength sizes the strip from it; newTable must not hold more
    /// entries than the pool.
    /// </summary>
    public void CreateTables(List<TableObject> newTable)
    {
        tableNumber = newTable.Count;
        
        ClearTable();
        CountTableLength();
        // The non-VIP bet is computed first; the VIP call below replaces it only for a VIP search
        // by a player with a positive ActiveGirl.
        CheckBetValue(ServerManager.Instance.PlayerData.InHandMoney, false);

        endTable.gameObject.SetActive(true);
        endTable.setVipRoom(m_findVipRoom);
        if (m_findVipRoom && (int)ServerManager.Instance.PlayerData.ActiveGirl > 0) {
            CheckBetValue(ServerManager.Instance.PlayerData.InHandMoney, true);
        }
        if (StringDataManager.ActiveLanguages == Languages.ID) {
            endTable.capsaBantingTitle();
        }
        endTable.txtBetValue.text = CapsaUtilities.ConvertDisplayNumber(betRoomsValue);
        // Mission shows "mission" only for value 1, so "any" (-1) and "off" (0) both read as
        // normal; the room-type label follows the same rule with winner only.
        endTable.txtMission.text = missionRoomsValue == 1 ? StringDataManager.GetString("OTHER", "MISSION") : StringDataManager.GetString("OTHER", "NORMAL");
        endTable.txtWinnerOnly.text = roomtypeRoomsValue == 1 ? StringDataManager.GetString("OTHER", "WINNER_ONLY") : StringDataManager.GetString("OTHER", "REGULAR");
        endTable.fastRoomSign.SetActive(true);
        
        if (tableNumber > 0) {
            for (int i = 0; i < tableNumber; i++) {
                // Values are copied into pooled cards in the order the reply lists them; photos
                // are loaded later when the slide-in ends.
                tableObjects[i].CopyTableValue(newTable[i]);
                tableObjects[i].gameObject.SetActive(true);
                tableObjects[i].UpdateTableStatus();
            }
        }
        
        // Cleared so the next search is non-VIP unless BtnVClick sets it again.
        m_findVipRoom = false;
    }
    
    /// <summary>
    /// Prepares the strip for the scripted slide-in: scrolling becomes unrestricted with no
    /// deceleration so the ScrollRect does not fight the moving content, and Update restores both
    /// when the slide ends.
    /// </summary>
    private void CountTableLength()
    {
        isDrag = false;
        isTweening = false;
        _mScrollRect.movementType = ScrollRect.MovementType.Unrestricted;
        _mScrollRect.decelerationRate = 0;

        // Width is 1280 plus 640 per card: 0 cards give 1280, 5 cards give 4480.
        if (tableNumber < 1) {
            tableRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280f);
        } else {
            tableRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280f + tableNumber * (1280f / 2));
        }
        
        // Both ends shift by 320 for each card short of 20. With 5 cards the slide stops at 6400 −
        // 15×320 = 1600 and starts at 7200 − 4800 = 2400, so Update's 100-unit steps finish in 8
        // frames. Writing movPostion above -9999 is what arms the slide.
        movLowPostion = (6400f - ((20 - tableNumber) * (640 / 2)));
        movPostion = (7200f - ((20 - tableNumber) * (640 / 2)));
        // While tempScale.x is zero the second card is shrunk to 0.6; otherwise, if it sits at
        // full size, it takes the first card's current scale. The first card is then set to full
        // size.
        if (tempScale.x == 0) {
            TargetList[1].localScale = new Vector3(0.6f, 0.6f, 1);
        } else if (TargetList[1].localScale.x == 1) {
            TargetList[1].localScale = TargetList[0].localScale;
        }
        TargetList[0].localScale = new Vector3(1f, 1f, 1f);
    }
    
    
    /// <summary>
    /// Hides every card and marks each slot free with roomKey -1, so DeleteRoom and UpdateRoom
    /// lookups never match a hidden card's old key.
    /// </summary>
    private void ClearTable()
    {
        endTable.gameObject.SetActive(false);
        for (int i = 0; i < tableObjects.Count; i++) {
            tableObjects[i].roomKey = -1;
            tableObjects[i].gameObject.SetActive(false);
        }
    }
    
    
    /// <summary>
    /// Handler for the main slider. The two extra fill images appear at stop 5 and stop 9, where
    /// the intermediate and expert ranges begin.
    /// </summary>
    public void OnSliderControl()
    {
        Hidden1FillSliderImg.SetActive(false);
        Hidden2FillSliderImg.SetActive(false);
        
        if (thisSliderBet.value >= 5) {
            Hidden1FillSliderImg.SetActive(true);
        }
        
        if(thisSliderBet.value >= 9) {
            Hidden2FillSliderImg.SetActive(true);
        }
        
        // All twelve labels go back to white before the case below highlights the stops from the
        // start of the current tier up to the handle.
        SValue250K.color = new Color32(255,255, 255, 255);
        SValue500K.color = new Color32(255,255, 255, 255);
        SValue1M.color = new Color32(255,255, 255, 255);
        
        SValue10K.color = new Color32(255, 255, 255, 255);
        SValue20K.color = new Color32(255, 255, 255, 255);
        SValue50K.color = new Color32(255, 255, 255, 255);
        SValue100K.color = new Color32(255, 255, 255, 255);
        
        SValue500.color = new Color32(255, 255, 255, 255);
        SValue1K.color =  new Color32(255, 255, 255, 255);
        SValue3K.color = new Color32(255, 255, 255, 255);
        SValue5K.color = new Color32(255, 255, 255, 255);
        SValue8K.color = new Color32(255, 255, 255, 255);

        // The cast truncates, so 7.6 is treated as 7: 10K, 20K and 50K turn yellow and the range
        // becomes 10,000 to 50,000. A value outside 0–11 matches no case and leaves the range
        // unchanged.
        switch((int)thisSliderBet.value)
        {
        case 11:
            SValue250K.color = new Color32(255, 255, 0, 255);
            SValue500K.color = new Color32(255, 255, 0, 255);
            SValue1M.color = new Color32(255, 255, 0, 255);
            minBetValue = 250000;
            maxBetValue = 1000000;
            break;
        case 10:
            SValue250K.color = new Color32(255, 255, 0, 255);
            SValue500K.color = new Color32(255, 255, 0, 255);
            minBetValue = 250000;
            maxBetValue = 500000;
            break;
        case 9:
            SValue250K.color = new Color32(255, 255, 0, 255);
            minBetValue = 250000;
            maxBetValue = 250000;
            break;
            
        case 8:
            SValue10K.color = new Color32(255, 255, 0, 255);
            SValue20K.color = new Color32(255, 255, 0, 255);
            SValue50K.color = new Color32(255, 255, 0, 255);
            SValue100K.color = new Color32(255, 255, 0, 255);
            minBetValue = 10000;
            maxBetValue = 100000;
            break;
        case 7:
            SValue10K.color = new Color32(255, 255, 0, 255);
            SValue20K.color = new Color32(255, 255, 0, 255);
            SValue50K.color = new Color32(255, 255, 0, 255);
            minBetValue = 10000;
            maxBetValue = 50000;
            break;
        case 6:
            SValue10K.color = new Color32(255, 255, 0, 255);
            SValue20K.color = new Color32(255, 255, 0, 255);
            minBetValue = 10000;
            maxBetValue = 20000;
            break;
        case 5:
            SValue10K.color = new Color32(255, 255, 0, 255);
            minBetValue = 10000;
            maxBetValue = 10000;
            break;
        case 4:
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
            SValue3K.color = new Color32(255, 255, 0, 255);
            SValue5K.color = new Color32(255, 255, 0, 255);
            SValue8K.color = new Color32(255, 255, 0, 255);
            minBetValue = 500;
            maxBetValue = 8000;
            break;
        case 3:
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
            SValue3K.color = new Color32(255, 255, 0, 255);
            SValue5K.color = new Color32(255, 255, 0, 255);
            minBetValue = 500;
            maxBetValue = 5000;
            break;
        case 2:
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
            SValue3K.color = new Color32(255, 255, 0, 255);
            minBetValue = 500;
            maxBetValue = 3000;
            break;
        case 1:
            SValue500.color = new Color32(255, 255, 0, 255);
            SValue1K.color = new Color32(255, 255, 0, 255);
            minBetValue = 500;
            maxBetValue = 1000;
            break;
        case 0:
            SValue500.color = new Color32(255, 255, 0, 255);
            minBetValue = 500;
            maxBetValue = 500;
            break;
        }
    }

    /// <summary>
    /// Registers this object as the current scene and caches the scroll parts. The object needs at
    /// least two BoxCollider2D components, and their component order decides which one is the
    /// centre detector and which the scaling zone.
    /// </summary>
    public void Awake() {
        SceneManager.CurrentScene = this;
        _mScrollRect = ScrollRectEnsuresVisibles.GetComponent<ScrollRect>();
        _mScrollTransform = _mScrollRect.transform as RectTransform;
        _mContent = _mScrollRect.content;
        CenteredObject = TargetList[0];
        Collider2D[] xColliders = ScrollRectEnsuresVisibles.GetComponents<BoxCollider2D>();
        CenterCollider = xColliders[0];
        TransformCollider = xColliders[1];
    }
    
    /// <summary>
    /// Change the size of the object based on the target's closest to the middle.
    /// </summary>
    public void CenterOnItem()
    {
        // The first card whose collider overlaps the centre collider becomes the target and the
        // new CenteredObject; later overlapping cards are ignored.
        RectTransform target = null;
        
        for(int i = 0; i < TargetList.Length; i++) {
            
            if(TargetList[i].collider2D.bounds.Intersects(CenterCollider.bounds)) {
                
                target = TargetList[i];
                CenteredObject = target;
                break;
            }
        }
        
        if(target != null) {
            // Both centres are taken into the scroll rect's local space and subtracted, giving how
            // far the card sits from the mask centre along each axis.
            Vector3 targetLocalPos = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(target));
            Vector3 widgetLocalPos = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(MaskTransform));
            Vector3 difference = widgetLocalPos - targetLocalPos;
            // Because the child is not really a child of the scrollrect transform we have to remove the extra offsets.
            difference.z = 0f;
            
            if(!_mScrollRect.horizontal) {
                
                difference.x = 0f;
            }
            
            if(!_mScrollRect.vertical) {
                
                difference.y = 0f;
            }
            
            // The offset is turned into a normalized scroll amount by dividing by the scrollable
            // extent, content size minus viewport size. Example: content 4480 wide and viewport
            // 1280 give an extent of 3200, so a 320-unit offset is 0.1, which is subtracted from
            // the current position and clamped to 0..1.
            Vector2 normalizePosition = new Vector2(difference.x / (_mContent.rect.size.x - _mScrollTransform.rect.size.x), difference.y / (_mContent.rect.size.y - _mScrollTransform.rect.size.y));
            Vector2 offset = _mScrollRect.normalizedPosition - normalizePosition;
            offset.x = Mathf.Clamp01(offset.x);
            offset.y = Mathf.Clamp01(offset.y);
            
            // Snap jumps straight to the position; otherwise a tween runs over AnimTime and
            // isTweening stops the settle detector from centring again until a drag ends.
            if(Snap) {
                
                _mScrollRect.normalizedPosition = offset;
            } else {
                
                DOTween.To(() => _mScrollRect.normalizedPosition, x => _mScrollRect.normalizedPosition = x, offset, AnimTime);
                isTweening = true;
            }
            
        }
    }
    
    /// <summary>
    /// Returns the world position of the rect's centre rather than its pivot. The offset is (0.5 −
    /// pivot) × size per axis, so a 640-wide rect with pivot x 0 moves 320 right; it is applied to
    /// localPosition, which is in the parent's space, hence the parent's TransformPoint. A null
    /// target gives the zero vector.
    /// </summary>
    private Vector3 GetWidgetWorldPoint(RectTransform target)
    {
        if(target != null) {
            
            var pivotOffset = new Vector3((0.5f - target.pivot.x) * target.rect.size.x, (0.5f - target.pivot.y) * target.rect.size.y, 0f);
            var localPosition = target.localPosition + pivotOffset;
            return target.parent.TransformPoint(localPosition);
        } else {
            
            return Vector3.zero;
        }
    }
    
    private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
    {
        return target.InverseTransformPoint(worldPoint);
    }

    /// <summary>
    /// Increase the size of the base on the range of the objects near the center.
    /// </summary>
    public void IncreaseScaleSizeOnDragTableScroller()
    {
        
        // Only cards overlapping the scaling collider are touched; cards outside it keep their
        // last scale.
        for(int i = 0; i < TargetList.Length; i++) {
            
            if(TargetList[i].collider2D.bounds.Intersects(TransformCollider.bounds)) {
                
                float distances = TargetList[i].position.x - TransformCollider.transform.position.x;
                
                if(distances < 0) {
                    
                    distances = distances * -1;
                }
                
                // Inside a zone of screen width / screenDivider the card is full size. Beyond it
                // the scale drops by 0.25 for each further zone width: with width 1920 and divider
                // 4 the zone is 480, and a distance of 960 gives 1 − (480/480)×0.25 = 0.75. The
                // result is kept between minScale and maxScale.
                if(distances > (Screen.currentResolution.width / screenDivider)) {
                    
                    float scale = 1f - ((distances - (Screen.currentResolution.width / screenDivider)) / (Screen.currentResolution.width / screenDivider) * 5f / 20f);
                    Vector3 Scale = new Vector3(scale, scale, 1);
                    
                    if(Scale.x > maxScale.x) {
                        
                        TargetList[i].localScale = maxScale;
                        
                    } else if(Scale.x > minScale.x) {
                        
                        TargetList[i].localScale = Scale;
                        
                    } else {
                        
                        TargetList[i].localScale = minScale;
                    }
                    
                } else {
                    
                    TargetList[i].localScale = maxScale;
                }
            }
        }
    }

    /// <summary>
    /// Decrease the size of every object to minimum and keep the centered one at full size.
    /// </summary>
    public void IncreaseScaleSizeEndDragTableScroller()
    {
        // Every card drops to minScale and only the card last found by CenterOnItem is restored to
        // full size.
        for(int i = 0; i < TargetList.Length; i++) {
            
            TargetList[i].localScale = minScale;
        }
        CenteredObject.localScale = maxScale;
    }
    
    public void EndScrollDetectTableScroller()
    {
        // Settle detector run each frame after the slide-in. While the finger is up it samples the
        // horizontal position; about every 0.01 s it compares with the previous sample, and once
        // movement falls to 0.001 or less it centres the card under the centre collider.
        if(!isDrag) {
            
            // At the left end (position 0) no new sample is taken, so the previous sample and
            // distance are reused.
            if(_mScrollRect.horizontalNormalizedPosition > 0) {
                
                tempPos = _mScrollRect.horizontalNormalizedPosition;
                tempDistance = lastScrollPosition - tempPos;
                
                if(tempDistance < 0) {
                    
                    tempDistance = (-1) * tempDistance;
                }
            }
            
            if(!isTweening) {
                
                if(timeDetector > 0.01f) {
                    
                    // Still moving: the new position becomes the reference and centring waits for
                    // the next check.
                    if(tempDistance > 0.001) {
                        
                        lastScrollPosition = tempPos;
                        
                    } else {
                        
                        // If no card overlaps the centre collider the target stays null and
                        // GetWidgetWorldPoint returns the zero vector for it.
                        RectTransform target = null;
                        
                        for(int i = 0; i < TargetList.Length; i++) {
                            
                            if(TargetList[i].collider2D.bounds.Intersects(CenterCollider.bounds)) {
                                
                                target = TargetList[i];
                                break;
                            }
                        }
                        
                        Vector3 targetLocalPos = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(target));
                        Vector3 widgetLocalPos = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(MaskTransform));
                        Vector3 difference = widgetLocalPos - targetLocalPos;
                        
                        // Centring happens only if the strip moved since the last centring or the
                        // card is not exactly on the mask centre, so a settled, aligned strip does
                        // not restart the tween.
                        if(lastScrollPosition != tempPos || difference.x != 0) {
                            
                            CenterOnItem();
                            lastScrollPosition = tempPos;
                        }
                    }
                    
                    timeDetector = 0;
                }
                
                timeDetector += Time.deltaTime;
            }
            
        } else {
            
            // A drag resets the timer so the settle check starts over after release.
            timeDetector = 0;
            
        }
    }
    
    /// <summary>
    /// Ignored during the slide-in. DOTween.KillAll stops every running tween, including a search
    /// panel slide that is still moving, not only the centring tween.
    /// </summary>
    public void OnDragsTableScroller() {

        if (bScrollFirstCk) {
            return;
        }

        isDrag = true;
        DOTween.KillAll();
    }
    
    /// <summary>
    /// Ends the drag and clears isTweening so the settle detector may centre again.
    /// </summary>
    public void EndDragsTableScroller() {

        if (bScrollFirstCk) {
            return;
        }

        isDrag = false;
        isTweening = false;
    }
    
    /// <summary>
    /// Two phases: while bScrollFirstCk is false the strip is interactive; otherwise, if a slide-in
    /// is armed, the content moves left 100 units per frame, so its duration depends on frame rate.
    /// </summary>
    void Update()
    {
        if (!bScrollFirstCk) {
            IncreaseScaleSizeOnDragTableScroller();
            EndScrollDetectTableScroller();
            BackFunc();
        } else if (movPostion > -9999) { //animation start
            movPostion -= 100f;
            TableGenerators.transform.localPosition = new Vector3(movPostion, 0, 0);
            // When the stop position is reached the loading circle hides, photos start loading for
            // the visible cards, the content is placed exactly on the stop, the ScrollRect gets
            // elastic scrolling and deceleration back, and the interactive phase begins.
            if (movPostion <= movLowPostion) {
                LoadingCircle.SetActive(false);
                
                if (tableNumber > 0) {
                    for (int i = 0; i < tableNumber; i++) {
                        StartCoroutine(tableObjects[i].loadUserPic());
                    }
                }
                TableGenerators.transform.localPosition = new Vector3(movLowPostion, 0, 0);
                _mScrollRect.decelerationRate = 0.135f;
                _mScrollRect.movementType = ScrollRect.MovementType.Elastic;
                bScrollFirstCk = false;
            }
        }//animation
    }

    /// <summary>
    /// Returns to the main menu when the platform back button is reported pressed; called every
    /// frame from Update.
    /// </summary>
    public void BackFunc()
    {
        if (AndroidKeyFunction.isBackButton()) {   
            GoToMainMenuScene();
        }
    }

    public void GetBetInstantCreateRoom()
    {
        long inputBet = 500;
        if (thisSliderBet.value < 1f) {
            inputBet = 500;
        } else if (thisSliderBet.value < 2f) {
            inputBet = 1000;
        } else if (thisSliderBet.value < 3f) {
            inputBet = 3000;
        } else if (thisSliderBet.value < 4f) {
            inputBet = 5000;
        } else if (thisSliderBet.value < 5f) {
            inputBet = 8000;
        } else if (thisSliderBet.value < 6f) {
            inputBet = 10000;
        } else if (thisSliderBet.value < 7f) {
            inputBet = 20000;
        } else if (thisSliderBet.value < 8f) {
            inputBet = 50000;
        } else if (thisSliderBet.value < 9f) {
            inputBet = 100000;
        } else if (thisSliderBet.value < 10f) {
            inputBet = 250000;
        } else if (thisSliderBet.value < 11f) {
            inputBet = 500000;
        } else {
            inputBet = 1000000;
        }
    }

    /// <summary>
    /// The two readers below store the current toggle states in the instant-room fields.
    /// </summary>
    public void GetRoomTypeInstantCreateRoom()
    {
        if (WinnerOnlyToggle.isOn) {
            winnerOnlyInstantRoomsValue = true;
        } else {
            winnerOnlyInstantRoomsValue = false;
        }
    }

    public void GetMissionInstantCreateRoom()
    {
        if (MissionToggle.isOn) {
            missionInstantRoomsValue = true;
        } else {
            missionInstantRoomsValue = false;
        }
    }

    public void CreateInstantButton_Click()
    {
        // A VIP end card with ActiveGirl zero or below shows a notice and returns before any
        // sound, loading popup or request.
        if (endTable.isVipRoom() && (int)ServerManager.Instance.PlayerData.ActiveGirl <= 0) {
            PopupManager.ShowNotificationPopup(StringDataManager.GetString("POPUPS", "NOT_ENTER_VIPROOM"));
            return;
        }
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowLoadingPopup(StringDataManager.GetString("OTHER", "ENTERING"));

        GetBetInstantCreateRoom();
        GetRoomTypeInstantCreateRoom();
        GetMissionInstantCreateRoom();

        // The request uses betRoomsValue from the last CreateTables call. Mission and winner-only
        // are true only when their filter is exactly 1, so "any" (-1) creates a room without them;
        // the room is visible, uses extra rules, seats 4 and is fast.
        ISFSObject data = new SFSObject();
        data.PutLong(ServerConstant.BASE_BET, betRoomsValue);
        data.PutBool(ServerConstant.HAS_MISSION, missionRoomsValue == 1);
        data.PutBool(ServerConstant.WINNER_ONLY, roomtypeRoomsValue == 1);
        data.PutBool(ServerConstant.IS_HIDDEN_ROOM, false);
        data.PutBool(ServerConstant.IS_EXTRA_RULE, true);
        data.PutInt(ServerConstant.MAXIMUM_ROOM_PLAYER, 4);
        data.PutBool(ServerConstant.VIP_ROOM, endTable.isVipRoom());
        data.PutBool(ServerConstant.FAST_ROOM, true);
        ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.CREATE_ROOM, data));
    }

    /// <summary>
    /// "All" gives -1; otherwise winner only gives 1 and regular gives 0.
    /// </summary>
    private void GetRoomtypeCreateRoom()
    {
        if (AllRewardType.isOn) {
            roomtypeRoomsValue = -1;
        } else {
            if (!WinnerOnlyToggle.isOn) {
                roomtypeRoomsValue = 0;
            } else {
                roomtypeRoomsValue = 1;
            }
        }
    }
    
    /// <summary>
    /// "All" gives -1; otherwise mission on gives 1 and off gives 0.
    /// </summary>
    private void GetMissionCreateRoom()
    {
        if (AllMissionType.isOn) {
            missionRoomsValue = -1;
        } else {
            if (!MissionToggle.isOn) {
                missionRoomsValue = 0;
            } else {
                missionRoomsValue = 1;
            }
        }
    }
    
    /// <summary>
    /// Note the order: normal speed gives 0 and fast gives 1, the reverse of the toggle order.
    /// </summary>
    private void GetSpeedCreateRoom()
    {
        if (AllSpeedType.isOn) {
            speedtypeRoomsValue = -1;
        } else {
            if (!NormalToggle.isOn) {
                speedtypeRoomsValue = 1;
            } else {
                speedtypeRoomsValue = 0;
            }
        }
    }
    
    /// <summary>
    /// "All" gives -1; otherwise the 3-player toggle gives 1 and 4 players give 0.
    /// </summary>
    private void GetMaxUserCreateRoom()
    {
        if (AllMaxType.isOn) {
            maxtypeRoomsValue = -1;
        } else {
            if (!Player3Toggle.isOn) {
                maxtypeRoomsValue = 0;
            } else {
                maxtypeRoomsValue = 1;
            }
        }
    }	

    /// <summary>
    /// Sends the search with the current range and filters. The filters and range must be set
    /// before calling; callers that change tier or slider set them first.
    /// </summary>
    public void ChangeValues(bool bCircle = true)
    {
        FindFailedText.gameObject.SetActive(false);

        // A pending bSearchFind consumes this call: nothing is sent and no loading circle starts.
        if (bSearchFind) {
            bSearchFind = false;
            return;
        }
        
        if (bCircle)
            OnLoadingCircle();
        
        // Disarms the slide-in and blocks scrolling logic until CreateTables arms a new slide
        // through CountTableLength.
        bScrollFirstCk = true;
        movPostion = -9999;

        ISFSObject obj = new SFSObject();
        obj.PutLong(ServerConstant.MINIMUM_RANGE, minBetValue);
        obj.PutLong(ServerConstant.MAXIMUM_RANGE, maxBetValue);
        obj.PutInt(ServerConstant.MISSION_TYPE, missionRoomsValue);
        obj.PutInt(ServerConstant.REWARD_TYPE, roomtypeRoomsValue);
        obj.PutInt(ServerConstant.SEARCH_SPPED_TYPE, speedtypeRoomsValue);
        obj.PutInt(ServerConstant.SEARCH_CAPACITY_TYPE, maxtypeRoomsValue);
        obj.PutBool(ServerConstant.VIP_ROOM, m_findVipRoom);
        obj.PutBool(ServerConstant.IS_FRIEND, m_isONFriendsRoom);

        ServerManager.Instance.MServer.Send(new ExtensionRequest(ServerConstant.FIND_ROOM_WITH_RANGE, obj));

        // Records the tier slider indexes sent now, so an end-drag that leaves a handle where it
        // was does not repeat this search.
        bBackupIdx = (int)BeginerSliderBet.value;
        iBackupIdx = (int)IntermediaSliderBet.value;
        eBackupIdx = (int)ExpertSliderBet.value;
    }
    
    /// <summary>
    /// Timeout started by OnLoadingCircle. If RoomCount has not stopped it, the circle hides, all
    /// cards are cleared and the failure text is shown.
    /// </summary>
    public IEnumerator WaitFindRoom(float time)
    {
        yield return new WaitForSeconds(time);
        LoadingCircle.SetActive(false);
        ClearTable();
        FindFailedText.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Hides the loading circle after the delay without touching the tables.
    /// </summary>
    public IEnumerator loadingWait(float time)
    {
        yield return new WaitForSeconds(time);
        LoadingCircle.SetActive(false);
    }
    
    /// <summary>
    /// Repeats the current search, with loading circle, after the given delay.
    /// </summary>
    public IEnumerator UpdateRoom(float time)
    {
        yield return new WaitForSeconds(time);
        
        ChangeValues(true);
    }
    
    public void Message_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("MessagePopup");
    }

    /// <summary>
    /// A second tap on an already active recommend tab plays the sound but sends no new search.
    /// </summary>
    public void RecommendButton_Click()
    {
        if (m_isONRecommendRoom) {
            RecommendButton_Click(true, false);
        } else {
            RecommendButton_Click(true, true);
        }
    }

    /// <summary>
    /// Lights the recommend tab, turns friends mode off and, when asked, sends a search.
    /// ChangeValues reads m_isONFriendsRoom, so the flag is set before it.
    /// </summary>
    public void RecommendButton_Click(bool playSFX, bool sendServer)
    {
        if(playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }

        RecommendButtonText.color = new Color32(255, 255, 0, 255);
        SearchButtonText.color = new Color32(255, 255, 255, 255);
        FriendButtonText.color = new Color32(255, 255, 255, 255);
        RecommendButtonBG.SetActive(true);
        FriendButtonBG.SetActive(false);
        RecommendButtonIcon.color = new Color32(255, 255, 0, 255);
        FriendButtonIcon.color = new Color32(255, 255, 255, 255);

        m_isONFriendsRoom = false;
        m_isONRecommendRoom = true;

        if (sendServer) {
            ChangeValues();
        }
    }
    
    /// <summary>
    /// Opens the search panel. The friends state is saved first because both tab modes are cleared
    /// below and HideSearchPanel uses the saved value to restore the tab on cancel.
    /// </summary>
    public void ShowSearchPanel_Click()
    {
        if (m_isONFriendsRoom) {
            m_isFriendToggle = true;
        } else {
            m_isFriendToggle = false;
        }

        SoundManager.instance.PlayButtonSound();

        RecommendButtonBG.SetActive(false);
        FriendButtonBG.SetActive(false);
        RecommendButtonIcon.color = new Color32(255, 255, 255, 255);
        FriendButtonIcon.color = new Color32(255, 255, 255, 255);
        RecommendButtonText.color = new Color32(255, 255, 255, 255);
        SearchButtonText.color = new Color32(255, 255, 0, 255);
        FriendButtonText.color = new Color32(255, 255, 255, 255);
        
        m_isONFriendsRoom = false;
        m_isONRecommendRoom = false;
        
        // Slides the panel up to y 0 over 0.5 s; the disable layer behind it blocks the rest of
        // the screen until the panel is hidden.
        SearchPanel.DOAnchorPos(new Vector2(15f,  0f), 0.5f, false);
        SearchPanelDisableLayer.SetActive(true);

            RecommendButtonText.color = new Color32(255, 255, 0, 255);
    }
    
    /// <summary>
    /// Same pattern as the recommend tab: a repeat tap only plays the sound.
    /// </summary>
    public void FriendButton_Click()
    {
        if (m_isONFriendsRoom) {
            FriendButton_Click(true, false);
        } else {
            FriendButton_Click(true, true);
        }
    }

    public void FriendButton_Click(bool playSFX, bool sendServer)
    {
        if(playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }

        RecommendButtonText.color = new Color32(255, 255, 255, 255);
        SearchButtonText.color = new Color32(255, 255, 255, 255);
        FriendButtonText.color = new Color32(255, 255, 0, 255);
        RecommendButtonBG.SetActive(false);
        FriendButtonBG.SetActive(true);
        RecommendButtonIcon.color = new Color32(255, 255, 255, 255);
        FriendButtonIcon.color = new Color32(255, 255, 0, 255);

        m_isONFriendsRoom = true;
        m_isONRecommendRoom = false;

        if (sendServer) {
            ChangeValues();
        }
    }
    /// <summary>
    /// Applies the panel filters: the panel closes without restoring a tab, then all four filter
    /// readers run.
    /// </summary>
    public void SearchRooms_Click()
    {
        SoundManager.instance.PlayButtonSound();
        
        HideSearchPanel(false);
        GetBetInstantCreateRoom();
        GetRoomtypeCreateRoom();
        GetMissionCreateRoom();
        GetSpeedCreateRoom();
        GetMaxUserCreateRoom();

        // The main slider's stop decides the tier: 9–11 expert, 5–8 intermediate, 0–4 beginner.
        if (thisSliderBet.value >= 9 && thisSliderBet.value <= 11) {
            // The tier is switched only when it is not already open: expert OnType 1, 7, 10 or 11,
            // intermediate 1, 3, 5, 10 or 13 below. An open tier plays no animation and so sends
            // nothing, which leaves the search to the final ChangeValues.
            if (ExpertAni.GetInteger("OnType") != 1 && ExpertAni.GetInteger("OnType") != 7 && ExpertAni.GetInteger("OnType") != 10 && ExpertAni.GetInteger("OnType") != 11) {
                bSearchFind = true;
                OnExpertClick(false);
            }
        } else if (thisSliderBet.value >= 5 && thisSliderBet.value <= 8) {
            if (IntermediaAni.GetInteger("OnType") != 1 && IntermediaAni.GetInteger("OnType") != 3 && IntermediaAni.GetInteger("OnType") != 5 && IntermediaAni.GetInteger("OnType") != 10 && IntermediaAni.GetInteger("OnType") != 13) {
                bSearchFind = true;
                OnIntermedianClick(false);
            }
        } else if (thisSliderBet.value <= 4 && !BeginerAni.GetBool("ON")) {
            bSearchFind = true;
            OnBeginerClick(false);
        }
        
        // Mirrors the main slider stop onto the matching tier slider and range, such as stop 6
        // giving intermediate index 1 and 10,000 to 20,000. Exact equality is used, so a value
        // between stops matches nothing and keeps the previous range.
        if (thisSliderBet.value == 11)
        {
            MValue1M.color = new Color32(255, 255, 0, 255);
            MValue500K.color = new Color32(255, 255, 0, 255);
            MValue250K.color = new Color32(255, 255, 0, 255);
          
            ExpertSliderBet.value = 2;
            
            minBetValue = 250000;
            maxBetValue = 1000000;
        }
        else if (thisSliderBet.value == 10)
        {
            MValue500K.color = new Color32(255, 255, 0, 255);
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertSliderBet.value = 1;
            minBetValue = 250000;
            maxBetValue = 500000;
        }
        else if (thisSliderBet.value == 9)
        {
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertSliderBet.value = 0;
            minBetValue = 250000;
            maxBetValue = 250000;
        }
        else if (thisSliderBet.value == 8)
        {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            MValue100K.color = new Color32(255, 255, 0, 255);
            IntermediaSliderBet.value = 3;
            
            minBetValue = 10000;
            maxBetValue = 100000;
        }
        else if (thisSliderBet.value == 7)
        {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            IntermediaSliderBet.value = 2;
            
            minBetValue = 10000;
            maxBetValue = 50000;
        }
        else if (thisSliderBet.value == 6)
        {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            IntermediaSliderBet.value = 1;
            
            minBetValue = 10000;
            maxBetValue = 20000;
        }
        else if (thisSliderBet.value == 5)
        {
            MValue10K.color = new Color32(255, 255, 0, 255);
            IntermediaSliderBet.value = 0;
            
            minBetValue = 10000;
            maxBetValue = 10000;
        }
        else if (thisSliderBet.value == 4)
        {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            MValue8K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 4;
            
            minBetValue = 500;
            maxBetValue = 8000;
        }
        else if (thisSliderBet.value == 3)
        {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 3;
            
            minBetValue = 500;
            maxBetValue = 5000;
        }
        else if (thisSliderBet.value == 2)
        {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 2;
            
            minBetValue = 500;
            maxBetValue = 3000;
        }
        else if (thisSliderBet.value == 1)
        {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 1;
            
            minBetValue = 500;
            maxBetValue = 1000;
        }
        else if (thisSliderBet.value == 0)
        {
            MValue500.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 0;
            
            minBetValue = 500;
            maxBetValue = 500;
        }
        
        // Sends the search unless bSearchFind was set above, in which case this call only clears
        // the flag.
        ChangeValues();
    }
    
    /// <summary>
    /// With isCancel the tab active before the panel opened is re-lit without a search; the panel
    /// then slides back down to y -393 over 0.5 s.
    /// </summary>
    public void HideSearchPanel(bool isCancel)
    {
        if (isCancel) {
            if (m_isFriendToggle) {
                FriendButton_Click(false, false);
            } else {
                RecommendButton_Click(false, false);
            }
        }
        
        SearchPanelDisableLayer.SetActive(false);
        SearchPanel.DOAnchorPos(new Vector2(15f,  -393f), 0.5f, false);
    }
    
    /// <summary>
    /// Same twelve thresholds as ChangeBet, returned as text instead of written to labels.
    /// </summary>
    public string GetBetString()
    {
        string str = "";
        
        if (thisSliderBet.value < 1) {
            str = "500";
        } else if (thisSliderBet.value < 2) {
            str = "1K";
        } else if (thisSliderBet.value < 3) {
            str = "3K";
        } else if (thisSliderBet.value < 4) {
            str = "5K";
        } else if (thisSliderBet.value < 5) {
            str = "8K";
        } else if (thisSliderBet.value < 6) {
            str = "10K";
        } else if (thisSliderBet.value < 7) {
            str = "20K";
        } else if (thisSliderBet.value < 8) {
            str = "50K";
        } else if (thisSliderBet.value < 9) {
            str = "100K";
        } else if (thisSliderBet.value < 10) {
            str = "250K";
        } else if (thisSliderBet.value < 11) {
            str = "500K";
        } else {
            str = "1M";
        }
        return str;
    }

    
    /// <summary>
    /// Does nothing if the beginner tier is already open. Otherwise opens it, then puts the slider
    /// on the highest affordable stop: 70,000 gives index 2 and 500 to 3,000. Filters reset to
    /// "any" and the loading circle with its timeout starts; no request is sent from this method.
    /// </summary>
    public void BtnBClick()
    {
        if (BeginerAni.GetBool("ON"))
            return;
        OnBeginerClick();

        if ((int)ServerManager.Instance.PlayerData.ActiveGirl <= 0) {
            findRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }

        long handMoney = ServerManager.Instance.PlayerData.InHandMoney;

        if (handMoney >= 160000) {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            MValue8K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 4;
            minBetValue = 500;
            maxBetValue = 8000;
        }else if (handMoney >= 100000) {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 3;
            minBetValue = 500;
            maxBetValue = 5000;
        }else if (handMoney >= 60000) {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 2;
            minBetValue = 500;
            maxBetValue = 3000;
        }else if (handMoney >= 20000) {
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            BeginerSliderBet.value = 1;
            minBetValue = 500;
            maxBetValue = 1000;
        }else {
            MValue500.color = new Color32(255, 255, 0, 255);
            minBetValue = 500;
            maxBetValue = 500;
            BeginerSliderBet.value = 0;
        }

        roomtypeRoomsValue = -1;
        missionRoomsValue = -1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;
        
        OnLoadingCircle();
    }
    
    /// <summary>
    /// Opens the beginner tier. The other two sliders hide and each other animator's OnType is
    /// moved to a follow-up value by a fixed table, such as 1 or 10 becoming 4 on the intermediate
    /// animator; values not listed stay as they are.
    /// </summary>
    public void OnBeginerClick(bool sound = true)
    {
        if(sound)
        {
            SoundManager.instance.PlayButtonSound();
        }
        BeginerAni.SetBool("ON", true);
        IntermediaSliderBet.gameObject.SetActive(false);
        switch(IntermediaAni.GetInteger("OnType"))
        {
        case 1:
        case 10:
            IntermediaAni.SetInteger("OnType", 4);
            break;
        case 3:
        case 5:
        case 13:
            IntermediaAni.SetInteger("OnType", 6);
            break;
        case 2:
        case 7:
            IntermediaAni.SetInteger("OnType", 8);
            break;
        case 6:
            IntermediaAni.SetInteger("OnType", 11);
            break;
        case 9:
        case 11:
            IntermediaAni.SetInteger("OnType", 12);
            break;
        }
        vipBtnBG.color = new Color32(0, 0, 0, 156);
        ExpertSliderBet.gameObject.SetActive(false);
        switch (ExpertAni.GetInteger("OnType"))
        {
        case 1:
        case 11:
            ExpertAni.SetInteger("OnType", 2);
            break;
        case 3:
        case 5:
            ExpertAni.SetInteger("OnType", 4);
            break;
        case 6:
        case 12:
            ExpertAni.SetInteger("OnType", 9);
            break;
        case 7:
        case 10:
            ExpertAni.SetInteger("OnType", 8);
            break;
        }
        MValue500.color = new Color32(255, 255, 0, 255);
        // The beginner slider is reset to stop 0 with 500 highlighted; BtnBClick overwrites this
        // with the hand-money stop.
        BeginerSliderBet.value = 0;
        BeginnerButtonText.color = new Color32(255, 255, 0, 255);
        InterButtonText.color = new Color32(255, 255, 255, 255);
        ExpertButtonText.color = new Color32(255, 255, 255, 255);
    }
    
    /// <summary>
    /// Intermediate tier switch. OnType 1, 3, 5, 10 and 13 count as "already open" and return early.
    /// Otherwise it works like BtnBClick, with 10K to 100K stakes.
    /// </summary>
    public void BtnIClick()
    {
        if (IntermediaAni.GetInteger("OnType") == 1 || IntermediaAni.GetInteger("OnType") == 3 || IntermediaAni.GetInteger("OnType") == 5 || IntermediaAni.GetInteger("OnType") == 10 || IntermediaAni.GetInteger("OnType") == 13)
            return;
        OnIntermedianClick();

        if ((int)ServerManager.Instance.PlayerData.ActiveGirl <= 0) {
            findRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }

        long handMoney = ServerManager.Instance.PlayerData.InHandMoney;

        // Example: 1,200,000 reaches the 1,000,000 step, giving index 2 and 10,000 to 50,000;
        // below 400,000 the slider goes to index 0 with a fixed 10,000 range.
        if (handMoney >= 2000000) {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            MValue100K.color = new Color32(255, 255, 0, 255);
            IntermediaSliderBet.value = 3;
            minBetValue = 10000;
            maxBetValue = 100000;
        }else if (handMoney >= 1000000) {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            IntermediaSliderBet.value = 2;
            minBetValue = 10000;
            maxBetValue = 50000;
        }else if (handMoney >= 400000) {
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            IntermediaSliderBet.value = 1;
            minBetValue = 10000;
            maxBetValue = 20000;
        }else {
            MValue10K.color = new Color32(255, 255, 0, 255);
            minBetValue = 10000;
            maxBetValue = 10000;
            IntermediaSliderBet.value = 0;
        }

        roomtypeRoomsValue = -1;
        missionRoomsValue = -1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;
        
        OnLoadingCircle();
    }
    
    /// <summary>
    /// Opens the intermediate tier: beginner switches off and the expert OnType is remapped with
    /// the same table OnBeginerClick uses. The intermediate value maps too, such as 2 or 7 to 1;
    /// unlisted values stay.
    /// </summary>
    public void OnIntermedianClick(bool sound = true)
    {
        if(sound)
        {
            SoundManager.instance.PlayButtonSound();
        }
        BeginerSliderBet.gameObject.SetActive(false);
        BeginerAni.SetBool("ON", false);
        ExpertSliderBet.gameObject.SetActive(false);
        switch (ExpertAni.GetInteger("OnType")) {
        case 1:
        case 11:
            ExpertAni.SetInteger("OnType", 2);
            break;
        case 3:
        case 5:
            ExpertAni.SetInteger("OnType", 4);
            break;
        case 6:
        case 12:
            ExpertAni.SetInteger("OnType", 9);
            break;
        case 7:
        case 10:
            ExpertAni.SetInteger("OnType", 8);
            break;
        }
        switch(IntermediaAni.GetInteger("OnType"))
        {
        case 2:
        case 7:
            IntermediaAni.SetInteger("OnType", 1);
            break;
        case 4:
        case 6:
            IntermediaAni.SetInteger("OnType", 5);
            break;
        case 8:
        case 12:
            IntermediaAni.SetInteger("OnType", 13);
            break;
        case 9:
        case 11:
            IntermediaAni.SetInteger("OnType", 10);
            break;
        }

        vipBtnBG.color = new Color32(0, 0, 0, 156);
        MValue10K.color = new Color32(255, 255, 0, 255);
        BeginnerButtonText.color = new Color32(255, 255, 255, 255);
        InterButtonText.color = new Color32(255, 255, 0, 255);
        ExpertButtonText.color = new Color32(255, 255, 255, 255);
    }
    
    /// <summary>
    /// OnType 1, 7, 10 and 11 count as the expert tier already open, the same set SearchRooms_Click
    /// checks, and return early.
    /// </summary>
    public void BtnEClick()
    {
        if (ExpertAni.GetInteger("OnType") == 1 || ExpertAni.GetInteger("OnType") == 7 || ExpertAni.GetInteger("OnType") == 10 || ExpertAni.GetInteger("OnType") == 11)
            return;

        if ((int)ServerManager.Instance.PlayerData.ActiveGirl <= 0) {
            findRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }
        
        OnExpertClick();

        long handMoney = ServerManager.Instance.PlayerData.InHandMoney;
        
        // Example: 12,000,000 reaches the 10,000,000 step, giving index 1 and 250,000 to 500,000;
        // anything lower gets index 0 and a fixed 250,000.
        if (handMoney >= 20000000) {
            MValue1M.color = new Color32(255, 255, 0, 255);
            MValue500K.color = new Color32(255, 255, 0, 255);
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertSliderBet.value = 2;
            minBetValue = 250000;
            maxBetValue = 1000000;
        }else if (handMoney >= 10000000) {
            MValue500K.color = new Color32(255, 255, 0, 255);
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertSliderBet.value = 1;
            minBetValue = 250000;
            maxBetValue = 500000;
        }else {
            MValue250K.color = new Color32(255, 255, 0, 255);
            minBetValue = 250000;
            maxBetValue = 250000;
            ExpertSliderBet.value = 0;
        }

        roomtypeRoomsValue = -1;
        missionRoomsValue = -1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;
        
        OnLoadingCircle();
    }
    
    /// <summary>
    /// Opens the expert tier. Beginner switches off, intermediate OnType is remapped (1 or 10 to 2,
    /// for instance) and expert OnType moves to its open values, such as 2 or 8 to 1. Unlisted
    /// values stay.
    /// </summary>
    public void OnExpertClick(bool sound = true)
    {
        if(sound)
        {
            SoundManager.instance.PlayButtonSound();
        }
        BeginerSliderBet.gameObject.SetActive(false);
        BeginerAni.SetBool("ON", false);
        IntermediaSliderBet.gameObject.SetActive(false);
        switch(IntermediaAni.GetInteger("OnType"))
        {
        case 1:
        case 10:
            IntermediaAni.SetInteger("OnType", 2);
            break;
        case 5:
        case 13:
            IntermediaAni.SetInteger("OnType", 7);
            break;
        case 4:
        case 6:
            IntermediaAni.SetInteger("OnType", 9);
            break;
        case 8:
        case 12:
            IntermediaAni.SetInteger("OnType", 11);
            break;
        }        
        vipBtnBG.color = new Color32(0, 0, 0, 156);
        switch (ExpertAni.GetInteger("OnType"))
        {
        case 2:
        case 8:
            ExpertAni.SetInteger("OnType", 1);
            break;
        case 3:
        case 5:
            ExpertAni.SetInteger("OnType", 10);
            break;
        case 4:
        case 9:
            ExpertAni.SetInteger("OnType", 11);
            break;
        case 6:
        case 12:
            ExpertAni.SetInteger("OnType", 7);
            break;
        }
        MValue250K.color = new Color32(255, 255, 0, 255);
        BeginnerButtonText.color = new Color32(255, 255, 255, 255);
        InterButtonText.color = new Color32(255, 255, 255, 255);
        ExpertButtonText.color = new Color32(255, 255, 0, 255);
    }

    /// <summary>
    /// VIP has no "already open" guard, so each tap searches again. Both tiers collapse, the VIP
    /// button turns semi-transparent white and the range is fixed at 250,000 to 5,000,000.
    /// </summary>
    public void BtnVClick()
    {
        BeginerSliderBet.gameObject.SetActive(false);
        BeginerAni.SetBool("ON", false);
        ExpertSliderBet.gameObject.SetActive(false);
        switch (ExpertAni.GetInteger("OnType"))
        {
        case 2:
        case 8:
            ExpertAni.SetInteger("OnType", 3);
            break;
        case 1:
        case 11:
            ExpertAni.SetInteger("OnType", 6);
            break;
        case 4:
        case 9:
            ExpertAni.SetInteger("OnType", 5);
            break;
        case 7:
        case 10:
            ExpertAni.SetInteger("OnType", 12);
            break;
        }
        IntermediaSliderBet.gameObject.SetActive(false);
        switch(IntermediaAni.GetInteger("OnType"))
        {
        case 1:
        case 10:
            IntermediaAni.SetInteger("OnType", 2);
            break;
        case 5:
        case 13:
            IntermediaAni.SetInteger("OnType", 7);
            break;
        case 4:
        case 6:
            IntermediaAni.SetInteger("OnType", 9);
            break;
        case 8:
        case 12:
            IntermediaAni.SetInteger("OnType", 11);
            break;
        }

        minBetValue = 250000;
        maxBetValue = 5000000;
        vipBtnBG.color = new Color32(255, 255, 255, 100);

        BeginnerButtonText.color = new Color32(255, 255, 255, 255);
        InterButtonText.color = new Color32(255, 255, 255, 255);
        ExpertButtonText.color = new Color32(255, 255, 255, 255);

        OnLoadingCircle();
        roomtypeRoomsValue = -1;
        missionRoomsValue = -1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;
        // Set before ChangeValues so the request carries the VIP flag and CreateTables later
        // applies the VIP bet ladder.
        m_findVipRoom = true;

        // Only players with ActiveGirl zero or below need the switch; in the shown paths players
        // with a positive value keep the VIP background from Start.
        if ((int)ServerManager.Instance.PlayerData.ActiveGirl <= 0) {
            findRoomBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
        }
        ChangeValues();
    }

    /// <summary>
    /// The 500 label is not reset because stop 0 is in every beginner range. Example: index 3
    /// highlights 500 to 5K, shows "5K" and sets 500 to 5,000.
    /// </summary>
    public void OnBeginerSliderControl()
    {  
        MValue1K.color = new Color32(255, 255,255, 255);
        MValue3K.color = new Color32(255, 255,255, 255);
        MValue5K.color = new Color32(255, 255,255, 255);
        MValue8K.color = new Color32(255, 255,255, 255);

        switch ((int)BeginerSliderBet.value)
        {
            case 4:
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            MValue8K.color = new Color32(255, 255, 0, 255);
            BeginerToolTipsText.text = "8K";
            minBetValue = 500;
            maxBetValue = 8000;
                break;
            case 3:
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            MValue5K.color = new Color32(255, 255, 0, 255);
            BeginerToolTipsText.text = "5K";
            minBetValue = 500;
            maxBetValue = 5000;
                break;
            case 2:
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            MValue3K.color = new Color32(255, 255, 0, 255);
            BeginerToolTipsText.text = "3K";
            minBetValue = 500;
            maxBetValue = 3000;
                break;
            case 1:
            MValue500.color = new Color32(255, 255, 0, 255);
            MValue1K.color = new Color32(255, 255, 0, 255);
            BeginerToolTipsText.text = "1K";
            minBetValue = 500;
            maxBetValue = 1000;
                break;
            case 0:
            MValue500.color = new Color32(255, 255, 0, 255);
            BeginerToolTipsText.text = "500";
            minBetValue = 500;
            maxBetValue = 500;
                break;
        }
    }
    
    /// <summary>
    /// 10K is re-highlighted in every case because it is the lowest intermediate stop.
    /// </summary>
    public void OnInterSliderControl()
    {   
        MValue20K.color = new Color32(255, 255, 255, 255);
        MValue50K.color = new Color32(255, 255, 255, 255);
        MValue100K.color = new Color32(255, 255, 255, 255);
        switch ((int)IntermediaSliderBet.value)
        {
            case 3:
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            MValue100K.color = new Color32(255, 255, 0, 255);
            InterToolTipsText.text = "100K";
            minBetValue = 10000;
            maxBetValue = 100000;
                break;
            case 2:
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            MValue50K.color = new Color32(255, 255, 0, 255);
            InterToolTipsText.text = "50K";
            minBetValue = 10000;
            maxBetValue = 50000;
                break;
            case 1:
            MValue10K.color = new Color32(255, 255, 0, 255);
            MValue20K.color = new Color32(255, 255, 0, 255);
            InterToolTipsText.text = "20K";
            minBetValue = 10000;
            maxBetValue = 20000;
                break;
            case 0:
            MValue10K.color = new Color32(255, 255, 0, 255);
            InterToolTipsText.text = "10K";
            minBetValue = 10000;
            maxBetValue = 10000;
                break;
        }
    }
    
    /// <summary>
    /// 250K is the lowest expert stop and is highlighted in every case; the other two are reset
    /// first.
    /// </summary>
    public void OnExpertSliderControl()
    {
        MValue500K.color = new Color32(255, 255, 255, 255);
        MValue1M.color = new Color32(255, 255, 255, 255);
        switch ((int)ExpertSliderBet.value)
        {
            case 2:
            MValue250K.color = new Color32(255, 255, 0, 255);
            MValue500K.color = new Color32(255, 255, 0, 255);
            MValue1M.color = new Color32(255, 255, 0, 255);
            ExpertToolTipsText.text = "1M";
            minBetValue = 250000;
            maxBetValue = 1000000;
                break;
            case 1:
            MValue250K.color = new Color32(255, 255, 0, 255);
            MValue500K.color = new Color32(255, 255, 0, 255);
            ExpertToolTipsText.text = "500K";
            minBetValue = 250000;
            maxBetValue = 500000;
                break;
            case 0:
            MValue250K.color = new Color32(255, 255, 0, 255);
            ExpertToolTipsText.text = "250K";
            minBetValue = 250000;
            maxBetValue = 250000;
                break;
        }
    }

    /// <summary>
    /// A click on the beginner slider is handled like the end of a drag.
    /// </summary>
    public void OnBeginerSliderCEvent()
    {
        OnBeginerSliderEDEvent();
    }
    
    /// <summary>
    /// Starting a drag shows only this tier's tooltip image.
    /// </summary>
    public void OnBeginerSliderBDEvent()
    {
        BeginerToolTipsImg.gameObject.SetActive(true);
        InterToolTipsImg.gameObject.SetActive(false);
        ExpertToolTipsImg.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Hides the tooltip. If the stop equals the one sent last time nothing happens; otherwise
    /// filters reset to "any" and a new search runs, which also stores the new index.
    /// </summary>
    public void OnBeginerSliderEDEvent()
    {
        BeginerToolTipsImg.gameObject.SetActive(false);

        if (bBackupIdx == (int)BeginerSliderBet.value)
            return;

        roomtypeRoomsValue = -1;
        missionRoomsValue = -1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;

        ChangeValues();
    }
    
    public void OnInterSliderCEvent()
    {
        OnInterSliderEDEvent();
    }
    
    public void OnInterSliderBDEvent()
    {
        InterToolTipsImg.gameObject.SetActive(true);
        BeginerToolTipsImg.gameObject.SetActive(false);
        ExpertToolTipsImg.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Same rule as the beginner handler, using iBackupIdx.
    /// </summary>
    public void OnInterSliderEDEvent()
    {
        InterToolTipsImg.gameObject.SetActive(false);

        if (iBackupIdx == (int)IntermediaSliderBet.value)
            return;

        roomtypeRoomsValue = -1;
        missionRoomsValue = -1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;

        ChangeValues();
    }
    
    public void OnExpertSliderCEvent()
    {
        OnExpertSliderEDEvent();
    }
    
    public void OnExpertSliderBDEvent()
    {
        BeginerToolTipsImg.gameObject.SetActive(false);
        InterToolTipsImg.gameObject.SetActive(false);
        ExpertToolTipsImg.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Same rule as the beginner handler, using eBackupIdx.
    /// </summary>
    public void OnExpertSliderEDEvent()
    {
        ExpertToolTipsImg.gameObject.SetActive(false);

        if (eBackupIdx == (int)ExpertSliderBet.value)
            return;

        roomtypeRoomsValue = -1;
        missionRoomsValue = -1;
        speedtypeRoomsValue = -1;
        maxtypeRoomsValue = -1;

        ChangeValues();
    }
    
    /// <summary>
    /// The timeout is started by name because RoomCount cancels it with StopCoroutine by the same
    /// name; a reference-started coroutine would not stop that way.
    /// </summary>
    public void OnLoadingCircle()
    {
        LoadingCircle.SetActive(true);
        StartCoroutine("WaitFindRoom", 10.0f);
    }
#region For Lobby AddRoom
    /// <summary>
    /// Removes a room card by key and closes the gap. Example with 5 cards, deleting index 1: cards
    /// 2–4 copy into 1–3 with their photos, slot 4 is hidden and freed, tableNumber becomes 4 and
    /// the width 1280 + 4×640 = 3840. An unknown key changes nothing.
    /// </summary>
    public void DeleteRoom(int roomKey)
    {
        for(int i = 0;i < tableObjects.Count;i++)
        {
            if(roomKey == tableObjects[i].roomKey)
            {
                tableNumber--;
                for(int j = i; j < tableNumber; j++)
                {
                    int nextTable = j + 1;
                    TableObject newTable = tableObjects[nextTable];
                    tableObjects[j].CopyTableValue(newTable);
                    tableObjects[j].UpdateImg(newTable.Photo);
                    tableObjects[j].UpdateTableStatus();
                }
                tableObjects[tableNumber].gameObject.SetActive(false);
                tableObjects[tableNumber].roomKey = -1;
                tableRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280f + (tableNumber * (1280f / 2)));
                break;
            }
        }
    }
    
    /// <summary>
    /// Applies one room update from the server: the values go into a fresh TableObject, which then
    /// updates either the card with the same key or a new card.
    /// </summary>
    public void UpdateRoom(int roomKey, string host, 
                           long betGrade, bool hasMission, 
                           bool winnerOnly, bool isRoomPlaying, 
                           string nickname1, string nickname2, 
                           string nickname3, string nickname4, 
                           int seat1, int seat2, int seat3, 
                           int seat4, int gender1, int gender2,
                           int gender3, int gender4, int level1, 
                           int level2, int level3, int level4,
                           bool hidden, bool extraRules, bool vipRoom,
                           bool fastRoom, int maxUser, bool vip1,
                           bool vip2, bool vip3, bool vip4,
                           bool admin1, bool admin2, bool admin3,
                           bool admin4)
    {
        TableObject Data = new TableObject();
        Data.AssignTableValue(roomKey, host, 
                              betGrade, hasMission, 
                              winnerOnly, isRoomPlaying, 
                              nickname1, nickname2, 
                              nickname3, nickname4, 
                              seat1, seat2, seat3, 
                              seat4, gender1, gender2,
                              gender3, gender4, level1, 
                              level2, level3, level4,
                              hidden, extraRules, vipRoom,
                              fastRoom, maxUser, vip1, 
                              vip2, vip3, vip4,
                              admin1, admin2, admin3, admin4);
        bool isSame = false;
        // A card with the same roomKey is updated in place through its own coroutine; freed slots
        // have key -1 and never match.
        for(int i = 0; i<tableObjects.Count;i++)
        {
            if(roomKey == tableObjects[i].roomKey)
            {
                StartCoroutine(tableObjects[i].UpdateTable(Data));
                isSame = true;
                break;
            }
        }
        
        // A new room is appended only if fewer than 20 cards show and its bet equals the top of
        // the current range, so with 500 to 3,000 only 3,000-bet rooms are added; the strip then
        // widens by 640.
        if(isSame == false && tableNumber < 20 && betGrade == maxBetValue)
        {
            tableObjects[tableNumber].gameObject.SetActive(true);
            StartCoroutine(tableObjects[tableNumber].UpdateTable(Data));
            tableNumber++;
            tableRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1280f + (tableNumber * (1280f / 2)));
        }
    }
#endregion
    #endregion
}
