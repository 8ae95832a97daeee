/*
 * Runs the client side of a four-seat card table. It deals hands into seat objects, lays out and
 * groups the local player's cards, runs a per-turn countdown, and picks plays for auto mode and
 * hints. Calls such as SetRoomInformation, ShuffleCards, NewRound, NewTurn and PlayCards change
 * shared turn state: CurrentTurn, LastTurn, FirstTurn, CurrentCardPlay and m_activePlayers. The
 * click handlers and the play chooser read that state. Seat 0 is the local player; only its cards
 * get faces, groups and active buttons. A local play or pass sends an extension request to the
 * game room and then applies the move on screen at once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake stores each new instance in the static field, so if two copies ever wake in one scene, the
/// one that woke last is what Instance returns.
/// </summary>
public class GameManager : MonoBehaviour
{
    //Singleton
    private static GameManager m_instance;
    [HideInInspector]
    public byte timerCountCheck = 0;
    /// <summary>
    /// Holds up to four result popups, one per seat index. zoomOutResultDlg skips any slot that is
    /// null or has no resultPopup.
    /// </summary>
    [HideInInspector]
    public GameResultPopupData[] gmResultPopup = new GameResultPopupData[4];
    /// <summary>
    /// Seat whose joker card is kept on the table under the child name "J99" across turn and table
    /// clears; -1 means no joker is being kept. PlayCards sets it, and JokerDeleteCard resets it to
    /// -1.
    /// </summary>
    int m_jokerPlayUserIdx = -1;
    /// <summary>
    /// Player ids marked through userKickData and looked up by isKickUser; Add does not check for
    /// an existing entry, and Remove drops one matching entry.
    /// </summary>
    List<int> kickPlayerId = new List<int>();

    //Additional References
    public Text RewardTypeText;
    public Text BaseBetText;
    public Text MissionTypeText;

    //추가내용
    public Text tournaBaseText;
    public GameObject tournaPannel;

    public GameObject NormalSign;
    public GameObject TournamentSign;
    public Text TournamentRoundText;
    public GameObject LockIcon;
    public GameObject RoomInfo;
    public GameObject CardPrefab;
    public GameObject GroupButtonPrefab;

    public GameObject Lose1Prefab;
    public GameObject Lose2Prefab;
    public GameObject Lose3Prefab;
    public GameObject Lose4Prefab;

    public GameObject Win1Prefab;
    public GameObject Win2Prefab;
    public GameObject Win3Prefab;
    public GameObject Win4Prefab;

    public GameObject WinDragonPrefab;
    public GameObject[] JokerEff = null;
    public GameObject[] Big2Eff = null;
    public GameObject[] KickIcon = null;

    public Text AutoButtonText;
    public Text PassButtonText;
    public Text HintButtonText;
    public Text PlayButtonText;
    public GameObject AutoButtonBG;
    public GameObject AutoButtonGlow;
    public GameObject PlayButtonLight;
    public GameObject PassButtonLight;
    public GameObject PassButtonWarningLight;

    public GameObject TripleButton;
    public GameObject StraightButton;
    public GameObject FlushButton;
    public GameObject FullHouseButton;
    public GameObject SpecialButton;

    public Text AutoPassNotificationText;
    public GameObject AutoModeNotification;
    public Text AutoModeNotificationText;
    public GameObject GameStartNotification;
    public Text GameStartNotificationText;
    /// <summary>
    /// GameStartAnimation moves and rotates entries 0, 1 and 2, so the array needs at least three
    /// transforms.
    /// </summary>
    public Transform[] MovableCardIcons;

    public GameObject TipsActivated;
    public GameObject ChatActivated;
    public GameObject ReserveExit;

    public GameObject MissionObject;
    public GameObject MissionObtainIcon;
    public Text MissionText;
    public Image MissionImage;
    public Image MissionGlow;
    public Text DoubleText;
    public Transform MissionGlassEffect;

    /// <summary>
    /// Seat objects for the table. Loops throughout use the fixed bound 4, so the array must hold
    /// four entries. Index 0 is the local player: the only seat with face-up hand cards, groups and
    /// button control.
    /// </summary>
    public PlayerObject[] Players;
    /// <summary>
    /// Pool for GiveDecorationItem: entry k flies to the k-th matched receiver, so the pool must be
    /// at least as long as the receiver list.
    /// </summary>
    public Image[] DecorationAnimationObject;
    /// <summary>
    /// DummyChatText and ChatText are indexed by the seat index passed to ShowChatBubble, so each
    /// needs a slot for every seat that can chat.
    /// </summary>
    public Text[] DummyChatText;
    public Text[] ChatText;
    public Image InSignal;
    public Image OutSignal;

    //Local Data
    const int CARD_GAP = 46;
    /// <summary>
    /// Replaced by NewTurn with the server's turn length before each countdown. ActivateTurnTimer
    /// divides by it to get the fill ratio, so 15 only matters before the first turn.
    /// </summary>
    private float TURN_TIME = 15f;
    /// <summary>
    /// These two values serve twice: as the AutoPass countdown length, and in WaitForAI as the
    /// remaining-time threshold above which the auto player waits before acting.
    /// </summary>
    private float NORMAL_SPEED_AUTOPASS_TIME = 7f;
    private float FAST_SPEED_AUTOPASS_TIME = 4f;

    /// <summary>
    /// The local player's seat number as the server counts seats; getSeatIndex rotates server seats
    /// by it so the local player lands on index 0.
    /// </summary>
    public int ServerSeat;
    public int ServerRound;
    /// <summary>
    /// Cards currently selected in the local hand. ClearPick_Click empties it, and PlayCards_Click
    /// sends a copy of it, not the list itself.
    /// </summary>
    public List<CardObject> PickedCards;
    /// <summary>
    /// Snapshot of the picked card codes, written by SaveGroupInformation. LoadGroupInformation
    /// uses it to pick the same cards again after the hand objects are rebuilt.
    /// </summary>
    public List<string> PickedCardCode;
    /// <summary>
    /// True while the pick mixes cards from different groups or takes part of a group.
    /// ClearPick_Click then redraws group glows, and PlayCards_Click ungroups the groups the pick
    /// touches. SortCardObject resets it to false.
    /// </summary>
    public bool RegroupMode = false;

    /// <summary>
    /// Six group buttons created in Start. Button i serves cards whose GroupIndex is i + 1. A card
    /// GroupIndex of 0 means ungrouped in the local hand, and -1 marks opponent or table cards.
    /// </summary>
    private GroupButtonObject[] m_groupButtons;
    /// <summary>
    /// Zero-based index into m_groupButtons, unlike the one-based card GroupIndex; CheckGroupAction
    /// sets it from the last picked card it looks at.
    /// </summary>
    private int m_currentGroupIndex = 0;
    /// <summary>
    /// Indexed by the integer value of a PlayingCards member, so the sprites loaded from
    /// Images/Cards have to be in the same order as that enum.
    /// </summary>
    private Sprite[] m_cardSheet;

    //Pointer
    private int m_triplePointer;
    /// <summary>
    /// Together with m_triplePointer above, these cursors step through each combo list on repeated
    /// button presses. CheckHandCombo resets all of them to 0 whenever the local hand is re-sorted.
    /// </summary>
    private int m_straightPointer;
    private int m_flushPointer;
    private int m_fullHousePointer;
    private int m_fourOfAKindPointer;
    private int m_straightFlushPointer;
    private int m_royalFlushPointer;
	/// <summary>
	/// Counts JokerDeleteCard calls for the seat in m_jokerPlayUserIdx; the kept joker card is
	/// destroyed on the second call.
	/// </summary>
	private byte m_jokerDeleteCount = 0;

	//GAme flow data
    public int NumberOfPlayer;
    /// <summary>
    /// Seat index whose turn it is; -1 before the first NewTurn and after a restart.
    /// </summary>
    public int CurrentTurn;
    /// <summary>
    /// Seat whose PlayedCard list is the play to beat. PlayCards sets it only for seats other than
    /// 0, and RestartGame does not reset it.
    /// </summary>
    public int LastTurn;
    /// <summary>
    /// Seconds left in the current turn, refreshed by ActivateTurnTimer. RunAI does nothing below
    /// 0.5, WaitForAI compares it with the auto-pass thresholds, and Pass counts a local pass made
    /// with less than 1 second left.
    /// </summary>
    float m_turnTimer;

    /// <summary>
    /// True from deal or round start until the next card play, meaning the leader may play any
    /// valid set instead of beating a previous one.
    /// </summary>
    public bool FirstTurn;
    /// <summary>
    /// Number of cards in the most recent play (1, 2, 3 or 5). It selects the RunAI branch, the
    /// tooltip shown in NewTurn, and which sizes IsPickedCardsPlayable accepts.
    /// </summary>
    public int CurrentCardPlay;

    /// <summary>
    /// Players still in the current round. NewRound refills it from seated, non-waiting players and
    /// Pass removes the passing seat; RunAI reads it to see whether any other player holds two
    /// cards or fewer.
    /// </summary>
    private List<PlayerObject> m_activePlayers;
    private int m_activePlayerIndex;
    public bool IsAutoMode = false;

    /// <summary>
    /// One-shot latch so the auto player acts for seat 0 at most once per turn. NewTurn and
    /// RestartGame clear it, and AutoPlay_Click refuses to toggle while it is set.
    /// </summary>
    private bool m_isAIAlreadyAct = false;
    /// <summary>
    /// Output of RunAI when called with playTheCards false. Both callers clear it first, because
    /// some RunAI branches append to it instead of replacing it.
    /// </summary>
    private List<CardObject> m_recommendedCards;
    /// <summary>
    /// Cached result of the last IsPickedCardsPlayable call. PlayCards_Click checks only this
    /// cached value, so it must be refreshed after every change to the pick.
    /// </summary>
    private bool m_isPickedCardPlayable = false;
    /// <summary>
    /// Whole seconds left on the auto-pass countdown shown by AutoPass.
    /// </summary>
    private float m_notificationTimer = 0f;
    /// <summary>
    /// Set once the local player has played or passed. Play, Pass and Hint clicks are then ignored.
    /// In this class only setAleadyAct sets it back to false.
    /// </summary>
    private bool m_alreadyAct;
    /// <summary>
    /// Toggled by ExitRoom_Click when other players are present; RestartGame then leaves the room
    /// instead of resetting the table.
    /// </summary>
    private bool m_reserveExit;

    /// <summary>
    /// Counts local passes made with less than one second left. On the second one, Pass resets it
    /// and calls AutoPlay_Click to toggle auto mode.
    /// </summary>
    private int m_autoModeCounter = 0;
    /// <summary>
    /// Handle of the running chat-bubble hide timer, kept so a new bubble can stop the previous
    /// timer.
    /// </summary>
    private Coroutine m_chatBubbleCoroutine;

    //Room Data
    public bool IsPlaying;
    /// <summary>
    /// Reward multiplier of the current mission, set by ShowMissionInformation (2, 3 or 4) and
    /// copied to the seat that completes the mission in MissionObtained.
    /// </summary>
    public int CurrentMissionModifier;
    public long BaseBet;
    public bool WinnerOnly;
    public bool HasMission;
    public bool IsHiddenRoom;
    public bool SpeedRoom;
    public bool VipRoom;
    /// <summary>
    /// Room capacity from SetRoomInformation; a value of 3 switches getSeatIndex to the three-seat
    /// mapping.
    /// </summary>
    int m_maxPlayers;

    /// <summary>
    /// The server-driven ShuffleCards overload waits for this flag before dealing; Start and
    /// RestartGame set it.
    /// </summary>
    public bool InitializationFinish;

    public int DragonModifier;

    public int maxStopWatchCount;

    /// <summary>
    /// Set by SpecialHandObtained outside tournament rooms and cleared at each new round or
    /// restart. While true, a pair of 2s is played or recommended against five-card plays, gets the
    /// bomb tooltip and shows the Big2 effect.
    /// </summary>
    [HideInInspector]
    public bool roundSpec = false;

	public GameObject stopWatch;
	public GameObject stopCards;
	public Image swCnDnBg;
	public Text swCtDnText;

    [HideInInspector]
    public bool gameResultPopup = false;

    public GameObject fastRoomSign;
    public GameObject profile2Button;
    public Animator wifiAni;
    /// <summary>
    /// Mark which special combo kinds SpecialPick_Click has already picked in the current cycle.
    /// </summary>
    private bool royalFlusUse;
    private bool straFlusUse;
    private bool fourKindUse;

    /// <summary>
    /// specialMaxCount is how many special kinds exist in the hand (0 to 3); specialCount is how
    /// many picks have been made since the cycle last reset.
    /// </summary>
    private int specialMaxCount;
    private int specialCount;

	/// <summary>
	/// Returns whichever instance last ran Awake; it is null before any GameManager has woken.
	/// </summary>
	public static GameManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Local deal: deals every PlayingCards value round-robin to all four seats, shows the
    /// four-of-a-kind mission, then sorts the local hand and sets the lowest cards. All four seats
    /// are added to m_activePlayers here.
    /// </summary>
    public IEnumerator ShuffleCards()
    {
        // Shows the four-of-a-kind mission with its animation, which also sets
        // CurrentMissionModifier to 4.
        ShowMissionInformation(StringDataManager.GetString("SCENES", "GAME_BTN_FOURKIND"), ServerConstant.MISSION_FOUR_OF_KIND, true);

        GameStartNotification.gameObject.SetActive(false);
        // Every seat is added without checking IsEmpty, unlike the server-driven overload.
        for (int i = 0; i < Players.Length; i++)
        {
            m_activePlayers.Add(Players[i]);
        }

        //Shuffle cards and distribute
        List<PlayingCards> Deck = new List<PlayingCards>();
        // The deck is built from every member of the PlayingCards enum, so its size equals the
        // enum's member count.
        foreach (PlayingCards card in System.Enum.GetValues(typeof(PlayingCards)))
        {
            Deck.Add(card);
        }
        Deck.Shuffle();

        // cardIndex is the card's position within each hand and advances once per round of four.
        // The deck count is checked only between full rounds, so the deck size must be a multiple
        // of four.
        int cardIndex = 0;
        while (Deck.Count > 0)
        {
            for (int i = 0; i < 4; i++)
            {
                SoundManager.instance.Play(SoundManager.Channel.SFX, "Shuffle Card");
                Players[i].HandCard.Add(Deck[0]);
                Deck.RemoveAt(0);
                // numberOfCards is fixed at 13, so the dealt cards are centred as if each hand
                // will hold thirteen.
                InitializePlayerCards(i, cardIndex, 13, true, string.Empty);
                yield return new WaitForSeconds(0.1f);
            }

            cardIndex++;
        }

        for (int i = 0; i < 4; i++)
        {
            Players[i].ShowHandNumber();
            JokerEff[i].SetActive(false);
            KickIcon[i].SetActive(false);
        }
        
        // The sort waits one second so the 0.5-second deal tweens have finished before the hand is
        // laid out again.
        CapsaUtilities.CallDelayedMethod(1f, delegate
        {
            SortCardObject(0, true);
        });

        DetermineTurnOrder();
        fastRoomSign.SetActive(false);
        profile2Button.SetActive(true);
    }

    /// <summary>
    /// Allocates the lists and the card sprite sheet during Awake, so other objects can use
    /// Instance in their own Start. It also keeps the screen from sleeping during play.
    /// </summary>
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        //Assign instance
        m_instance = this;

        m_groupButtons = new GroupButtonObject[6];
        m_activePlayers = new List<PlayerObject>();
        m_recommendedCards = new List<CardObject>();
        PickedCards = new List<CardObject>();
        PickedCardCode = new List<string>();
        m_cardSheet = Resources.LoadAll<Sprite>("Images/Cards");
    }

	/// <summary>
	/// Marks all four seats empty and numbers them 0 to 3. It creates the six hidden group buttons
	/// under this object and applies the saved tips setting, which is on when no value is stored.
	/// </summary>
	void Start ()
    {
        PopupManager.ShowLoadingPopup(StringDataManager.GetString("OTHER", "FETCHING"));

        SoundManager.instance.Stop(SoundManager.Channel.BGM);

		ServerRound = -1;
        CurrentTurn = -1;
		NumberOfPlayer = 1;
        CurrentMissionModifier = 1;
        DragonModifier = 0;

        for (int i = 0; i < 4; i++)
        {
            Players[i].PlayerID = -1;
            Players[i].PlayerNumber = i;
            Players[i].IsEmpty = true;
            Players[i].IsWaiting = false;
        }

        for (int i = 0; i < m_groupButtons.Length; i++)
        {
            m_groupButtons[i] = (Instantiate(GroupButtonPrefab) as GameObject).GetComponent<GroupButtonObject>();
            // Button numbers start at 1 because a card GroupIndex of 0 means ungrouped.
            m_groupButtons[i].GroupIndex = i + 1;
            m_groupButtons[i].IsAvailable = true;
            // Passing false keeps the prefab's local position, rotation and scale under this
            // transform rather than its world position.
            m_groupButtons[i].transform.SetParent(transform, false);
            m_groupButtons[i].gameObject.SetActive(false);

            m_groupButtons[i].CardCode = new List<string>();
        }

        InitializationFinish = true;

        if (PlayerPrefs.GetInt("GameTips", 1) == 1)
        {
            TipsActivated.SetActive(true);
        }
        else
        {
            TipsActivated.SetActive(false);
        }
		
	}

    /// <summary>
    /// Resets ServerManager's ping and fetch counters and stops every coroutine here, including the
    /// turn timer and auto play. It removes listeners from the game connection before
    /// disconnecting, then loads the next scene after the given delay.
    /// </summary>
    public void ExitRoom(float time)
    {
        ServerManager.Instance.pingCheckTime = 0;
        ServerManager.Instance.chkPopup = false;
        ServerManager.Instance.fetchCheckTime = 0;

        StopAllCoroutines();
        if( ServerManager.Instance.GameSmartFox != null ) {
            ServerManager.Instance.GameSmartFox.RemoveAllEventListeners();
            ServerManager.Instance.GameSmartFox.Disconnect();
        }

        // StopAllCoroutines above runs first, so this countdown is the only coroutine left running
        // on this object.
        StartCoroutine(CountdownExitRoom( time ));
    }

    /// <summary>
    /// Counts down in whole-second steps: 4 waits four seconds, 2.5 waits three (2.5, 1.5, 0.5),
    /// and 0 or less waits none. It then hides all popups and loads the tournament or main menu
    /// scene.
    /// </summary>
    public IEnumerator CountdownExitRoom( float time ) 
    {
        float timer = time;
        while (timer > 0f)
        {
            timer--;
            yield return new WaitForSeconds(1f);
        }

        PopupManager.HideAllPopups(string.Empty);
        // Which scene opens depends only on ServerManager's tournamentRoom flag.
        if( ServerManager.Instance.tournamentRoom == false ) {
            SceneManager.LoadScene("MainMenuScene");           
        } 
        else {
            SceneManager.LoadScene("TournamentScene");  
        }
    }

    /// <summary>
    /// Called between games. With an exit reserved, it leaves the room instead. Otherwise it clears
    /// round state, destroys every hand and table card, and resets seats, group buttons and combo
    /// buttons so the next deal starts from scratch.
    /// </summary>
    public void RestartGame()
    {
        if (m_reserveExit)
        {
            bool  dragonEffect = false;
            NewResultPopup pop = (PopupManager.GetPopup("NewResultPopup", false) as NewResultPopup);
            if (pop != null && pop.isDragon() == true) {
                dragonEffect = true;
            }

            // The exit waits 4 seconds, or 8 when the result popup reports a dragon, so the result
            // display can finish first.
            float exitTime = 4;
            if (dragonEffect) {
                exitTime = 8;
            }
            ExitRoom(exitTime);
        }
        else
        {
            // LastTurn and CurrentCardPlay are not reset here; the next round's FirstTurn makes
            // them irrelevant until a card is played.
            CurrentMissionModifier = 1;
            ServerRound = -1;
			CurrentTurn = -1;
            m_autoModeCounter = 0;
			NumberOfPlayer = 1;
            DragonModifier = 0;

			m_activePlayers.Clear();

            for (int i = 0; i < 4; i++)
            {
                for (int j = Players[i].Table.transform.childCount - 1; j >= 0; j--)
                {
                    Destroy(Players[i].Table.transform.GetChild(j).gameObject);
                }
                for (int j = Players[i].Hand.transform.childCount - 1; j >= 0; j--)
                {
                    Destroy(Players[i].Hand.transform.GetChild(j).gameObject);
                }
                Players[i].Renew();
                JokerEff[i].SetActive(false);
                Big2Eff[i].SetActive(false);
            }

            for (int i = 0; i < m_groupButtons.Length; i++)
            {
                m_groupButtons[i].ResetState();
            }

            m_isAIAlreadyAct = false;
			roundSpec = false;
			// ClearPick_Click returns at once when IsPlaying is false, so it has to run before
			// IsPlaying is cleared two lines below.
			ClearPick_Click( false );
            IsPlaying = false;
            MissionObject.SetActive(false);
            // Stopping by name works only because NewTurn starts this coroutine with the string
            // overload of StartCoroutine.
            StopCoroutine("ActivateTurnTimer");

            TripleButton.SetActive(false);
            StraightButton.SetActive(false);
            FlushButton.SetActive(false);
            FullHouseButton.SetActive(false);
            SpecialButton.SetActive(false);

			InitializationFinish = true;       

        }
    }

    /// <summary>
    /// Stores the room options and updates the room-info labels, signs and lock icon. In tournament
    /// rooms it also shows the round number, starting at least at round 1 when the player holds the
    /// winner buff.
    /// </summary>
    public void SetRoomInformation(long baseBet, bool hasMission, bool winnerOnly, bool privateRoom,
                                    bool exRules, int maxPplayer, bool speedRoom, bool vipRoom)
    {
        RoomInfo.SetActive(true);
        BaseBet = baseBet;
        HasMission = hasMission;
        WinnerOnly = winnerOnly;
        IsHiddenRoom = privateRoom;
        SpeedRoom = speedRoom;
        VipRoom = vipRoom;
        m_maxPlayers = maxPplayer;

        if ( ServerManager.Instance.tournamentRoom ) {
            NormalSign.SetActive(false);
            TournamentSign.SetActive(true);
            // With the winner buff, a stored round of 0 is raised to 1, so the label below shows
            // round 2. Without the buff, round 0 shows as 1.
            if ( ServerManager.Instance.playerBuffList.buffData.ContainsKey( (int)CapsaUtilities.PLAYER_BUFF_INDEX.PLAYER_BUFF_WINNER ) 
                && ServerManager.Instance.PlayerData.TournamentRound < 1 ) {
                ServerManager.Instance.PlayerData.TournamentRound = 1;
            }

            TournamentRoundText.text = string.Format( StringDataManager.GetString("TOURNAMENT", "TOURNAMENT_ROUND"), (ServerManager.Instance.PlayerData.TournamentRound + 1) );
        }
        else {
            NormalSign.SetActive(true);
            TournamentSign.SetActive(false);
        }
        // Three-seat rooms hide profile2Button; getSeatIndex never maps a player to seat index 2
        // in such rooms.
        if (maxPplayer == 3)
        {
            profile2Button.SetActive(false);
        }
        else
        {
            profile2Button.SetActive(true);
        }
        // The speed-room sign is shown here, and the local ShuffleCards hides it again.
        fastRoomSign.SetActive(SpeedRoom);
        BaseBetText.text = CapsaUtilities.ConvertDisplayNumber(baseBet) + " " + StringDataManager.GetString("OTHER", "COINS");


		MissionTypeText.text = hasMission ? StringDataManager.GetString("OTHER", "MISSION") : StringDataManager.GetString("OTHER", "NORMAL");



        RewardTypeText.text = winnerOnly ? StringDataManager.GetString("OTHER", "WINNER_ONLY") : StringDataManager.GetString("OTHER", "REGULAR");

        if (privateRoom)
        {
            LockIcon.SetActive(true);
        }
        else
        {
            LockIcon.SetActive(false);
        }

        MissionObject.SetActive(false);
    }

    /// <summary>
    /// Maps the mission id to a hand name. The name sets both the reward multiplier and the sprite
    /// path. Straight, Flush and FullHouse give x3, four of a kind gives x4, and every other case,
    /// including an id matching none of the constants, gives x2.
    /// </summary>
    public void ShowMissionInformation(string missionText, int missId, bool animate)
    {
        MissionObject.SetActive(true);

        MissionText.text = missionText;

        string handName = string.Empty;
        if (missId == ServerConstant.MISSION_DOUBLE_JACKS)
        {
            handName = "2 Jacks";
        }
        else if (missId == ServerConstant.MISSION_DOUBLE_QUEENS)
        {
            handName = "2 Queens";
        }
        else if (missId == ServerConstant.MISSION_DOUBLE_KINGS)
        {
            handName = "2 Kings";
        }
        else if (missId == ServerConstant.MISSION_DOUBLE_ACES)
        {
            handName = "2 Aces";
        }
        else if (missId == ServerConstant.MISSION_BIG_2)
        {
            handName = "Big 2";
        }
        else if (missId == ServerConstant.MISSION_STRAIGHT)
        {
            handName = "Straight";
        }
        else if (missId == ServerConstant.MISSION_FLUSH)
        {
            handName = "Flush";
        }
        else if (missId == ServerConstant.MISSION_FULL_HOUSE)
        {
            handName = "FullHouse";
        }
        else if (missId == ServerConstant.MISSION_FOUR_OF_KIND)
        {
            handName = "4 of a Kind";
        }

        //Set modifier
        if (handName == "Straight")
        {
            DoubleText.text = "x3";
            CurrentMissionModifier = 3;
        }
        else if (handName == "Flush")
        {
            DoubleText.text = "x3";
            CurrentMissionModifier = 3;
        }
        else if (handName == "FullHouse")
        {
            DoubleText.text = "x3";
            CurrentMissionModifier = 3;
        }
        else if (handName == "4 of a Kind")
        {
            DoubleText.text = "x4";
            CurrentMissionModifier = 4;
        }
        else
        {
            DoubleText.text = "x2";
            CurrentMissionModifier = 2;
        }

        MissionText.color = new Color32(246, 142, 86, 255);
        // Spaces are stripped from the hand name to form the resource path, so "4 of a Kind" loads
        // Images/4ofaKind and "2 Jacks" loads Images/2Jacks.
        MissionImage.sprite = Resources.Load<Sprite>("Images/" + handName.Replace(" ", string.Empty));
        MissionImage.SetNativeSize();
        MissionGlassEffect.localPosition = new Vector3(-205, 0, 0);
        // The animated path slides the image up from y -60 to 8 over 2 seconds, then shows the
        // multiplier, pauses 0.5 seconds and sweeps the glass effect across over 2 more seconds.
        if (animate)
        {
            MissionImage.transform.localPosition = new Vector3(0, -60, 0);
            DoubleText.gameObject.SetActive(false);
            Sequence seq = DOTween.Sequence();
            seq.Append(MissionImage.transform.DOLocalMove(new Vector3(0, 8, 0), 2f));
            seq.AppendCallback(delegate ()
            {
                DoubleText.gameObject.SetActive(true);
                DoubleText.transform.localScale = new Vector3(1f, 1f, 1f);
            });
            seq.AppendInterval(0.5f);
            seq.Append(MissionGlassEffect.DOLocalMove(new Vector3(200, 0, 0), 2f));
            seq.Play();
        }
        else
        {
            // The non-animated path jumps straight to the final layout. It also enables
            // MissionText, which the animated path leaves as it was.
            MissionText.gameObject.SetActive(true);
            MissionImage.transform.localPosition = new Vector3(0, 8, 0);
            DoubleText.gameObject.SetActive(true);
            DoubleText.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Gives the seat the current mission multiplier, then runs a timed effect. The obtain icon
    /// moves under that seat's user info, blinks while flying to the seat's mission marker for 1.5
    /// seconds, and returns under MissionObject so the next mission can reuse it.
    /// </summary>
    public void MissionObtained(int playerIndex)
    {
        SoundManager.instance.Play(SoundManager.Channel.SFX2, "Mission");

        Players[playerIndex].MissionModifier = CurrentMissionModifier;

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(delegate ()
        {
            MissionGlow.gameObject.SetActive(false);

            MissionObtainIcon.SetActive(true);
            MissionObtainIcon.transform.localPosition = new Vector3(-132, 0, 0);
            // The icon is given its start position under MissionObject, then reparented with
            // worldPositionStays true, so it starts its flight from where it appears on screen.
            MissionObtainIcon.transform.SetParent(Players[playerIndex].UserInfo.transform, true);

            MissionGlassEffect.localPosition = new Vector3(-205, 0, 0);
        });
        seq.AppendInterval(0.1f);
        seq.AppendCallback(delegate ()
        {
            // Started by name so the final callback can stop it with
            // StopCoroutine("MissionIconBlink").
            StartCoroutine("MissionIconBlink");
            MissionGlow.gameObject.SetActive(true);
            // The glow's rotation depends on the seat: 30, 60 or 90 degrees for seats 0 to 2, and
            // 0 for any other index.
            if (playerIndex == 0)
            {
                MissionGlow.transform.localEulerAngles = new Vector3(0, 0, 30f);
            }
            else if (playerIndex == 1)
            {
                MissionGlow.transform.localEulerAngles = new Vector3(0, 0, 60f);
            }
            else if (playerIndex == 2)
            {
                MissionGlow.transform.localEulerAngles = new Vector3(0, 0, 90f);
            }
            else
            {
                MissionGlow.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            TweenParams parms = new TweenParams().SetEase(Ease.InCubic);

            MissionObtainIcon.transform.DOLocalMove(Players[playerIndex].MissionAchievedObject.transform.localPosition,1.5f).SetAs(parms);
            MissionGlassEffect.DOLocalMove(new Vector3(200, 0, 0), 2f);
        });
        seq.AppendInterval(1.5f);
        seq.AppendCallback(delegate ()
        {
            StopCoroutine("MissionIconBlink");
            MissionObtainIcon.SetActive(false);

            // Reparenting back under MissionObject undoes the move made in the first callback, so
            // later calls find the icon where they expect it.
            MissionObtainIcon.transform.SetParent(MissionObject.transform);

            Players[playerIndex].MissionAchievedObject.SetActive(true);
        });        
        seq.Play();
    }


    /// <summary>
    /// Loops until stopped from outside. Every 0.3 seconds it steps the glow alpha by 0.1, turning
    /// back at about 0.5 and at 1, and tweens the glow's height between 1 and 0.65.
    /// </summary>
    public IEnumerator MissionIconBlink()
    {
        bool decrease = true;
        MissionGlow.color = new Color32(255, 255, 255, 255);
        MissionGlow.transform.localScale = new Vector3(1, 1, 1);

        while (true)
        {
            Color color = MissionGlow.color;
            if (decrease)
            {
                color.a -= 0.1f;
            }
            else
            {
                color.a += 0.1f;
            }

            // The direction flips only once a limit is reached, so the alpha goes 1.0, 0.9 and so
            // on down to about 0.5, then climbs back toward 1.
            if (color.a <= 0.5f)
            {
                decrease = false;
            }
            else if (color.a >= 1f)
            {
                decrease = true;
            }
            MissionGlow.color = color;

            if (MissionGlow.transform.localScale.y == 1)
            {
                MissionGlow.transform.DOScale(new Vector3(1, 0.65f, 1), 0.3f);
            }
            else
            {
                MissionGlow.transform.DOScale(new Vector3(1, 1, 1), 0.3f);
            }

            yield return new WaitForSeconds(0.3f);
        }
    }
    /// <summary>
    /// Marks the round as special only outside tournaments, which turns on the pair-of-2s handling
    /// in RunAI, NewTurn and PlayCards. The seat's own animation is played in every room.
    /// </summary>
    public void SpecialHandObtained(int playerIndex, int currentModifier, int totalModifier)
    {
        if( ServerManager.Instance.tournamentRoom == false ) {
            roundSpec = true;
        }
        Players[playerIndex].SpecialHandAnimation(currentModifier, totalModifier);
    }

    /// <summary>
    /// Loops while the start notification is visible. Odd passes fan the three icons out one after
    /// another over 0.25, 0.5 and 1 second, then wait 2.15 seconds. Even passes snap them back in
    /// reverse order in 0.08-second steps, then wait 1 second.
    /// </summary>
    public IEnumerator GameStartAnimation()
    {
        int i = 0;
        Vector3[] endPosition = new Vector3[3];
        while (GameStartNotification.activeInHierarchy)
        {
            i++;
            // endPosition is shared by the callbacks of a pass. Their last callback fires 0.75
            // seconds (odd) or 0.16 seconds (even) into the sequence, well before the next pass
            // rewrites the array after its wait.
            if (i % 2 != 0)
            {
                endPosition[0] = new Vector3(145f, 47f, 1.5f);
                endPosition[1] = new Vector3(18f, 2f, -15f);
                endPosition[2] = new Vector3(25f, -0.6f, 338f);
            }
            else
            {
                endPosition[0] = new Vector3(130f, 40f, 24f);
                endPosition[1] = new Vector3(0f, 0f, 0f);
                endPosition[2] = new Vector3(0f, 0f, 0f);
            }

            Sequence seq = DOTween.Sequence();

            if (i % 2 != 0)
            {
                seq.AppendCallback(delegate ()
                {
                    MovableCardIcons[0].DOLocalMove(new Vector3(endPosition[0].x, endPosition[0].y, 0f), 0.25f);
                    MovableCardIcons[0].DOLocalRotate(new Vector3(0, 0, endPosition[0].z), 0.25f);
                });
                seq.AppendInterval(0.25f);
                seq.AppendCallback(delegate ()
                {
                    MovableCardIcons[1].DOLocalMove(new Vector3(endPosition[1].x, endPosition[1].y, 0f), 0.5f);
                    MovableCardIcons[1].DOLocalRotate(new Vector3(0, 0, endPosition[1].z), 0.5f);
                });
                seq.AppendInterval(0.5f);
                seq.AppendCallback(delegate ()
                {
                    MovableCardIcons[2].DOLocalMove(new Vector3(endPosition[2].x, endPosition[2].y, 0f), 1f);
                    MovableCardIcons[2].DOLocalRotate(new Vector3(0, 0, endPosition[2].z), 1f);
                });
            }
            else
            {
                seq.AppendCallback(delegate ()
                {
                    MovableCardIcons[2].DOLocalMove(new Vector3(endPosition[2].x, endPosition[2].y, 0f), 0.08f);
                    MovableCardIcons[2].DOLocalRotate(new Vector3(0, 0, endPosition[2].z), 0.08f);
                });
                seq.AppendInterval(0.08f);
                seq.AppendCallback(delegate ()
                {
                    MovableCardIcons[1].DOLocalMove(new Vector3(endPosition[1].x, endPosition[1].y, 0f), 0.08f);
                    MovableCardIcons[1].DOLocalRotate(new Vector3(0, 0, endPosition[1].z), 0.08f);
                });
                seq.AppendInterval(0.08f);
                seq.AppendCallback(delegate ()
                {
                    MovableCardIcons[0].DOLocalMove(new Vector3(endPosition[0].x, endPosition[0].y, 0f), 0.08f);
                    MovableCardIcons[0].DOLocalRotate(new Vector3(0, 0, endPosition[0].z), 0.08f);
                });
            }
            seq.Play();
            if (i % 2 != 0)
            {
                yield return new WaitForSeconds(2.15f);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }

            // The check is repeated after the wait because the notification can be hidden or
            // destroyed while this coroutine is suspended.
            if (GameStartNotification == null || GameStartNotification.activeInHierarchy == false)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Server deal: waits for initialization, counts seated non-waiting players, then deals one
    /// card object per list entry to each of them. It shows hand counts and hides old mission
    /// marks, then sorts and sets turn order. The passed list is emptied in the process.
    /// </summary>
    public IEnumerator ShuffleCards(List<PlayingCards> playerCards)
    {
        while (InitializationFinish == false)
        {
            yield return new WaitForSeconds(0.1f);
        }
                

        GameStartNotification.SetActive(false);
        NumberOfPlayer = 0;

        // NumberOfPlayer counts only seats that are occupied and not waiting, and ExitRoom_Click
        // uses this count to choose between leaving and reserving an exit.
        for (int i = 0; i < 4; i++)
        {
            if (!Players[i].IsEmpty && !Players[i].IsWaiting)
            {
                NumberOfPlayer++;
            }
        }

        int cardIndex = 0;
        // When no seat is active the product is zero, so nothing is dealt and the list is left
        // unchanged.
        while (playerCards.Count * NumberOfPlayer > 0)
        {
            for (int i = 0; i < 4; i++)
            {
                if (!Players[i].IsEmpty && !Players[i].IsWaiting)
                {
                    SoundManager.instance.Play(SoundManager.Channel.SFX, "Shuffle Card");
                    // Every active seat receives the same list entry in a round. Only seat 0 shows
                    // faces, so opponents just get the right number of face-down cards. Cards are
                    // taken from the end, so hand position 0 holds the list's last entry.
                    Players[i].HandCard.Add(playerCards[playerCards.Count - 1]);

                    InitializePlayerCards(i, cardIndex, 13, true, string.Empty);
                    yield return new WaitForSeconds(0.1f);
                }
            }

            // One entry is removed per round, after all seats have been dealt it, so each hand
            // gets exactly as many cards as the list held.
            playerCards.RemoveAt(playerCards.Count - 1);

            cardIndex++;
        }

        for (int i = 0; i < 4; i++)
        {
            if (!Players[i].IsEmpty && !Players[i].IsWaiting)
            {
                Players[i].ShowHandNumber();
                Players[i].MissionAchievedObject.SetActive(false);
            }
        }

        CapsaUtilities.CallDelayedMethod(1f, delegate
        {
            SortCardObject(0, true);
        });

        // m_activePlayers is not filled here; NewRound builds it when the first round begins.
        DetermineTurnOrder();
    }

    /// <summary>
    /// Creates one card under a seat's hand and appends it to HandCardObject. The card is then
    /// addressed as HandCardObject[i], so i must equal that new card's index, which holds when the
    /// hand starts empty and i counts up from 0.
    /// </summary>
    public void InitializePlayerCards(int playerIndex, int i, int numberOfCards, bool animate, string cardCode)
    {
        GameObject Card = Instantiate(CardPrefab) as GameObject;
        Card.transform.SetParent(Players[playerIndex].Hand.transform, false);

        // New cards start above the hand, at y 300 for even seats and y 500 for odd seats, and
        // move down into place.
        if (playerIndex % 2 == 0)
        {
            Card.transform.localPosition = new Vector3(0f, 300f, 0f);
        }
        else
        {
            Card.transform.localPosition = new Vector3(0f, 500f, 0f);
        }
        Players[playerIndex].HandCardObject.Add(Card.GetComponent<CardObject>());

        // Local cards are centred around x 0 with a step of CARD_GAP plus an aspect-ratio gap.
        // With 13 cards and no extra gap the step is 46 and positions run from -276 to 276. With
        // 16:9 the step is 68 and they run from -408 to 408.
        if (playerIndex == 0)
        {
			int gap = 0;

			if (CapsaUtilities.GetAspectRatio () == AspectRatio.SixteenNine)
				gap = 22;
			else if (CapsaUtilities.GetAspectRatio () == AspectRatio.ThreeTwo)
				gap = 7;

			if (animate)
                Card.transform.DOLocalMove(new Vector3((((numberOfCards - 1) * (CARD_GAP + gap)) / 2) * -1 + (i * (CARD_GAP + gap)), 50f, 0f), 0.5f);
            else
                Card.transform.localPosition = new Vector3((((numberOfCards - 1) * (CARD_GAP + gap)) / 2) * -1 + (i * (CARD_GAP + gap)), 50f, 0f);

            Players[playerIndex].HandCardObject[i].GroupIndex = 0;
            Players[playerIndex].HandCardObject[i].CardBack.SetActive(false);
        }
        else
        {
            // Opponent cards overlap with a 10-unit step, so 13 cards run from -60 to 60. They are
            // scaled to 0.8 and shown face down.
            if (animate)
                Card.transform.DOLocalMove(new Vector3((((numberOfCards - 1) * 10) / 2) * -1 + (i * 10), 50f, 0f), 0.5f);
            else
                Card.transform.localPosition = new Vector3((((numberOfCards - 1) * 10) / 2) * -1 + (i * 10), 50f, 0f);

            Players[playerIndex].HandCardObject[i].GroupIndex = -1;
            Players[playerIndex].HandCardObject[i].CachedRectTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
            Players[playerIndex].HandCardObject[i].CardBack.SetActive(true);
        }

        if (playerIndex == 0)
        {
            Players[playerIndex].HandCardObject[i].CardFront.gameObject.SetActive(true);
            Players[playerIndex].HandCardObject[i].CardMiddle.gameObject.SetActive(true);

            // A passed code is parsed by name into the enum to select the sprite. With an empty
            // code the seat's HandCard[i] is used, so HandCard must already hold at least i + 1
            // cards.
            if (cardCode != string.Empty)
            {
                Players[playerIndex].HandCardObject[i].CardCode = cardCode;
                Players[playerIndex].HandCardObject[i].CardFront.sprite = m_cardSheet[(int)CapsaUtilities.GetEnumFromString(typeof(PlayingCards), cardCode)];
            }
            else
            {
                Players[playerIndex].HandCardObject[i].CardCode = Players[playerIndex].HandCard[i]+"";
                Players[playerIndex].HandCardObject[i].CardFront.sprite = m_cardSheet[(int)Players[playerIndex].HandCard[i]];
            }
        }
    }

    /// <summary>
    /// Reveals an existing hand card for any seat. It uses Enum.Parse, which throws if the code is
    /// not a PlayingCards name.
    /// </summary>
    public void AssignCardsValue(int playerIndex, int i, string cardCode)
    {
        Players[playerIndex].HandCardObject[i].CardFront.gameObject.SetActive(true);
        Players[playerIndex].HandCardObject[i].CardMiddle.gameObject.SetActive(true);
        Players[playerIndex].HandCardObject[i].CardCode = cardCode;
        Players[playerIndex].HandCardObject[i].CardFront.sprite = m_cardSheet[(int)System.Enum.Parse(typeof(PlayingCards), cardCode)];
    }

    /// <summary>
    /// Replaces a seat's table display with face-up cards built from the codes. They are sorted by
    /// ValueCardOrder before parenting, so sibling order follows value order. They are fanned 30
    /// units and 10 degrees apart at 0.8 scale.
    /// </summary>
    public void InitializeTableCard(int playerIndex, string[] cardCode)
    {
        int cardGap = 30;
        float rotGap = 10;

        // DestroyPlayedCardObject already gives the seat a fresh empty PlayedCard list; the Clear
        // below then runs on that new list.
        DestroyPlayedCardObject(playerIndex);

        Players[playerIndex].PlayedCard.Clear();
        for (int i = 0; i < cardCode.Length; i++)
        {
            GameObject Card = Instantiate(CardPrefab) as GameObject;
            CardObject card = Card.GetComponent<CardObject>();

            card.CardFront.gameObject.SetActive(true);
            card.CardMiddle.gameObject.SetActive(true);
            card.CardFront.sprite = m_cardSheet[(int)CapsaUtilities.GetEnumFromString(typeof(PlayingCards), cardCode[i])];
            card.GroupIndex = -1;
            card.CardCode = cardCode[i];
            card.CardFront.color = new Color32(255, 255, 255, 255);
            card.CardMiddle.color = new Color32(255, 255, 255, 255);

            Players[playerIndex].PlayedCard.Add(card);
        }

        Players[playerIndex].PlayedCard.Sort(new ValueCardOrder());

        for (int i = 0; i < cardCode.Length; i++)
        {
            Players[playerIndex].PlayedCard[i].transform.SetParent(Players[playerIndex].Table.transform, false);
            // A five-card play arcs: x -60, -30, 0, 30, 60 with y -10, 0, 5, 0, -10 and rotations
            // 20, 10, 0, -10, -20 degrees. Smaller plays lift only the second card, for example
            // three cards at x -30, 0, 30 with y 0, 5, 0.
            if (cardCode.Length == 5)
            {
                Players[playerIndex].PlayedCard[i].CachedRectTransform.localPosition = new Vector3((((cardCode.Length - 1) * cardGap) / 2) * -1 + (i * cardGap), (i == 0 || i == (cardCode.Length - 1)) ? -10 : (i == 2) ? 5 : 0, 0f);
            }
            else
            {
                Players[playerIndex].PlayedCard[i].CachedRectTransform.localPosition = new Vector3((((cardCode.Length - 1) * cardGap) / 2) * -1 + (i * cardGap), (i == 1) ? 5 : 0, 0f);
            }
            Players[playerIndex].PlayedCard[i].CachedRectTransform.localRotation = Quaternion.Euler(0, 0, (((cardCode.Length - 1) * rotGap) / 2f) - (i * rotGap));
            Players[playerIndex].PlayedCard[i].CachedRectTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }
    }

    /// <summary>
    /// For each seated, non-waiting player, records the first hand card as LowestCard and starts
    /// the first-turn phase. Only the local hand is sorted by value first; opponents keep their
    /// dealt order.
    /// </summary>
    void DetermineTurnOrder()
    {
        for (int i = 0; i < 4; i++)
        {
            if (!Players[i].IsEmpty && !Players[i].IsWaiting)
            {
                if (i == 0)
                {
                    Players[i].HandCardObject.Sort(new ValueCardOrder());
                }

                Players[i].LowestCard = Players[i].HandCardObject[0];
            }
        }

        FirstTurn = true;
    }

    /// <summary>
    /// In this class, this is the only place m_alreadyAct goes back to false. Play, Pass and Hint
    /// clicks stay blocked after an action until it is called.
    /// </summary>
    public void setAleadyAct() {
        m_alreadyAct = false;
    }
    /// <summary>
    /// Starts a turn. It hides the seat's previous table cards, keeping its own kept joker, and
    /// starts the countdown for that seat. On the local turn it either schedules the auto player or
    /// refreshes the buttons and recommendation, then shows a tooltip matching the recommendation.
    /// </summary>
    public void NewTurn(int playerIndex, float timer)
    {
        CurrentTurn = playerIndex;
        // The same value becomes both the remaining time and the total, so the timer's fill ratio
        // starts at 1.
        m_turnTimer = timer;
        TURN_TIME = timer;


        // The seat's own earlier play is hidden when its turn comes round again. The one exception
        // is the "J99" joker card this seat played, which stays visible.
        for (int i = 0; i < Players[playerIndex].Table.transform.childCount; i++)
        {
            if (m_jokerPlayUserIdx == playerIndex)
            {
                if (Players[playerIndex].Table.transform.GetChild(i).name.Equals("J99") == true)
                {
                    continue;

                }
            }

            Players[playerIndex].Table.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < 4; i++)
        {
            if (Players[i].PlayerID == -1)
            {
                continue;
            }
            else
            {
                // Seats are matched by PlayerID rather than index, and seats with id -1 are
                // skipped. Only the current seat's timer is shown and counted down.
                if (Players[i].PlayerID == Players[CurrentTurn].PlayerID)
                {
                    Players[i].TimerObject.gameObject.SetActive(true);
                    // Started with the string overload so Pass, PlayCards and RestartGame can stop
                    // it by name.
                    StartCoroutine("ActivateTurnTimer", CurrentTurn);
                }
                else
                {
                    Players[i].TimerObject.gameObject.SetActive(false);
                }
            }
        }
        m_isAIAlreadyAct = false;
        if (CurrentTurn == 0)
        {
            CapsaUtilities.CallDelayedMethod(0.5f, delegate
            {
                SoundManager.instance.Play(SoundManager.Channel.SFX, "Button_Touch_1 (1)");
            });
            if (IsAutoMode)
            {
                StartCoroutine("WaitForAI");
            }
            else
            {
                // The vibration preference defaults to 0 when unset, so the phone vibrates on the
                // player's turn unless the setting has been changed.
                if (PlayerPrefs.GetInt("GameVibration") == 0)
                {
                    Handheld.Vibrate();
                }

                // IsThereAnyActionAvailable fills m_recommendedCards, which the tooltip block
                // below reads, so it must run first.
                UpdatePlayButtonState();
                IsThereAnyActionAvailable();
            }
        }
        else
        {
            TurnOffAllButton();
        }


        // Runs only on the local, manual turn outside the first play. With no recommendation the
        // pass tip shows. A joker as the first recommended card gives the joker tip, and a
        // special-round pair of 2s gives the bomb tip. Otherwise the tip follows CurrentCardPlay;
        // sizes other than 1, 2, 3 and 5 show none.
        if ((!IsAutoMode) &&
            CurrentTurn == 0 &&
            !FirstTurn)
        {
            if (m_recommendedCards.Count == 0)
            {
                GameTips.Instance.gameTipsShow(true);
                GameTips.Instance.setTipsMessage(
                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_PASS_TITLE"),
                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_PASS_CONTENT")
                    );
            }
            else
            {
                if (CapsaUtilities.GetCardSuit(m_recommendedCards[0].CardCode) == 4)
                {
                    GameTips.Instance.gameTipsShow(true);
                    GameTips.Instance.setTipsMessage(
                        StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_JOKER_TITLE"),
                        StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_JOKER_CONTENT")
                        );
                }
                else
                {
                    if (roundSpec && m_recommendedCards.Count == 2 &&
                        m_recommendedCards[0].CardCode.Substring(1).Equals("2") &&
                        m_recommendedCards[1].CardCode.Substring(1).Equals("2"))
                    {
                        GameTips.Instance.gameTipsShow(true);
                        GameTips.Instance.setTipsMessage(
                            StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_BOMB_TITLE"),
                            StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_BOMB_CONTENT")
                            );
                    }
                    else
                    {

                        switch (CurrentCardPlay)
                        {
                            case 1:
                                GameTips.Instance.gameTipsShow(true);
                                GameTips.Instance.setTipsMessage(
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_SINGLE_CARD_TITLE"),
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_SINGLE_CARD_CONTENT")
                                    );
                                break;
                            case 2:
                                GameTips.Instance.gameTipsShow(true);
                                GameTips.Instance.setTipsMessage(
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_PAIR_CARD_TITLE"),
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_PAIR_CARD_CONTENT")
                                    );
                                break;
                            case 3:
                                GameTips.Instance.gameTipsShow(true);
                                GameTips.Instance.setTipsMessage(
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_TRIPLE_CARD_TITLE"),
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_TRIPLE_CARD_CONTENT")
                                    );
                                break;
                            case 5:
                                GameTips.Instance.gameTipsShow(true);
                                GameTips.Instance.setTipsMessage(
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_COMBO_CARD_TITLE"),
                                    StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_COMBO_CARD_CONTENT")
                                    );
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls every 0.05 seconds, computing the remaining time from Time.time so frame rate does not
    /// matter. For example, with a 15-second turn after 3.6 seconds the fill is 11.4 / 15 = 0.76.
    /// When time runs out, only seat 0 passes here.
    /// </summary>
    IEnumerator ActivateTurnTimer(int playerIndex)
    {
        float startTime = Time.time;
        float endTime = startTime + TURN_TIME;
        bool sound = false;

        while (Time.time < endTime)
        {
            m_turnTimer = endTime - Time.time;
            Players[playerIndex].TimerObject.fillAmount = m_turnTimer / TURN_TIME;
            // Plays the countdown sound once, during the second in which between 4 and 5 seconds
            // remain.
            if (playerIndex == 0 && Mathf.FloorToInt(m_turnTimer) == 4 && !sound)
            {
                sound = true;
                SoundManager.instance.Play(SoundManager.Channel.SFX, "Time CountDown");
            }
            yield return new WaitForSeconds(0.05f);
        }

        // Calling Pass rather than Pass_Click applies the pass on screen but does not send a
        // PASS_TURN request.
        if (playerIndex == 0)
        {
            Pass(playerIndex);
        }
    }

	/// <summary>
	/// Starts a new trick. It clears the special-round flag and returns to first-turn rules,
	/// refills the active players, and clears played cards and the table (keeping any "J99" joker).
	/// It then starts the given seat's turn.
	/// </summary>
	public void NewRound (int playerIndex, float timer)
	{        
        roundSpec = false;
			
        FirstTurn = true;

        m_activePlayers.Clear();        
        
        for (int i = 0; i < 4; i++)
        {
            if (!Players[i].IsEmpty && !Players[i].IsWaiting)
            {
                m_activePlayers.Add(Players[i]);
            }

            Players[i].PlayedCard.Clear();
            JokerEff[i].SetActive(false);
        }
        ClearTable();
        
        // FirstTurn is already true when NewTurn runs, so NewTurn skips its tooltips; the
        // round-first tip below shows instead on the local manual turn.
        NewTurn(playerIndex, timer);

        if ((!IsAutoMode) &&
            CurrentTurn == 0 &&
            FirstTurn)
        {
            GameTips.Instance.gameTipsShow(true);
            GameTips.Instance.setTipsMessage(
                StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_ROUND_FIRST_TITLE"),
                StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_ROUND_FIRST_CONTENT")
                );
        }
	}

	/// <summary>
	/// Destroys every table card except children named "J99", then hides pass labels for all seats
	/// except those marked waiting.
	/// </summary>
	public void ClearTable ()
	{
        for (int i = 0; i < 4; i++)
        {
            for (int j = Players[i].Table.transform.childCount - 1; j >= 0; j--)
            {
                if (Players[i].Table.transform.GetChild(j).name.Equals("J99") == true)
                {
                    continue;

                }
                Destroy(Players[i].Table.transform.GetChild(j).gameObject);
            }
            if (!Players[i].IsWaiting)
            {
                Players[i].PassObject.SetActive(false);
            }

        }
	}

    /// <summary>
    /// Waits until the local hand has been sorted once (SortCardObject sets IsPlaying). It then
    /// delays so the auto play does not happen instantly. In a normal room it waits 3 seconds when
    /// at least 7 seconds remain; in a speed room, 2 seconds when at least 4 remain.
    /// </summary>
    public IEnumerator WaitForAI()
    {
        while (!IsPlaying)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (!SpeedRoom)
        {
            if (m_turnTimer >= NORMAL_SPEED_AUTOPASS_TIME)
            {
                yield return new WaitForSeconds(3f);
            }
        }
        else
        {
            if (m_turnTimer >= FAST_SPEED_AUTOPASS_TIME)
            {
                yield return new WaitForSeconds(2f);
            }
        }

        // CurrentTurn is read after the waits, so the auto player acts for whichever seat holds
        // the turn at that moment.
        RunAI(CurrentTurn, true);
    }

    /// <summary>
    /// Chooses a play for a seat. With playTheCards true it schedules PlayCardsByAI (or a pass);
    /// with false it only fills m_recommendedCards for hints and button state. Below 0.5 seconds
    /// left it does neither, which leaves the recommendation empty.
    /// </summary>
    void RunAI(int playerIndex, bool playTheCards)
    {
        // For seat 0 the latch lets only the first playing call per turn through;
        // recommendation-only calls are never blocked.
        if (playerIndex == 0 && playTheCards)
        {
            if (!m_isAIAlreadyAct)
            {
                m_isAIAlreadyAct = true;
            }
            else
            {
                return;
            }
        }

        float aiDelay = 0f;

        if (m_turnTimer < 0.5f)
        {
            return;
        }

        // Combo lists are rebuilt here only for seat 0; other seats use whatever lists they
        // already hold.
        if (playerIndex == 0)
        {
            UpdateComboDictionary(playerIndex, Players[playerIndex].HandCardObject);
        }

        // On a free lead the strongest kind present is played first: royal flush, straight flush,
        // four of a kind, full house, flush, straight, then lowest triple, then lowest pair. The
        // first entry of that kind's list is used.
        if (FirstTurn)
        {
            List<CardObject> currentPair = CapsaUtilities.GetLowestPairCard(Players[playerIndex].HandCardObject, new List<int>() { -1 });
            List<CardObject> currentTriple = CapsaUtilities.GetLowestTripleCard(Players[playerIndex].HandCardObject, new List<int>() { -1 });

            if (Players[playerIndex].RoyalFlushDictionary != null)
            {
                if (playTheCards)
                {
                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(Players[playerIndex].RoyalFlushDictionary[0]);
                    });
                }
                else
                {
                    m_recommendedCards = Players[playerIndex].RoyalFlushDictionary[0];
                }
            }
            else if (Players[playerIndex].StraightFlushDictionary != null)
            {
                if (playTheCards)
                {
                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(Players[playerIndex].StraightFlushDictionary[0]);
                    });
                }
                else
                {
                    m_recommendedCards = Players[playerIndex].StraightFlushDictionary[0];
                }
            }
            else if (Players[playerIndex].FourOfAKindDictionary != null)
            {
                if (playTheCards)
                {
                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(Players[playerIndex].FourOfAKindDictionary[0]);
                    });
                }
                else
                {
                    m_recommendedCards = Players[playerIndex].FourOfAKindDictionary[0];
                }
            }
            else if (Players[playerIndex].FullHouseDictionary != null)
            {
                if (playTheCards)
                {
                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(Players[playerIndex].FullHouseDictionary[0]);
                    });
                }
                else
                {
                    m_recommendedCards = Players[playerIndex].FullHouseDictionary[0];
                }
            }
            else if (Players[playerIndex].FlushDictionary != null)
            {
                if (playTheCards)
                {
                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(Players[playerIndex].FlushDictionary[0]);
                    });
                }
                else
                {
                    m_recommendedCards = Players[playerIndex].FlushDictionary[0];
                }
            }
            else if (Players[playerIndex].StraightDictionary != null)
            {
                if (playTheCards)
                {
                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(Players[playerIndex].StraightDictionary[0]);
                    });
                }
                else
                {
                    m_recommendedCards = Players[playerIndex].StraightDictionary[0];
                }
            }
            else if (currentTriple != null)
            {
                if (playTheCards)
                {
                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(currentTriple);
                    });
                }
                else
                {
                    m_recommendedCards = currentTriple;
                }
            }
            else if (currentPair != null)
            {
                if (playTheCards)
                {

                    CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                    {
                        PlayCardsByAI(currentPair);
                    });
                }
                else
                {
                    m_recommendedCards = currentPair;
                }
            }
            else
            {
                // With no combination to lead, the seat leads its highest single if any other
                // active player holds two cards or fewer, and its lowest single otherwise.
                bool someoneAlreadyCloseToWin = false;

                for (int i = 0; i < m_activePlayers.Count; i++)
                {
                    if (m_activePlayers[i] == Players[playerIndex])
                    {
                        continue;
                    }

                    if (m_activePlayers[i].HandCardObject.Count <= 2)
                    {
                        someoneAlreadyCloseToWin = true;
                        break;
                    }
                }
                
                // Sorting reorders the live hand list so index 0 is the lowest card and the last
                // index the highest; the cards on screen are not moved here.
                Players[playerIndex].HandCardObject.Sort(new ValueCardOrder());
                if (someoneAlreadyCloseToWin)
                {
                    if (playTheCards)
                    {
                        CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                        {
                            PlayCardsByAI(new List<CardObject>() { Players[playerIndex].HandCardObject[Players[playerIndex].HandCardObject.Count - 1] });
                        });
                    }
                    else
                    {
                        // This branch appends instead of assigning, so it relies on the caller
                        // having emptied m_recommendedCards first.
                        m_recommendedCards.Add(Players[playerIndex].HandCardObject[Players[playerIndex].HandCardObject.Count - 1]);
                    }
                }
                else
                {
                    if (playTheCards)
                    {
                        CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                        {
                            PlayCardsByAI(new List<CardObject>() { Players[playerIndex].HandCardObject[0] });
                        });
                    }
                    else
                    {
                        m_recommendedCards.Add(Players[playerIndex].HandCardObject[0]);
                    }
                }
            }
        }
        else if (CurrentCardPlay == 5)
        {
            // Answering a five-card play: in a special round a pair of 2s takes priority. Then
            // only the first kind present among straight flush, four of a kind, full house, flush
            // and straight is searched for a set that at least matches the last play. If none
            // does, the joker or a pass follows.
            if (roundSpec)
            {
                Players[playerIndex].HandCardObject.Sort(new ValueCardOrder());

                // At least two cards are needed before reading the top two. A joker in the top slot
                // is skipped only when a card lies below the two; with exactly two cards the joker
                // stays in the pair, which is then no pair of 2s.
                if (Players[playerIndex].HandCardObject.Count >= 2)
                {
                    int curNo = Players[playerIndex].HandCardObject.Count - 2;
                    List<CardObject> currentSingle = new List<CardObject>();

                    if (Players[playerIndex].HandCardObject[Players[playerIndex].HandCardObject.Count - 1].CardCode.Substring(0, 1).Equals("J") && curNo > 0)
                    {
                        curNo--;
                    }

                    currentSingle.Add(Players[playerIndex].HandCardObject[curNo + 1]);
                    currentSingle.Add(Players[playerIndex].HandCardObject[curNo]);

                    // Only the character after the first in each code is compared, so the pair
                    // counts as 2s whatever its first characters are.
                    if (currentSingle[0].CardCode.Substring(1, 1).ToUpper().Equals("2") &&
                        currentSingle[1].CardCode.Substring(1, 1).ToUpper().Equals("2"))
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(currentSingle);
                            });
                        }
                        else
                        {
                            m_recommendedCards = currentSingle;
                        }

                        return;
                    }
                }
            }

            if (Players[playerIndex].StraightFlushDictionary != null)
            {
                for (int i = 0; i < Players[playerIndex].StraightFlushDictionary.Count; i++)
                {
                    // CompareCards at 0 or above means the candidate at least matches the last
                    // play on the table, taken from Players[LastTurn].
                    if (CapsaUtilities.CompareCards(Players[playerIndex].StraightFlushDictionary[i], Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(Players[playerIndex].StraightFlushDictionary[i]);
                            });
                        }
                        else
                        {
                            m_recommendedCards = Players[playerIndex].StraightFlushDictionary[i];
                        }
                        return;
                    }
                }
            }
            else if (Players[playerIndex].FourOfAKindDictionary != null)
            {
                for (int i = 0; i < Players[playerIndex].FourOfAKindDictionary.Count; i++)
                {
                    if (CapsaUtilities.CompareCards(Players[playerIndex].FourOfAKindDictionary[i], Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(Players[playerIndex].FourOfAKindDictionary[i]);
                            });
                        }
                        else
                        {
                            m_recommendedCards = Players[playerIndex].FourOfAKindDictionary[i];
                        }
                        return;
                    }
                }
            }
            else if (Players[playerIndex].FullHouseDictionary != null)
            {
                for (int i = 0; i < Players[playerIndex].FullHouseDictionary.Count; i++)
                {
                    if (CapsaUtilities.CompareCards(Players[playerIndex].FullHouseDictionary[i], Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(Players[playerIndex].FullHouseDictionary[i]);
                            });
                        }
                        else
                        {
                            m_recommendedCards = Players[playerIndex].FullHouseDictionary[i];
                        }
                        return;
                    }
                }
            }
            else if (Players[playerIndex].FlushDictionary != null)
            {
                for (int i = 0; i < Players[playerIndex].FlushDictionary.Count; i++)
                {
                    if (CapsaUtilities.CompareCards(Players[playerIndex].FlushDictionary[i], Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(Players[playerIndex].FlushDictionary[i]);
                            });
                        }
                        else
                        {
                            m_recommendedCards = Players[playerIndex].FlushDictionary[i];
                        }
                        return;
                    }
                }
            }
            else if (Players[playerIndex].StraightDictionary != null)
            {
                for (int i = 0; i < Players[playerIndex].StraightDictionary.Count; i++)
                {
                    if (CapsaUtilities.CompareCards(Players[playerIndex].StraightDictionary[i], Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(Players[playerIndex].StraightDictionary[i]);
                            });
                        }
                        else
                        {
                            m_recommendedCards = Players[playerIndex].StraightDictionary[i];
                        }
                        return;
                    }
                }
            }
            jokernPassCheck(aiDelay, playerIndex, playTheCards);            
        }
        else if (CurrentCardPlay == 3)
        {

            // Tries triples from lowest upward. A triple that cannot beat the last play has its
            // value added to the exception list, so the next call returns the next triple. For
            // example, holding 4s and 9s against a played triple of 7s, the 4s fail and the 9s are
            // chosen.
            List<int> tripleExceptions = new List<int>() { -1 };
            List<CardObject> currentTriple = CapsaUtilities.GetLowestTripleCard(Players[playerIndex].HandCardObject, tripleExceptions);

            if (currentTriple != null)
            {
                while (currentTriple != null)
                {
                    if (CapsaUtilities.CompareCards(currentTriple, Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(currentTriple);
                            });
                        }
                        else
                        {
                            m_recommendedCards = currentTriple;
                        }

                        return;
                    }

                    tripleExceptions.Add(CapsaUtilities.GetCardValue(currentTriple[0].CardCode));
                    currentTriple = CapsaUtilities.GetLowestTripleCard(Players[playerIndex].HandCardObject, tripleExceptions);
                }
            }

            jokernPassCheck(aiDelay, playerIndex, playTheCards);
        }
        else if (CurrentCardPlay == 2)
        {
            // Same climb as for triples but over pairs, adding each failing pair's value to the
            // exceptions until one beats the last play or none are left.
            List<int> pairExceptions = new List<int>() { -1 };
            List<CardObject> currentPair = CapsaUtilities.GetLowestPairCard(Players[playerIndex].HandCardObject, pairExceptions);

            if (currentPair != null)
            {
                while (currentPair != null)
                {
                    if (CapsaUtilities.CompareCards(currentPair, Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(currentPair);
                            });
                        }
                        else
                        {
                            m_recommendedCards = currentPair;
                        }
                        return;
                    }

                    pairExceptions.Add(CapsaUtilities.GetCardValue(currentPair[0].CardCode));
                    currentPair = CapsaUtilities.GetLowestPairCard(Players[playerIndex].HandCardObject, pairExceptions);
                }
            }

            jokernPassCheck(aiDelay, playerIndex, playTheCards);            
        }
        else
        {
            // For singles: if another active player is down to two cards or fewer, only the
            // highest single is tried. Otherwise the hand is scanned from lowest upward and the
            // first card that beats the last play is used.
            bool someoneAlreadyCloseToWin = false;

            for (int i = 0; i < m_activePlayers.Count; i++)
            {
                if (m_activePlayers[i] == Players[playerIndex])
                {
                    continue;
                }

                if (m_activePlayers[i].HandCardObject.Count <= 2)
                {
                    someoneAlreadyCloseToWin = true;
                    break;
                }
            }

            Players[playerIndex].HandCardObject.Sort(new ValueCardOrder());
            if (someoneAlreadyCloseToWin)
            {
                List<CardObject> currentSingle = new List<CardObject> { Players[playerIndex].HandCardObject[Players[playerIndex].HandCardObject.Count - 1] };

                if (CapsaUtilities.CompareCards(currentSingle, Players[LastTurn].PlayedCard) >= 0)
                {
                    if (playTheCards)
                    {
                        CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                        {
                            PlayCardsByAI(currentSingle);
                        });
                    }
                    else
                    {
                        m_recommendedCards = currentSingle;
                    }
                }
                else
                {
                    jokernPassCheck(aiDelay, playerIndex, playTheCards);
                }
            }
            else
            {
                List<CardObject> currentSingle = new List<CardObject>();
                // The scan reuses one list, and the scheduled play captures that same list; the
                // loop returns right after scheduling, so the list is not changed again.
                for (int i = 0; i < Players[playerIndex].HandCardObject.Count; i++)
                {
                    currentSingle.Clear();
                    currentSingle.Add(Players[playerIndex].HandCardObject[i]);

                    if (CapsaUtilities.CompareCards(currentSingle, Players[LastTurn].PlayedCard) >= 0)
                    {
                        if (playTheCards)
                        {
                            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                            {
                                PlayCardsByAI(currentSingle);
                            });
                        }
                        else
                        {
                            m_recommendedCards = currentSingle;
                        }

                        return;
                    }
                }

                jokernPassCheck(aiDelay, playerIndex, playTheCards);
            }
        }
    }

    /// <summary>
    /// Fallback when nothing beats the table. Outside tournaments, the first card of suit 4 in hand
    /// is played or recommended. Otherwise the seat passes when playing; when only recommending,
    /// the result is left empty.
    /// </summary>
    private void jokernPassCheck(float aiDelay, int playerIndex, bool playTheCards ) {

        if (ServerManager.Instance.tournamentRoom == false)
        {
            for (int i = 0; i < Players[playerIndex].HandCardObject.Count; i++)
            {
                if (CapsaUtilities.GetCardSuit(Players[playerIndex].HandCardObject[i].CardCode) == 4)
                {
                    List<CardObject> currentSingle = new List<CardObject>();
                    currentSingle.Add(Players[playerIndex].HandCardObject[i]);

                    if (playTheCards)
                    {
                        CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
                        {
                            PlayCardsByAI(currentSingle);
                        });
                    }
                    else
                    {
                        m_recommendedCards = currentSingle;
                    }

                    return;
                }
            }
        }

        if (playTheCards)
        {
            CapsaUtilities.CallDelayedMethod(aiDelay, delegate ()
            {
                PassByAI();
            });
        }
    }

    /// <summary>
    /// Resets the hint and pass text colours and recomputes the recommendation for seat 0. If
    /// something is playable, the pass button shows its warning light. If not, the normal pass
    /// light shows and the auto-pass countdown starts unless its text is already visible.
    /// </summary>
    void IsThereAnyActionAvailable()
    {
        HintButtonText.color = new Color32(255, 255, 255, 255);
        PassButtonText.color = new Color32(255, 255, 255, 255);

        m_recommendedCards.Clear();
        RunAI(0, false);

        if (m_recommendedCards.Count > 0)
        {
            PassButtonWarningLight.SetActive(true);
            PassButtonLight.SetActive(false);
        }
        else
        {
            PassButtonWarningLight.SetActive(false);
            PassButtonLight.SetActive(true);
            if (!AutoPassNotificationText.gameObject.activeInHierarchy)
            {
                StartCoroutine("AutoPass");
            }
        }
    }

    /// <summary>
    /// Shows a whole-second countdown from 7 seconds (or 4 in speed rooms), updating the text each
    /// second. It then hides the text and tries to pass through Pass_Click, which does nothing if
    /// the player already acted or auto mode is on.
    /// </summary>
    IEnumerator AutoPass()
    {
        {
            if (!SpeedRoom)
            {
                m_notificationTimer = NORMAL_SPEED_AUTOPASS_TIME;
            }
            else
            {
                m_notificationTimer = FAST_SPEED_AUTOPASS_TIME;
            }

            AutoPassNotificationText.gameObject.SetActive(true);

            while (m_notificationTimer > 0f)
            {
                AutoPassNotificationText.text = string.Format(StringDataManager.GetString("NOTIFICATION", "AUTO_PASS_TIMER"), m_notificationTimer);
                m_notificationTimer--;

                yield return new WaitForSeconds(1f);
            }

            AutoPassNotificationText.gameObject.SetActive(false);

            Pass_Click();
        }
    }

    /// <summary>
    /// Records, for each group button, the codes of the local cards carrying its group number, plus
    /// the codes of the picked cards. LoadGroupInformation can then restore groups and picks onto
    /// newly created card objects.
    /// </summary>
    public void SaveGroupInformation()
    {

        for (int i = 0; i < m_groupButtons.Length; i++)
        {
            m_groupButtons[i].CardCode.Clear();
        }

        List<CardObject> currentCards = Players[0].HandCardObject;

        for (int i = 0; i < currentCards.Count; i++)
        {
            if (currentCards[i].GroupIndex > 0)
            {
                m_groupButtons[currentCards[i].GroupIndex - 1].CardCode.Add(currentCards[i].CardCode);
            }
        }

        PickedCardCode.Clear(); // 2016 06 17 선택했던 카드 정보 저장
        for (int i = 0; i < PickedCards.Count; i++)
        {
            PickedCardCode.Add(PickedCards[i].CardCode);
        }
    }
    /// <summary>
    /// Restores saved groups onto the current hand by card code. A group is restored only if every
    /// saved code is still in hand; otherwise that button is reset. For example, a saved group of
    /// three with one card since played finds two matches and is dropped.
    /// </summary>
    public void LoadGroupInformation()
    {
        List<CardObject> currentCards = Players[0].HandCardObject;

        for (int i = 0; i < m_groupButtons.Length; i++)
        {
            if (m_groupButtons[i].CardCode.Count > 0)
            {
                List<CardObject> cardsToGroup = new List<CardObject>();

                for (int j = 0; j < currentCards.Count; j++)
                {
                    if (m_groupButtons[i].CardCode.Contains(currentCards[j].CardCode))
                    {
                        cardsToGroup.Add(currentCards[j]);
                    }
                }

                if (cardsToGroup.Count == m_groupButtons[i].CardCode.Count)
                {
                    for (int j = 0; j < cardsToGroup.Count; j++)
                    {
                        cardsToGroup[j].GroupIndex = m_groupButtons[i].GroupIndex;
                        cardsToGroup[j].CachedRectTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    }
                }
                else
                {
                    m_groupButtons[i].ResetState();
                }
            }
        }

        // The hand is re-sorted before picks are restored, so the sort lays cards out without any
        // picks in place.
        SortCardObject(0, false);

        PickedCards.Clear();// 2016 06 17 선택했던 카드 정보 초기화 
        for (int i = 0; i < currentCards.Count; i++)
        {

            // PickCard is called on each card whose code was picked before the save, which adds it
            // to the new pick.
            if (PickedCardCode.Contains(currentCards[i].CardCode))
            {
                currentCards[i].PickCard(false);
            }
        }
        // Refreshes the group button and play button for the restored pick.
        CheckGroupAction();
    }

    /// <summary>
    /// Clears all six buttons, returns every grouped card to GroupIndex 0 at full scale, and calls
    /// PickCard on each picked card to release it.
    /// </summary>
    public void UngroupAll()
    {
        for (int i = 0; i < m_groupButtons.Length; i++)
        {
            m_groupButtons[i].ResetState();
        }

        for (int i = 0; i < Players[0].HandCardObject.Count; i++)
        {
            if (Players[0].HandCardObject[i].GroupIndex > 0)
            {
                Players[0].HandCardObject[i].GroupIndex = 0;
                Players[0].HandCardObject[i].CachedRectTransform.localScale = new Vector3(1f, 1f, 1f);
            }
            if (Players[0].HandCardObject[i].IsPicked)
            {
                Players[0].HandCardObject[i].PickCard(false);
            }
        }
    }

    /// <summary>
    /// groupIndex is the one-based card group number; the matching button sits at groupIndex - 1.
    /// </summary>
    public void Ungroup(int groupIndex)
    {
        m_groupButtons[groupIndex - 1].ResetState();

        for (int i = 0; i < Players[0].HandCardObject.Count; i++)
        {
            if (Players[0].HandCardObject[i].GroupIndex == groupIndex)
            {
                Players[0].HandCardObject[i].GroupIndex = 0;
                Players[0].HandCardObject[i].CachedRectTransform.localScale = new Vector3(1f, 1f, 1f);
                Players[0].HandCardObject[i].Glow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the zero-based index of the first free group button, or -1 when all six are in use.
    /// </summary>
    int GetAvailableGroupIndex()
    {
        for (int i = 0; i < m_groupButtons.Length; i++)
        {
            if (m_groupButtons[i].IsAvailable)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Rebuilds seat 0's combo lists from the whole hand and resets the combo cursors and the
    /// special-pick cycle. It then shows each combo button only when its list is not null. For
    /// example, a hand with four of a kind and a straight flush gets specialMaxCount 2.
    /// </summary>
    void CheckHandCombo()
    {
        UpdateComboDictionary(0, Players[0].HandCardObject);
        m_triplePointer = 0;
        m_straightPointer = 0;
        m_flushPointer = 0;
        m_fullHousePointer = 0;
        m_fourOfAKindPointer = 0;
        m_straightFlushPointer = 0;
        m_royalFlushPointer = 0;

        royalFlusUse = false;
        straFlusUse = false;
        fourKindUse = false;
        specialMaxCount = 0;
        specialCount = 0;

        if (Players[0].TripleDictionary != null)
        {
            TripleButton.SetActive(true);
        }
        else
        {
            TripleButton.SetActive(false);
        }

        if (Players[0].StraightDictionary != null)
        {
            StraightButton.SetActive(true);
        }
        else
        {
            StraightButton.SetActive(false);
        }

        if (Players[0].FlushDictionary != null)
        {
            FlushButton.SetActive(true);
        }
        else
        {
            FlushButton.SetActive(false);
        }

        if (Players[0].FullHouseDictionary != null)
        {
            FullHouseButton.SetActive(true);
        }
        else
        {
            FullHouseButton.SetActive(false);
        }

        if (Players[0].FourOfAKindDictionary != null || Players[0].StraightFlushDictionary != null || Players[0].RoyalFlushDictionary != null)
        {
            SpecialButton.SetActive(true);

            if (Players[0].FourOfAKindDictionary != null)
            {
                specialMaxCount++;
            }

            if (Players[0].StraightFlushDictionary != null)
            {
                specialMaxCount++;
            }

            if (Players[0].RoyalFlushDictionary != null)
            {
                specialMaxCount++;
            }
        }
        else
        {
            SpecialButton.SetActive(false);
        }
    }

    /// <summary>
    /// A null list means the hand has none of that kind; the callers in this class pass the seat's
    /// whole hand.
    /// </summary>
    void UpdateComboDictionary(int playerIndex, List<CardObject> ungroupedHandCards)
    {
        Players[playerIndex].TripleDictionary = CapsaUtilities.GetTripleList(ungroupedHandCards);
        Players[playerIndex].StraightDictionary = CapsaUtilities.GetStraightList(ungroupedHandCards);
        Players[playerIndex].FlushDictionary = CapsaUtilities.GetFlushList(ungroupedHandCards);
        Players[playerIndex].FullHouseDictionary = CapsaUtilities.GetFullHouses(ungroupedHandCards, true);
        Players[playerIndex].FourOfAKindDictionary = CapsaUtilities.GetFourOfAKindList(ungroupedHandCards);
        Players[playerIndex].StraightFlushDictionary = CapsaUtilities.GetStraightFlushList(ungroupedHandCards);
        Players[playerIndex].RoyalFlushDictionary = CapsaUtilities.GetRoyalFlushList(ungroupedHandCards);
    }

    /// <summary>
    /// Refreshes the cached playability and shows the play button lit (white) or dimmed (grey 155).
    /// </summary>
    void UpdatePlayButtonState()
    {
        if (IsPickedCardsPlayable())
        {
            PlayButtonText.color = new Color32(255, 255, 255, 255);
            PlayButtonLight.SetActive(true);

        }
        else
        {
            PlayButtonText.color = new Color32(155, 155, 155, 255);
            PlayButtonLight.SetActive(false);
        }
    }

    /// <summary>
    /// Dims all three action buttons and turns off the play and both pass lights; used whenever it
    /// is not the local player's manual turn to act.
    /// </summary>
    public void TurnOffAllButton()
    {
        PlayButtonText.color = new Color32(155, 155, 155, 255);
        PassButtonText.color = new Color32(155, 155, 155, 255);
        HintButtonText.color = new Color32(155, 155, 155, 255);

        PlayButtonLight.SetActive(false);
        PassButtonWarningLight.SetActive(false);
        PassButtonLight.SetActive(false);
    }

    /// <summary>
    /// Gives every grouped local card its own card-sized glow (135 by 185) and hides the glow on
    /// ungrouped cards.
    /// </summary>
    public void ShowIndividualCardGlow()
    {
        for (int i = 0; i < Players[0].HandCardObject.Count; i++)
        {
            if (Players[0].HandCardObject[i].GroupIndex > 0)
            {
                Players[0].HandCardObject[i].Glow.SetActive(true);
                Players[0].HandCardObject[i].Glow.GetComponent<RectTransform>().sizeDelta = new Vector2(135, 185);
            }
            else
            {
                Players[0].HandCardObject[i].Glow.SetActive(false);
            }
        }
    }

    //Determine the glow width to be group by group
    public void ShowGroupCardGlow()
    {
        // Sorting by GroupedCardOrder first lets the loop treat each change of GroupIndex as the
        // start of a group. Only that first card's glow is shown, stretched to cover the whole
        // group.
        Players[0].HandCardObject.Sort(new GroupedCardOrder());

        int index = 0;
        float adjust = 0f;

		// The per-card stretch is 57.5 plus an aspect-ratio amount plus 6.25 for each card below
		// 13, counting no further than 7 cards. For example, a 13-card hand with no extra amount
		// and a 3-card group gives 135 + 57.5 × 2 = 250 wide.
		if (CapsaUtilities.GetAspectRatio () == AspectRatio.SixteenNine)
			adjust = 27.5f;
		else if (CapsaUtilities.GetAspectRatio () == AspectRatio.ThreeTwo)
			adjust = 8.5f;

        for (int i = 0; i < Players[0].HandCardObject.Count; i++)
        {
            if (Players[0].HandCardObject[i].GroupIndex > 0)
            {
                if (Players[0].HandCardObject[i].GroupIndex != index)
                {
                    index = Players[0].HandCardObject[i].GroupIndex;
					Players[ 0 ].HandCardObject[i].Glow.SetActive( true );

					Players[0].HandCardObject[i].Glow.GetComponent<RectTransform>().sizeDelta = new Vector2(135 + (57.5f + adjust + ((13-Mathf.Max(7, Players[0].HandCardObject.Count)) * 6.25f)) * (m_groupButtons[index - 1].NumberOfCards - 1), 185);
                }
                else
                {
                    Players[0].HandCardObject[i].Glow.SetActive(false);
                }
            }
            else
            {
                Players[0].HandCardObject[i].Glow.SetActive(false);
            }            
        }
    }

    /// <summary>
    /// Decides which group button to show for the current pick and where, centred under the picked
    /// cards. It switches to regroup mode when the pick mixes groups or takes part of a group. It
    /// then refreshes the play button. In auto mode it does nothing.
    /// </summary>
    public void CheckGroupAction()
    {
        if (IsAutoMode)
        {
            return;
        }

        float buttonPosition = 0f;
        int totalCards = 0;
        bool groupNotFound = false;
        bool sameGroup = false;

        // buttonPosition sums the picked cards' x values so the button lands at their average;
        // cards picked at x -100 and -54 put it at -77.
        for (int i = 0; i < PickedCards.Count; i++)
        {
            buttonPosition += PickedCards[i].CachedRectTransform.localPosition.x;
            totalCards++;

            if (PickedCards[i].GroupIndex > 0)
            {
                sameGroup = true;
                m_currentGroupIndex = PickedCards[i].GroupIndex - 1;
                // A pick that holds only some cards of a group, or cards from more than one group
                // index, is treated as a regroup request.
                if (PickedCards.Count != m_groupButtons[PickedCards[i].GroupIndex - 1].NumberOfCards && m_groupButtons[PickedCards[i].GroupIndex - 1].NumberOfCards > 0)
                {
                    groupNotFound = true;
                }
            }
            else
            {
                m_currentGroupIndex = GetAvailableGroupIndex();
            }

            if (PickedCards[i].GroupIndex != PickedCards[0].GroupIndex)
            {
                groupNotFound = true;
            }
        }

        // With two or more cards picked: mixed picks show the Group face on a visible button, or
        // else on the current button. A consistent pick of ungrouped cards offers Group, and a
        // whole existing group offers Ungroup.
        if (totalCards > 1)
        {
            if (groupNotFound)
            {
                RegroupMode = true;
                ShowIndividualCardGlow();

                bool anotherGroupExist = true;

                // Only the first visible button is switched to its Group face, and then the
                // current-button placement below is skipped.
                for (int i = 0; i < m_groupButtons.Length; i++)
                {
                    if (m_groupButtons[i].gameObject.activeInHierarchy)
                    {
                        if (m_groupButtons[i].UngroupImage.activeInHierarchy)
                        {
                            m_groupButtons[i].UngroupImage.SetActive(false);
                            m_groupButtons[i].GroupImage.SetActive(true);
                        }
                        anotherGroupExist = false;
                        break;
                    }
                }

                if (anotherGroupExist)
                {
                    m_groupButtons[m_currentGroupIndex].gameObject.SetActive(true);
                    m_groupButtons[m_currentGroupIndex].UngroupImage.SetActive(false);
                    m_groupButtons[m_currentGroupIndex].GroupImage.SetActive(true);
                    m_groupButtons[m_currentGroupIndex].transform.localPosition = new Vector3(buttonPosition / totalCards, -65f, 0f);
                }
            }
            else
            {
                if (!sameGroup)
                {
                    m_groupButtons[m_currentGroupIndex].gameObject.SetActive(true);
                    m_groupButtons[m_currentGroupIndex].UngroupImage.SetActive(false);
                    m_groupButtons[m_currentGroupIndex].GroupImage.SetActive(true);
                    m_groupButtons[m_currentGroupIndex].transform.localPosition = new Vector3(buttonPosition / totalCards, -65f, 0f);
                }
                else
                {
                    m_groupButtons[m_currentGroupIndex].gameObject.SetActive(true);
                    m_groupButtons[m_currentGroupIndex].UngroupImage.SetActive(true);
                    m_groupButtons[m_currentGroupIndex].GroupImage.SetActive(false);
                    m_groupButtons[m_currentGroupIndex].transform.localPosition = new Vector3(buttonPosition / totalCards, -65f, 0f);
                }
            }
        }
        else
        {
            // With one or no card picked, no group button is shown.
            if (groupNotFound)
            {
                RegroupMode = true;
                ShowIndividualCardGlow();
            }

            for (int i = 0; i < m_groupButtons.Length; i++)
            {
                m_groupButtons[i].gameObject.SetActive(false);
            }
        }

        UpdatePlayButtonState();
    }

    /// <summary>
    /// Picks every card of a group. If the current pick starts with ungrouped cards it is cleared
    /// first. If it starts with another group, that group is passed through PickCard again, which
    /// releases it, so only one group stays picked.
    /// </summary>
    public void PickGroupedCards(int groupIndex)
    {
        if (PickedCards.Count > 0 && PickedCards[0].GroupIndex != groupIndex)
        {
            if (PickedCards[0].GroupIndex == 0)
            {
                ClearPick_Click(false);
            }
            else
            {
                PickGroupedCards(PickedCards[0].GroupIndex);
            }
        }
        for (int i = 0; i < Players[0].HandCardObject.Count; i++)
        {
            if (Players[0].HandCardObject[i].GroupIndex == groupIndex)
            {
                Players[0].HandCardObject[i].PickCard(false);
            }
        }

        CheckGroupAction();
    }

    /// <summary>
    /// Lays out a seat's hand left to right from index 0 and, for seat 0, regroups the order,
    /// redraws glows and refreshes combo buttons. The first call sets IsPlaying, which WaitForAI
    /// and the click handlers wait for.
    /// </summary>
    public void SortCardObject(int playerIndex, bool animate)
    {
        RegroupMode = false;
        if (playerIndex == 0)
        {
            Players[playerIndex].HandCardObject.Sort(new GroupedCardOrder());
        }

		int gap = 0;

		if (CapsaUtilities.GetAspectRatio () == AspectRatio.SixteenNine)
			gap = 22;
		else if (CapsaUtilities.GetAspectRatio () == AspectRatio.ThreeTwo)
			gap = 7;
		
		// The local step widens as the hand shrinks, by 5 per card below 13 and at most 30. For
		// example, on 16:9 a 10-card hand steps 46 + 22 + 15 = 83, starting at x -373 after
		// integer division.
		int cardGap = (CARD_GAP + gap + ((13-Mathf.Max(7, Players[playerIndex].HandCardObject.Count)) * 5));


		if (playerIndex != 0 ) {
            cardGap = 10;
        }
        // Each card keeps its current y, so only horizontal positions change.
        float startingPoint = ((Players[playerIndex].HandCardObject.Count - 1) * cardGap) / 2 * -1;
        for (int i = 0; i < Players[playerIndex].HandCardObject.Count; i++)
        {
            if (animate)
                Players[playerIndex].HandCardObject[i].CachedRectTransform.DOLocalMove(new Vector3(startingPoint + (i * cardGap), Players[playerIndex].HandCardObject[i].CachedRectTransform.localPosition.y, 0f), 0.1f);
            else
                Players[playerIndex].HandCardObject[i].CachedRectTransform.localPosition = new Vector3(startingPoint + (i * cardGap), Players[playerIndex].HandCardObject[i].CachedRectTransform.localPosition.y, 0f);
        }

        if (playerIndex == 0)
        {
            ShowGroupCardGlow();
        }

        // When animated, the sibling reordering waits 0.1 seconds, the same length as the move
        // tweens, so it reads final x positions.
        if (animate)
        {
            CapsaUtilities.CallDelayedMethod(0.1f, delegate ()
            {
                ChangeCardHirearchy(playerIndex);
            });

            SoundManager.instance.Play(SoundManager.Channel.SFX, "Auto Sort");
        }
        else
        {
            ChangeCardHirearchy(playerIndex);
        }

        if (playerIndex == 0) {
            CheckHandCombo();
        }

        // Setting IsPlaying here means play is considered under way from the first hand sort after
        // the deal.
        if (!IsPlaying) {
            IsPlaying = true;
        }

    }

    /// <summary>
    /// Destroys the seat's hand card objects and gives it a new empty list; other holders of the
    /// old list still see its old contents.
    /// </summary>
    public void DestroyCardObject(int playerIndex)
    {
        for (int i = Players[playerIndex].Hand.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(Players[playerIndex].Hand.transform.GetChild(i).gameObject);
        }

        Players[playerIndex].HandCardObject = new List<CardObject>();
    }

    /// <summary>
    /// Same as DestroyCardObject but for the table cards and the PlayedCard list.
    /// </summary>
    public void DestroyPlayedCardObject(int playerIndex)
    {
        for (int i = Players[playerIndex].Table.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(Players[playerIndex].Table.transform.GetChild(i).gameObject);
        }

        Players[playerIndex].PlayedCard = new List<CardObject>();
    }

    /// <summary>
    /// Swaps sibling indices between pairs of hand children based on their x positions, reading
    /// children by index again after each swap, so draw order depends on where the cards sit
    /// horizontally.
    /// </summary>
    void ChangeCardHirearchy(int playerIndex)
    {
        int handCount = Players[playerIndex].Hand.transform.childCount;

        //Sortting Child object
        for (int i = 0; i < handCount; i++)
        {
            for (int j = 0; j < handCount; j++)
            {
                if (i == j)
                {
                    continue;
                }

                Transform firstCard = Players[playerIndex].Hand.transform.GetChild(i);
                Transform secondCard = Players[playerIndex].Hand.transform.GetChild(j);

                if (firstCard.localPosition.x < secondCard.localPosition.x)
                {
                    int siblingIndex = secondCard.GetSiblingIndex();
                    secondCard.SetSiblingIndex(firstCard.GetSiblingIndex());
                    firstCard.SetSiblingIndex(siblingIndex);
                }
            }
        }
    }

    /// <summary>
    /// Toggles auto mode. Turning it on mid-game clears the pick, re-sorts and, on the local turn,
    /// schedules the auto player unless the player already acted. Turning it off on the local turn
    /// recomputes the recommendation and auto-pass.
    /// </summary>
    public void AutoPlay_Click(bool playSound)
    {
        GameTips.Instance.gameTipsShow(false);

        // Any pending auto play is cancelled before the latch check, so it is cancelled even when
        // the toggle is then refused.
        StopCoroutine("WaitForAI");
        if (m_isAIAlreadyAct)
        {
            return;
        }
        if (playSound)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Auto Play Button (1)");
        }
        IsAutoMode = !IsAutoMode;

        if (IsAutoMode)
        {
            if (IsPlaying)
            {
                ClearPick_Click(false);
                SortCardObject(0, false);
                if (CurrentTurn == 0)
                {
                    if (!m_alreadyAct)
                    {
                        StartCoroutine("WaitForAI");
                    }
                    TurnOffAllButton();
                }
            }

            AutoModeNotification.SetActive(true);
            AutoModeNotificationText.text = StringDataManager.GetString("NOTIFICATION", "AUTO_MODE_NOTIFICATION");
            AutoButtonText.color = new Color32(255, 216, 0, 255);

            AutoButtonGlow.SetActive(true);
            AutoButtonBG.SetActive(false);
        }
        else
        {
            AutoModeNotification.SetActive(false);
            AutoButtonText.color = new Color32(255, 255, 255, 255);

            AutoButtonGlow.SetActive(false);
            AutoButtonBG.SetActive(true);

            if (CurrentTurn == 0)
            {
                IsThereAnyActionAvailable();
            }
        }
    }

    /// <summary>
    /// Works only on the local manual turn while playing, and not after acting. It replaces the
    /// pick with RunAI's recommendation and refreshes group and play buttons. The sound tells
    /// whether anything was found.
    /// </summary>
    public void Hint_Click()
    {
        if (m_alreadyAct)
        {
            return;
        }

        if (CurrentTurn == 0 && !IsAutoMode && IsPlaying)
        {
            m_recommendedCards.Clear();
            ClearPick_Click(false);

            RunAI(CurrentTurn, false);

            for (int i = 0; i < m_recommendedCards.Count; i++)
            {
                m_recommendedCards[i].PickCard(false);
            }

            CheckGroupAction();

            if (m_recommendedCards.Count > 0)
            {
                SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");
            }
            else
            {
                SoundManager.instance.Play(SoundManager.Channel.SFX, "Hint Button (3)");
            }
        }
    }

    /// <summary>
    /// Each press picks the next triple, wrapping with modulo. For example, with three triples the
    /// cursor goes 0, 1, 2, 0. The straight, flush and full house handlers below cycle the same
    /// way.
    /// </summary>
    public void TriplePick_Click()
    {
        if (IsAutoMode || !IsPlaying)
        {
            return;
        }
        if (Players[0].TripleDictionary != null)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");

            ClearPick_Click(false);

            List<CardObject> Triple = Players[0].TripleDictionary[m_triplePointer];
            m_triplePointer = (m_triplePointer + 1) % Players[0].TripleDictionary.Count;
            for (int i = 0; i < Triple.Count; i++)
            {
                Triple[i].PickCard(false);
            }

            CheckGroupAction();
        }
    }

    public void StraightPick_Click()
    {
        if (IsAutoMode || !IsPlaying)
        {
            return;
        }
        if (Players[0].StraightDictionary != null)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");

            ClearPick_Click(false);

            List<CardObject> Straight = Players[0].StraightDictionary[m_straightPointer];
            m_straightPointer = (m_straightPointer + 1) % Players[0].StraightDictionary.Count;
            for (int i = 0; i < Straight.Count; i++)
            {
                Straight[i].PickCard(false);
            }

            CheckGroupAction();
        }
    }

    public void FlushPick_Click()
    {
        if (IsAutoMode || !IsPlaying)
        {
            return;
        }
        if (Players[0].FlushDictionary != null)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");

            ClearPick_Click(false);

            List<CardObject> Flush = Players[0].FlushDictionary[m_flushPointer];
            m_flushPointer = (m_flushPointer + 1) % Players[0].FlushDictionary.Count;
            for (int i = 0; i < Flush.Count; i++)
            {
                Flush[i].PickCard(false);
            }

            CheckGroupAction();
        }
    }

    public void FullHousePick_Click()
    {
        if (IsAutoMode || !IsPlaying)
        {
            return;
        }
        if (Players[0].FullHouseDictionary != null)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");

            ClearPick_Click(false);

            List<CardObject> FullHouse = Players[0].FullHouseDictionary[m_fullHousePointer];
            m_fullHousePointer = (m_fullHousePointer + 1) % Players[0].FullHouseDictionary.Count;
            for (int i = 0; i < FullHouse.Count; i++)
            {
                FullHouse[i].PickCard(false);
            }

            CheckGroupAction();
        }
    }

    /// <summary>
    /// Cycles through the special kinds present, one pick per kind per cycle, in the order royal
    /// flush, straight flush, four of a kind. Once every present kind has been picked, the flags
    /// reset and the cycle starts again. Each kind keeps its own cursor, so repeated cycles can
    /// reach different sets of the same kind.
    /// </summary>
    public void SpecialPick_Click()
    {
        if (IsAutoMode || !IsPlaying)
        {
            return;
        }
        // specialCount counts picks in the current cycle; reaching specialMaxCount, the number of
        // kinds present, starts a new cycle.
        if (specialCount >= specialMaxCount)
        {
            specialCount = 0;
            royalFlusUse = false;
            straFlusUse = false;
            fourKindUse = false;
        }
        if (Players[0].RoyalFlushDictionary != null && !royalFlusUse)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");

            ClearPick_Click(false);

            List<CardObject> RoyalFlush = Players[0].RoyalFlushDictionary[m_royalFlushPointer];
            m_royalFlushPointer = (m_royalFlushPointer + 1) % Players[0].RoyalFlushDictionary.Count;
            for (int i = 0; i < RoyalFlush.Count; i++)
            {
                RoyalFlush[i].PickCard(false);
            }

            CheckGroupAction();
            royalFlusUse = true;
            specialCount++;
        }
        else if (Players[0].StraightFlushDictionary != null && !straFlusUse)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");

            ClearPick_Click(false);

            List<CardObject> StraightFlush = Players[0].StraightFlushDictionary[m_straightFlushPointer];
            m_straightFlushPointer = (m_straightFlushPointer + 1) % Players[0].StraightFlushDictionary.Count;
            for (int i = 0; i < StraightFlush.Count; i++)
            {
                StraightFlush[i].PickCard(false);
            }

            CheckGroupAction();
            straFlusUse = true;
            specialCount++;
        }
        else if (Players[0].FourOfAKindDictionary != null && !fourKindUse)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Pick Card");

            ClearPick_Click(false);

            List<CardObject> FourOfAKind = Players[0].FourOfAKindDictionary[m_fourOfAKindPointer];
            m_fourOfAKindPointer = (m_fourOfAKindPointer + 1) % Players[0].FourOfAKindDictionary.Count;
            for (int i = 0; i < FourOfAKind.Count; i++)
            {
                FourOfAKind[i].PickCard(false);
            }

            CheckGroupAction();
            fourKindUse = true;
            specialCount++;
        }
    }

    /// <summary>
    /// Does nothing before play starts. Otherwise it restores group glows if in regroup mode,
    /// releases every picked local card and empties PickedCards. It then refreshes group and play
    /// state and hides all group buttons.
    /// </summary>
    public void ClearPick_Click(bool playSound)
    {
        if (!IsPlaying)
        {
            return;
        }

        if (playSound && PickedCards.Count > 0)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "UnPick Card");
        }

        if (RegroupMode)
        {
            ShowGroupCardGlow();
        }

        for (int i = 0; i < Players[0].HandCardObject.Count; i++)
        {
            if (Players[0].HandCardObject[i].IsPicked)
            {
                Players[0].HandCardObject[i].PickCard(false);
            }
        }

        PickedCards.Clear();
        CheckGroupAction();

        for (int i = 0; i < m_groupButtons.Length; i++)
        {
            m_groupButtons[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns whether the current pick may be played, and caches the answer for PlayCards_Click.
    /// It is false in auto mode and off the local turn. On a free lead the pick must have 1, 2, 3
    /// or 5 cards; otherwise it must beat the last play.
    /// </summary>
    public bool IsPickedCardsPlayable()
    {
        m_isPickedCardPlayable = false;

        string playedCards = "Pick the cards you want to play";
        if (!IsAutoMode && CurrentTurn == 0)
        {

            if (FirstTurn)
            {
                if (PickedCards.Count == 1 || PickedCards.Count == 2 || PickedCards.Count == 3 || PickedCards.Count == 5)
                {
                    // On a free lead there is no earlier play to beat, so the pick is compared
                    // with itself.
                    if (CapsaUtilities.CompareCards(PickedCards, PickedCards) >= 0)
                    {
                        m_isPickedCardPlayable = true;
                    }
                }
            }
            else
            {
                if (CurrentCardPlay == 1 || CurrentCardPlay == 2 || CurrentCardPlay == 3 || CurrentCardPlay == 5)
                {
                    if (CapsaUtilities.CompareCards(PickedCards, Players[LastTurn].PlayedCard) >= 0)
                    {
                        m_isPickedCardPlayable = true;
                    }
                }
            }
        }

        return m_isPickedCardPlayable;
    }

    /// <summary>
    /// Plays the pick if the last playability check allowed it. It ungroups touched groups in
    /// regroup mode and checks again against the last play. It then sends PLAY_CARD with the picked
    /// codes and applies the play on screen without waiting for a reply.
    /// </summary>
    public void PlayCards_Click()
    {
        if (m_alreadyAct || !IsPlaying)
        {
            return;
        }
        if (m_isPickedCardPlayable)
        {
            m_alreadyAct = true;
            m_isPickedCardPlayable = false;
            if (RegroupMode)
            {
                for (int i = 0; i < PickedCards.Count; i++)
                {
                    if (PickedCards[i].GroupIndex > 0)
                    {
                        Ungroup(PickedCards[i].GroupIndex);
                    }
                }
            }

            // The beat check is repeated against the table itself; a failing pick greys the play
            // button and returns without sending anything.
            if ((LastTurn >= 0) &&
                Players[LastTurn].PlayedCard.Count > 0 &&
                CapsaUtilities.CompareCards(PickedCards, Players[LastTurn].PlayedCard) < 0)
            {
                PlayButtonText.color = new Color32(155, 155, 155, 255);
                PlayButtonLight.SetActive(false);
                return;
            }
            else
            {
                GameTips.Instance.gameTipsShow(false);

                string[] pickCode = new string[PickedCards.Count];
                
                for (int i = 0; i < PickedCards.Count; i++)
                {
                    pickCode[i] = PickedCards[i].CardCode;
                }

                var pickCardsFromPlayer = new SFSObject();
                pickCardsFromPlayer.PutUtfStringArray(ServerConstant.CARDS, pickCode);

                ServerManager.Instance.SendGameRequest(new ExtensionRequest(ServerConstant.PLAY_CARD, pickCardsFromPlayer, ServerManager.Instance.GameSmartFox.LastJoinedRoom));
                // A copy is passed because PlayCards keeps the list as the seat's PlayedCard, and
                // ClearPick_Click later empties PickedCards.
                PlayCards(0, new List<CardObject>(PickedCards));
            }
        }
    }

    /// <summary>
    /// Sends the auto player's chosen cards as PLAY_CARD for the current turn and applies them on
    /// screen. Any group the cards belong to is dissolved first.
    /// </summary>
    public void PlayCardsByAI(List<CardObject> pickedCards)
    {

        for (int i = 0; i < pickedCards.Count; i++)
        {
            if (pickedCards[i].GroupIndex > 0)
            {
                Ungroup(pickedCards[i].GroupIndex);
            }
        }

        string[] pickCode = new string[pickedCards.Count];

        for (int i = 0; i < pickedCards.Count; i++)
        {
            pickCode[i] = pickedCards[i].CardCode;
        }

        var pickCardsFromPlayer = new SFSObject();
        pickCardsFromPlayer.PutUtfStringArray(ServerConstant.CARDS, pickCode);

        ServerManager.Instance.SendGameRequest(new ExtensionRequest(ServerConstant.PLAY_CARD, pickCardsFromPlayer, ServerManager.Instance.GameSmartFox.LastJoinedRoom));
        PlayCards(CurrentTurn, new List<CardObject>(pickedCards));


    }

    /// <summary>
    /// Maps a combo value to the voice clip suffix in bands of 52 (0-51 Straight, 52-103 Flush,
    /// 104-155 FullHouse, 156-207 Fourofakind), with 208-255 StraightFlush and 300 Joker. Any other
    /// value returns Royal_Flush. For example, 120 gives FullHouse.
    /// </summary>
    string GetHandName(int combo)
    {
        if (combo >= 0 && combo <= 51)
        {
            return "Straight";
        }
        else if (combo >= 52 && combo <= 103)
        {
            return "Flush";
        }
        else if (combo >= 104 && combo <= 155)
        {
            return "FullHouse";
        }
        else if (combo >= 156 && combo <= 207)
        {
            return "Fourofakind";
        }
        else if (combo >= 208 && combo <= 255)
        {
            return "StraightFlush";
        }
        else if (combo == 300)
        {
            return "Joker";
        }
        else
        {
            return "Royal_Flush";
        }
    }

	/// <summary>
	/// Only the seat holding the kept joker counts. The first call just counts; the second destroys
	/// the "J99" card and clears the joker state. Later calls for other seats are ignored.
	/// </summary>
	public void JokerDeleteCard(int playerIndex)
    {
        if (m_jokerPlayUserIdx == playerIndex)
        {
            m_jokerDeleteCount++;
            if (m_jokerDeleteCount < 2)
                return;

            for (int i = 0; i < Players[playerIndex].Table.transform.childCount; i++)
            {
                if (Players[m_jokerPlayUserIdx].Table.transform.GetChild(i).name.Equals("J99") == true)
                {
                    Destroy(Players[m_jokerPlayUserIdx].Table.transform.GetChild(i).gameObject);
                    m_jokerPlayUserIdx = -1;
                    m_jokerDeleteCount = 0;
                    break;
                }                
            }
        }
    }

    /// <summary>
    /// Moves the played cards from the seat's hand to its table and records them as PlayedCard.
    /// Five-card plays and jokers get a voice line and a raise-and-settle tween; other plays slide
    /// in from below. Turn state is updated, the hand is re-laid out and the countdown stops.
    /// </summary>
    public void PlayCards(int playerIndex, List<CardObject> pickedCards)
    {
        SoundManager.instance.Play(SoundManager.Channel.SFX, "Play Card");
        int cardGap = 30;

		Players[playerIndex].PlayedCard.Clear ();
		// PlayedCard becomes the same list as pickedCards, so the in-place sort below also
		// reorders pickedCards. The loop then relies on PlayedCard[i] and pickedCards[i] being the
		// same card.
		Players[playerIndex].PlayedCard = pickedCards;
		Players[playerIndex].PlayedCard.Sort (new ValueCardOrder ());

		// Only the first card's group is checked here; any other group in the pick is not
		// ungrouped by this call.
		if (playerIndex == 0 && pickedCards[0].GroupIndex > 0)
		{
			Ungroup(pickedCards[0].GroupIndex);
		}

		float rotGap = 10;
        for (int i = 0; i < pickedCards.Count; i++)
        {
            //remove from hand
            Players[playerIndex].HandCardObject.Remove(pickedCards[i]);


            int cardSuit = CapsaUtilities.GetCardSuit(pickedCards[i].CardCode);

            // A card of suit 4 uses combo value 300, which GetHandName turns into the Joker clip;
            // otherwise the whole five-card set is valued.
            if (pickedCards.Count == 5 || cardSuit == 4)
            {   //combo
                int comboValue = 300;
                if (cardSuit != 4)
                {
                    comboValue = CapsaUtilities.GetComboValue(pickedCards);
                }

                string voicePrefix = Players[playerIndex].Gender == 0 ? "Male_" : "Female_";
                SoundManager.instance.Play(SoundManager.Channel.VOICE, voicePrefix + GetHandName(comboValue));

                // Parenting with worldPositionStays true makes the card fly from where it sat in
                // the hand.
                Players[playerIndex].PlayedCard[i].CachedRectTransform.SetParent(Players[playerIndex].Table.transform, true);
                Players[playerIndex].PlayedCard[i].CachedRectTransform.localScale = new Vector3(1.5f, 1.5f, 1f);
                Players[playerIndex].PlayedCard[i].GroupIndex = -1;

                Players[playerIndex].PlayedCard[i].CachedRectTransform.localRotation = Quaternion.Euler(0, 0, (((pickedCards.Count - 1) * rotGap) / 2f) - (i * rotGap));
                Players[playerIndex].PlayedCard[i].CardBack.SetActive(false);
                Players[playerIndex].PlayedCard[i].Glow.SetActive(false);
                Players[playerIndex].PlayedCard[i].CardMiddle.color = new Color32(255, 255, 255, 255);
	
								
                // The card just reparented is the table's last child, so that child is renamed
                // "J99", and turn and table clears then keep it.
                if (cardSuit == 4)
                {
                    Players[playerIndex].Table.transform.GetChild(Players[playerIndex].Table.transform.childCount - 1).name = "J99";
					m_jokerPlayUserIdx = playerIndex;
					m_jokerDeleteCount = 0;
                }


                // ctr copies the loop index because the callback runs after the loop has moved on.
                int ctr = i;

                Sequence seq = DOTween.Sequence();
                // Cards first rise to y 35 at the ends, 50 in the middle and 45 elsewhere over 0.2
                // seconds. They then shrink to 0.8 and settle in the same arc InitializeTableCard
                // uses.
                seq.Append(Players[playerIndex].PlayedCard[i].CachedRectTransform.DOLocalMove(new Vector3((((pickedCards.Count - 1) * cardGap) / 2) * -1 + (i * cardGap), (i == 0 || i == (pickedCards.Count - 1)) ? 35 : (i == 2) ? 50 : 45, 0f), 0.2f));
                seq.AppendCallback(delegate ()
                {
                    Players[playerIndex].PlayedCard[ctr].CachedRectTransform.DOScale(new Vector3(0.8f, 0.8f, 0), 0.1f);
                    Players[playerIndex].PlayedCard[ctr].CachedRectTransform.DOLocalMove(new Vector3((((pickedCards.Count - 1) * cardGap) / 2) * -1 + (ctr * cardGap), (ctr == 0 || ctr == (pickedCards.Count - 1)) ? -10 : (ctr == 2) ? 5 : 0, 0f), 0.1f);
                    if (cardSuit == 4)
                    {
                        JokerEff[playerIndex].SetActive(true);
						m_jokerPlayUserIdx = playerIndex;
						m_jokerDeleteCount = 0;
					}
                });
                seq.Play();
            }
            else
            {
                // Non-combo cards are parented without keeping world position and start at y -135,
                // then slide up into a row with the second card raised 5 units.
                Players[playerIndex].PlayedCard[i].CachedRectTransform.SetParent(Players[playerIndex].Table.transform, false);
                Players[playerIndex].PlayedCard[i].CachedRectTransform.localPosition = new Vector3(Players[playerIndex].PlayedCard[i].CachedRectTransform.localPosition.x, -135f, 0f);

                bool roundSpecOn = false;

                // In a special round outside tournaments, a pair of 2s gets the Big2 effect after
                // its 0.5-second slide; every other play gets only the plain slide.
                if (ServerManager.Instance.tournamentRoom == false)
                {
                    if (pickedCards.Count == 2 &&
                        pickedCards[0].CardCode.Substring(1, 1).ToUpper().Equals("2") &&
                        pickedCards[1].CardCode.Substring(1, 1).ToUpper().Equals("2") &&
                        roundSpec) {

                        Sequence seq = DOTween.Sequence();

                        seq.Append(Players[playerIndex].PlayedCard[i].CachedRectTransform.DOLocalMove(new Vector3((((pickedCards.Count - 1) * cardGap) / 2) * -1 + (i * cardGap), (i == 1) ? 5 : 0, 0f), 0.5f));
                        seq.AppendCallback(delegate ()
                        {
                            Big2Eff[playerIndex].SetActive(true);
                        });

                        seq.Play();

                        roundSpecOn = true;
                    }
                }


                if (!roundSpecOn)
                {
                    Players[playerIndex].PlayedCard[i].CachedRectTransform.DOLocalMove(new Vector3((((pickedCards.Count - 1) * cardGap) / 2) * -1 + (i * cardGap), (i == 1) ? 5 : 0, 0f), 0.5f);
                }

                Players[playerIndex].PlayedCard[i].CachedRectTransform.localRotation = Quaternion.Euler(0, 0, (((pickedCards.Count - 1) * rotGap) / 2f) - (i * rotGap));
                Players[playerIndex].PlayedCard[i].CachedRectTransform.localScale = new Vector3(0.8f, 0.8f, 1f);
                Players[playerIndex].PlayedCard[i].GroupIndex = -1;
                Players[playerIndex].PlayedCard[i].CardBack.SetActive(false);
                Players[playerIndex].PlayedCard[i].Glow.SetActive(false);
                Players[playerIndex].PlayedCard[i].CardMiddle.color = new Color32(255, 255, 255, 255);
            }
        }

        if (FirstTurn)
        {
            FirstTurn = false;
        }

        Players[playerIndex].UpdateHandNumber();


        //Control Hand Button if handController is Me
        if (playerIndex == 0)
        {
            // For the local player the lowest card is recomputed from what remains, and the
            // buttons and pick are reset. LastTurn is updated only for other seats.
            Players[playerIndex].LowestCard = CapsaUtilities.GetLowestSingleCard(Players[playerIndex].HandCardObject, -1);
            if (playerIndex == 0)
            {
                TurnOffAllButton();
                ClearPick_Click(false);
            }
        }
        else
        {
            LastTurn = playerIndex;
        }

        // The hand is re-laid out without animation, and for seat 0 this also refreshes combo
        // buttons and resets their cursors.
        SortCardObject(playerIndex, false);
        // Set after the loop, so CurrentCardPlay becomes the size of the play just made, which
        // later turns use to pick their RunAI branch.
        CurrentCardPlay = pickedCards.Count;

        StopCoroutine("ActivateTurnTimer");
        Players[playerIndex].TimerObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Works only on the local manual turn while playing and before acting. It stops the auto-pass
    /// countdown, sends PASS_TURN and applies the pass on screen.
    /// </summary>
    public void Pass_Click()
    {
        if (m_alreadyAct || !IsPlaying)
        {
            return;
        }
        if (CurrentTurn == 0 && !IsAutoMode)
        {
            m_alreadyAct = true;
            GameTips.Instance.gameTipsShow(false);

            AutoPassNotificationText.gameObject.SetActive(false);
            StopCoroutine("AutoPass");

            ServerManager.Instance.SendGameRequest(new ExtensionRequest(ServerConstant.PASS_TURN, new SFSObject(), ServerManager.Instance.GameSmartFox.LastJoinedRoom));
            Pass(0);
        }
    }

    /// <summary>
    /// Pass for the auto player: it marks the turn acted, stops the auto-pass countdown, sends
    /// PASS_TURN and applies the pass for the current seat.
    /// </summary>
    public void PassByAI()
    {
        m_alreadyAct = true;
        AutoPassNotificationText.gameObject.SetActive(false);
        StopCoroutine("AutoPass");

        ServerManager.Instance.SendGameRequest(new ExtensionRequest(ServerConstant.PASS_TURN, new SFSObject(), ServerManager.Instance.GameSmartFox.LastJoinedRoom));
        Pass(CurrentTurn);
    }

    /// <summary>
    /// Applies a pass on screen: a random voice clip, the pass label, removal from the round's
    /// active players, and a stopped countdown. For seat 0 it also counts late passes and dims the
    /// buttons.
    /// </summary>
    public void Pass(int playerIndex)
    {
        m_alreadyAct = true;
        SoundManager.instance.Stop(SoundManager.Channel.SFX);
        string voicePrefix = Players[playerIndex].Gender == 0 ? "Male" : "Female";
        // Random.Range with integer bounds excludes the upper one, so the clip number is 1 to 5.
        SoundManager.instance.Play(SoundManager.Channel.VOICE, voicePrefix + "_Pass_" + Random.Range(1, 6).ToString());

        Players[playerIndex].PassObject.SetActive(true);
        Players[playerIndex].PassText.text = StringDataManager.GetString("OTHER", "PASS");

        // Removing the seat from m_activePlayers takes it out of RunAI's check for opponents close
        // to winning until NewRound refills the list.
        for (int i = 0; i < m_activePlayers.Count; i++)
        {
            if (m_activePlayers[i].PlayerNumber == playerIndex)
            {
                m_activePlayers.Remove(m_activePlayers[i]);
                break;
            }
        }

        if (playerIndex == 0)
        {
            // A pass with less than a second left counts. A timed-out turn reaches Pass(0) with a
            // fraction of a second remaining, so two timeouts reach the threshold below.
            if (m_turnTimer < 1f)
            {
                m_autoModeCounter++;
            }

            // On the second late pass the counter resets and AutoPlay_Click(false) toggles auto
            // mode without the button sound.
            if (m_autoModeCounter == 2)
            {
                m_autoModeCounter = 0;
                AutoPlay_Click(false);
            }

            TurnOffAllButton();
        }

        StopCoroutine("ActivateTurnTimer");
        Players[playerIndex].TimerObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Flips the stored tips preference; turning it off also hides any visible tip.
    /// </summary>
    public void Tips_Click()
    {
        SoundManager.instance.PlayButtonSound();
        if (PlayerPrefs.GetInt("GameTips", 1) == 1)
        {
            GameTips.Instance.gameTipsShow(false);
            TipsActivated.SetActive(false);
            PlayerPrefs.SetInt("GameTips", 0);
        }
        else
        {
            TipsActivated.SetActive(true);
            PlayerPrefs.SetInt("GameTips", 1);
        }
    }

    /// <summary>
    /// With more than one player dealt in, the exit is reserved and applied when RestartGame runs;
    /// otherwise the room is left at once.
    /// </summary>
    public void ExitRoom_Click()
    {
        SoundManager.instance.PlayButtonSound();
        if (NumberOfPlayer > 1)
        {
            m_reserveExit = !m_reserveExit;
            ReserveExit.SetActive(m_reserveExit);
        }
        else
        {
            ExitRoom(0);
        }
    }

    /// <summary>
    /// Opens the invite popup only once the local name label has text.
    /// </summary>
    public void Invite_Click()
    {
        if (string.IsNullOrEmpty(Players[0].NameLabel.text) == false) {
            SoundManager.instance.PlayButtonSound();
            PopupManager.ShowPopup("InvitePopup");
        }
    }

    public void Chat_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("ChatPopup");
        ChatActivated.SetActive(true);
    }

    /// <summary>
    /// Plays a decoration gift from the sender's seat to each receiver's seat. After the 2-second
    /// flight, each receiver's decoration is replaced with decoID.
    /// </summary>
    public void GiveDecorationItem(int senderID, int[] receiverID, long coins, int decoID)
    {
        // Starts the flying items at the sender's seat. If the sender is not found, seat 0 is
        // used. The sender's coin label takes the new coin value, and so does the local balance when the sender is local.
        int senderIndex = 0;
        for (int i = 0; i < 4; i++)
        {
            if (Players[i].PlayerID == senderID)
            {
                Players[i].CoinLabel.text = CapsaUtilities.ConvertDisplayNumber(coins);
                if (i == 0)
                    ServerManager.Instance.PlayerData.InHandMoney = coins;
                senderIndex = i;
                break;
            }
        }

        // Every pooled object is reset to the sender's decoration position with the gift's sprite
        // at 0.8 scale. Only as many as there are matched receivers are shown.
        for (int i = 0; i < DecorationAnimationObject.Length; i++)
        {
            DecorationAnimationObject[i].gameObject.SetActive(false);
            DecorationAnimationObject[i].transform.position = Players[senderIndex].Decoration.transform.position;
            DecorationAnimationObject[i].sprite = Resources.Load<Sprite>("Images/Decoration/deco" + decoID);
            DecorationAnimationObject[i].SetNativeSize();
            DecorationAnimationObject[i].transform.localScale = new Vector3(0.8f, 0.8f, 1f);
        }

        List<int> seatIndex = new List<int>();
        List<Vector3> position = new List<Vector3>();
        int aniIndex = 0;

        // Each receiver id found in a seat hides that seat's decoration and records the seat and
        // its position, in receiver order.
        for (int i = 0; i < receiverID.Length; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (receiverID[i] == Players[j].PlayerID)
                {
                    Players[j].Decoration.gameObject.SetActive(false);
                    seatIndex.Add(j);
                    position.Add(Players[j].Decoration.transform.position);
                    DecorationAnimationObject[aniIndex].gameObject.SetActive(true);
                    aniIndex++;
                    break;
                }
            }
        }

        // The first callback moves object i toward the i-th recorded position for 2 seconds. The
        // second runs after the 2-second interval, so the new decoration appears as each object
        // arrives.
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(delegate ()
        {
            for (int i = 0; i < receiverID.Length; i++)
            {
                DecorationAnimationObject[i].transform.DOMove(position[i], 2f);
            }
        });
        seq.AppendInterval(2f);
        seq.AppendCallback(delegate ()
        {
            for (int i = 0; i < receiverID.Length; i++)
            {
                Players[seatIndex[i]].SetDecoration(decoID);
                DecorationAnimationObject[i].gameObject.SetActive(false);
            }
        });

        seq.Play();

    }

    /// <summary>
    /// Shows one chat bubble at a time: the previous hide timer is stopped and all bubbles hidden
    /// before the new one is shown. A fresh 5-second timer then hides it again.
    /// </summary>
    public void ShowChatBubble(int index, string message)
    {
        if (m_chatBubbleCoroutine != null)
        {
            StopCoroutine(m_chatBubbleCoroutine);
        }

        for (int i = 0; i < DummyChatText.Length; i++)
        {
            DummyChatText[i].gameObject.SetActive(false);
        }

        DummyChatText[index].gameObject.SetActive(true);
        DummyChatText[index].text = message;
        // ChatText keeps the message while DummyChatText is the bubble that the timer hides.
        ChatText[index].text = message;

        m_chatBubbleCoroutine = StartCoroutine(ChatBubbleTimer());
    }

    public IEnumerator ChatBubbleTimer()
    {
        yield return new WaitForSeconds(5f);
        for (int i = 0; i < DummyChatText.Length; i++)
        {
            DummyChatText[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the wifi animation only when its WifiPlay flag is not already set, so repeated pings
    /// do not restart it.
    /// </summary>
    public void PingAnimation()
    {
        if ( wifiAni != null && wifiAni.GetBool( "WifiPlay") == false ) {
            wifiAni.SetBool( "WifiPlay", true );
        }
    }

    /// <summary>
    /// Starts the zoom-out of each seat's result popup through the component that matches its
    /// resultType 1 to 9. Other types, empty slots and slots without a popup are skipped.
    /// </summary>
    public void zoomOutResultDlg() {
        for( int i=0; i<4; i++ ) {
            if( Instance.gmResultPopup[i] == null || Instance.gmResultPopup[i].resultPopup == null ) {
                continue;
            }

            switch (Instance.gmResultPopup[i].resultType) {
                case 1:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<WinSmallLeft>().startZoomOut(i);
                    break;
                case 2:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<WinBigLeft>().startZoomOut(i);
                    break;
                case 3:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<WinSmallRight>().startZoomOut(i);
                    break;
                case 4:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<WinBigRight>().startZoomOut(i);
                    break;
                case 5:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<LoseSmallLeft>().startZoomOut(i);
                    break;
                case 6:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<LoseBigLeft>().startZoomOut(i);
                    break;
                case 7:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<LoseSmallRight>().startZoomOut(i);
                    break;
                case 8:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<LoseBigRight>().startZoomOut(i);
                    break;
                case 9:
                    Instance.gmResultPopup[i].resultPopup.GetComponent<WinDragonEff>().startZoomOut(i);
                    break;
            }
        }
    }

    /// <summary>
    /// Lets callers that are not MonoBehaviours create objects through this component's
    /// Instantiate.
    /// </summary>
    public GameObject gameInstantiate ( GameObject obj )
    {
        return Instantiate(obj) as GameObject;
    }

    /// <summary>
    /// Converts a server seat number to a table index, with the local player at 0. With four seats
    /// and ServerSeat 2, seats 2, 3, 0, 1 map to 0, 1, 2, 3. With three seats and ServerSeat 1,
    /// seats 1, 2, 0 map to 0, 1, 3, skipping index 2.
    /// </summary>
    public int getSeatIndex( int idx ) {
        
        // Adding the seat count before the modulo keeps the operand non-negative when idx is below
        // ServerSeat.
        if( m_maxPlayers == 3 ) {
            int curIdx = ((idx - Instance.ServerSeat + 3) %3 );
            if( curIdx == 2 ) {
                curIdx = curIdx + 1;
            }
            return curIdx;
        }
        else {
            return ((idx - Instance.ServerSeat + 4) %4 );
        }
    }

    /// <summary>
    /// Linear search of the kicked ids.
    /// </summary>
    public bool isKickUser( int id )
    {
        for( int i=0; i<kickPlayerId.Count; i++ ) {
            if( kickPlayerId[i] == id ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds or removes the id in the kicked list and shows or hides the kick icon of the seat
    /// holding that id. When no seat holds it, idx stays 0 and seat 0's icon is the one changed.
    /// </summary>
    public void userKickData( int id, bool add )
    {
        int idx = 0;
        for (int i = 0; i < 4; i++)
        {
            if (Instance.Players[i].PlayerID == id )
            {
                idx = i;
                break;
            }
        }

        if (add)
        {
            kickPlayerId.Add(id);
            KickIcon[idx].gameObject.SetActive(true);
        }
        else
        {
            kickPlayerId.Remove(id);
            KickIcon[idx].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same teardown as ExitRoom, but with no delay. It hides all popups and always loads the
    /// tournament scene.
    /// </summary>
    public void outTournamentRoom() {
        ServerManager.Instance.pingCheckTime = 0;
        ServerManager.Instance.chkPopup = false;
        ServerManager.Instance.fetchCheckTime = 0;

        StopAllCoroutines();
        if( ServerManager.Instance.GameSmartFox != null ) {
            ServerManager.Instance.GameSmartFox.RemoveAllEventListeners();
            ServerManager.Instance.GameSmartFox.Disconnect();
        }

        PopupManager.HideAllPopups(string.Empty);

        SceneManager.LoadScene("TournamentScene");
    }
}
