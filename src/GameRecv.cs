/*
 * Static handlers that apply server messages to the table. Each one reads keyed fields from an
 * SFSObject reply using the ServerConstant keys, maps the server seat number to a local player
 * slot with getSeatIndex, and then updates GameManager's four Players slots, popups, timers and
 * sounds. roomInfomation must run first. It records the local player's ServerSeat and stores a
 * server-time and local-time pair in ServerManager. newTurn and currentGameInfo use that pair to
 * turn server timestamps into local turn deadlines, and then re-anchor it. On reconnect,
 * roomInfomation asks the server for CURRENT_GAME_INFO, and currentGameInfo handles the reply.
 * Several UI steps are delayed through CapsaUtilities.CallDelayedMethod, so their lambdas run
 * after the handler has returned.
 */
using DG.Tweening;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no state of its own; every member is static and writes into the GameManager, ServerManager
/// and PopupManager singletons.
/// </summary>
public class GameRecv
{
    #region user-join-leave data-related function

    /// <summary>
    /// Seats one newly arrived player. The server seat is mapped to a local slot, and that slot's
    /// PlayerObject is activated with the profile fields. The last argument is false here, in the
    /// same position where roomInfomation passes each player's super-admin flag.
    /// </summary>
    public static void enterUserRoom(SFSObject dataObject)
    {
        // The profile fields sit in a nested object under USER_DATA, while the seat number and the
        // wait-for-next-game flag are read from the outer message.
        ISFSObject playerDataObject = dataObject.GetSFSObject(ServerConstant.USER_DATA);

        int userID = playerDataObject.GetInt(ServerConstant.USER_ID);
        int seatIndex = dataObject.GetInt(ServerConstant.SEAT_INDEX);
        int localIndex = GameManager.Instance.getSeatIndex(seatIndex);

        bool isWaiting = dataObject.GetBool(ServerConstant.IS_WAIT_NEXT_GAME);
        long money = playerDataObject.GetLong(ServerConstant.COINS);
        bool missionObtained = playerDataObject.GetBool(ServerConstant.MISSION_OBTAIN);
        bool alreadyPassed = playerDataObject.GetBool(ServerConstant.PASS_TURN);
        string playerName = playerDataObject.GetUtfString(ServerConstant.NICKNAME);
        int playerGender = playerDataObject.GetInt(ServerConstant.GENDER);
        int playerLevel = playerDataObject.GetInt(ServerConstant.LEVEL);
        int currentItemDecoration = playerDataObject.GetInt(ServerConstant.DECO_ID);
        bool isVip = playerDataObject.GetBool(ServerConstant.IS_VIP);

        GameManager.Instance.Players[localIndex].Activate(userID, seatIndex, isWaiting, money, missionObtained, alreadyPassed, playerName, playerGender, playerLevel, currentItemDecoration, isVip, false);
        SoundManager.instance.Play(SoundManager.Channel.SFX, "Hint Button (1)");
    }

    #endregion

    #region game-progress related function
    /// <summary>
    /// Counts empty local slots among the four. Only when exactly three are empty, so one seat is
    /// still occupied, does it drop the result popup's timer and put the table back into its idle
    /// state. For example, one occupied seat gives cnt 3 and the reset runs; four empty seats give
    /// cnt 4 and nothing changes.
    /// </summary>
    public static void waitForOthderUser()
    {
        int cnt = 0;
        for (int k = 0; k < 4; k++)
        {
            if (GameManager.Instance.Players[k].IsEmpty)
            {
                cnt++;
            }
        }

        if (cnt == 3)
        {
            NewResultPopup newResultPopup = PopupManager.GetPopup("NewResultPopup", false) as NewResultPopup;
            if (newResultPopup != null)
            {
                newResultPopup.hiddenTimer();
            }

            GameManager.Instance.GameStartNotification.SetActive(false);
            GameManager.Instance.stopCards.SetActive(true);
            GameManager.Instance.stopWatch.SetActive(false);
            GameManager.Instance.tournaPannel.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the whole table from the room snapshot sent on entry. It reads the room settings,
    /// fills the per-seat arrays, places the local player in slot 0, then activates the others.
    /// After that it either restores a game in progress or shows the waiting banner and its start
    /// animation.
    /// </summary>
    public static void roomInfomation(SFSObject dataObject)
    {
        // This server/local clock pair is the base that later turn deadlines are converted
        // against, so it has to be written before any newTurn or currentGameInfo message is
        // handled.
        ServerManager.Instance.LastServerTime = dataObject.GetLong(ServerConstant.SERVER_TIME);
        ServerManager.Instance.LastLocalTime = Time.time;
        // The arrays are sized for four seats, but only indices below roomPlayerNumber are filled
        // from the message; the remaining entries keep their default values.
        bool[] isWaiting = new bool[4];
        int[] userID = new int[4];
        int[] cardRemaining = new int[4];
        long[] money = new long[4];
        bool[] missionObtained = new bool[4];
        bool[] alreadyPassed = new bool[4];
        bool[] isAdmin = new bool[4];
        bool[] isVip = new bool[4];
        string[] playerName = new string[4];
        int[] playerGender = new int[4];
        int[] playerLevel = new int[4];
        int[] currentItemDecoration = new int[4];
        int[] playerExp = new int[4];

        long roomMinimumValue = dataObject.GetLong(ServerConstant.BASE_BET);
        bool missionStatus = dataObject.GetBool(ServerConstant.HAS_MISSION);
        bool winnerOnly = dataObject.GetBool(ServerConstant.WINNER_ONLY);
        bool isHiddenRoom = dataObject.GetBool(ServerConstant.IS_HIDDEN_ROOM);
        bool isGameRunning = dataObject.GetBool(ServerConstant.IS_RECONNECT);
        int missionID = dataObject.GetInt(ServerConstant.MISSION_ID);
        int roomPlayerNumber = dataObject.GetInt(ServerConstant.MAXIMUM_ROOM_PLAYER);
        bool extraRule = dataObject.GetBool(ServerConstant.IS_EXTRA_RULE);
        bool speedRoom = dataObject.GetBool(ServerConstant.FAST_ROOM);
        bool vipRoom = dataObject.GetBool(ServerConstant.VIP_ROOM);

        ServerManager.Instance.tournamentRoom = dataObject.GetBool(ServerConstant.IS_TOURNAMENT);
        GameManager.Instance.SetRoomInformation(roomMinimumValue, missionStatus, winnerOnly, isHiddenRoom, extraRule, roomPlayerNumber, speedRoom, vipRoom);

        bool specialStatus = false;         //Enter & Got specialStatus
        for (int i = 0; i < roomPlayerNumber; i++)
        {
            // Each seat's data is stored under its server seat number written as a string, such as
            // "0" or "1".
            ISFSObject playerDataObject = dataObject.GetSFSObject(i.ToString());

            userID[i] = playerDataObject.GetInt(ServerConstant.USER_ID);
            isWaiting[i] = playerDataObject.GetBool(ServerConstant.IS_WAIT_NEXT_GAME);
            cardRemaining[i] = playerDataObject.GetInt(ServerConstant.TOTAL_CARDS_LEFT);
            money[i] = playerDataObject.GetLong(ServerConstant.COINS);
            isAdmin[i] = playerDataObject.GetBool(ServerConstant.SUPER_ADMIN);
            alreadyPassed[i] = playerDataObject.GetBool(ServerConstant.PASS_TURN);
            playerName[i] = playerDataObject.GetUtfString(ServerConstant.NICKNAME);
            playerGender[i] = playerDataObject.GetInt(ServerConstant.GENDER);
            playerLevel[i] = playerDataObject.GetInt(ServerConstant.LEVEL);
            currentItemDecoration[i] = playerDataObject.GetInt(ServerConstant.DECO_ID);
            playerExp[i] = playerDataObject.GetInt(ServerConstant.EXP);
            missionObtained[i] = playerDataObject.GetBool(ServerConstant.MISSION_OBTAIN);
            isVip[i] = playerDataObject.GetBool(ServerConstant.IS_VIP);
        }

        // The local player goes into local slot 0, and ServerSeat is recorded before the next loop
        // maps any other seat through getSeatIndex.
        for (int i = 0; i < roomPlayerNumber; i++)
        {
            if (userID[i] == ServerManager.Instance.PlayerID)
            {
                GameManager.Instance.ServerSeat = i;

                //Enter & Got specialStatus
                GameManager.Instance.Players[0].Activate(userID[i], i, isWaiting[i], money[i], missionObtained[i], alreadyPassed[i], playerName[i], playerGender[i], playerLevel[i], currentItemDecoration[i], isVip[i], isAdmin[i]);

                // A local player who is waiting for the next game makes the branch below draw the
                // other players' hands, the same way a running game would, but without a restart
                // or a game-info request.
                if(GameManager.Instance.Players[0].IsWaiting)
                {
                    specialStatus = true;
                }
                break;
            }
        }

        int cnt = 0;
        for (int i = 0; i < roomPlayerNumber; i++)
        {
            // A user ID of -1 marks an empty server seat; the local player is skipped because it
            // was already placed in slot 0.
            if (userID[i] != -1 && userID[i] != ServerManager.Instance.PlayerID)
            {
                int localIndex = GameManager.Instance.getSeatIndex(i);

                GameManager.Instance.Players[localIndex].Activate(userID[i], i, isWaiting[i], money[i], missionObtained[i], alreadyPassed[i], playerName[i], playerGender[i], playerLevel[i], currentItemDecoration[i], isVip[i], isAdmin[i]);
                cnt++;
            }
        }

        // There are two cases. On reconnect, the table is reset, NumberOfPlayer is set to the
        // other occupied seats plus the local player, and the full game state is requested; its
        // reply arrives in currentGameInfo. When only the local player is waiting, FirstTurn is
        // set instead. In both cases the opponents who are playing get face-down cards, one for
        // each card they hold.
        if (specialStatus || isGameRunning)
        {
            if (isGameRunning)
            {
                GameManager.Instance.RestartGame();
                // cnt counts only the other occupied seats, so two opponents give a NumberOfPlayer
                // of 3.
                GameManager.Instance.NumberOfPlayer = cnt + 1;
                ServerManager.Instance.SendGameRequest(new Sfs2X.Requests.ExtensionRequest(ServerConstant.CURRENT_GAME_INFO, new SFSObject(), ServerManager.Instance.GameSmartFox.LastJoinedRoom));
            }
            else
            {
                GameManager.Instance.FirstTurn = true;
            }

            for (int i = 0; i < roomPlayerNumber; i++)
            {
                if (userID[i] != -1 && userID[i] != ServerManager.Instance.PlayerID)
                {
                    int localIndex = GameManager.Instance.getSeatIndex(i);

                    if (!GameManager.Instance.Players[localIndex].IsWaiting)
                    {
                        // The card code is empty because opponents' cards are hidden; j is the
                        // position, and cardRemaining[i] is the hand size, which is used for
                        // layout.
                        for (int j = 0; j < cardRemaining[i]; j++)
                        {
                            GameManager.Instance.InitializePlayerCards(localIndex, j, cardRemaining[i], false, string.Empty);
                        }
                        GameManager.Instance.Players[localIndex].ShowHandNumber();
                    }
                }
            }
        }
        else
        {
            // When no game is running, the start banner and the idle card graphic are shown, the
            // stopwatch is hidden, and the text depends on the room type.
            GameManager.Instance.GameStartNotification.SetActive(true);
            GameManager.Instance.stopCards.SetActive(true);
            GameManager.Instance.stopWatch.SetActive(false);

            // Tournament rooms show their own waiting text and panel; other rooms choose between
            // two texts based on whether the room is hidden.
            if (!ServerManager.Instance.tournamentRoom)                 //맞고리가아닐때
            {
                if (!isHiddenRoom)
                {
                    GameManager.Instance.GameStartNotificationText.text = StringDataManager.GetString("NOTIFICATION", "WAITING_OTHER_PLAYERS");
                }
                else
                {
                    GameManager.Instance.GameStartNotificationText.text = StringDataManager.GetString("NOTIFICATION", "INVITE_FRIENDS_OR_PLAYERS");
                }
            }
            else                                                        //맞고리일때
            {
                GameManager.Instance.GameStartNotificationText.text = StringDataManager.GetString("NOTIFICATION", "WAITING_FOR_TOURNAMENT");
                GameManager.Instance.tournaBaseText.text = StringDataManager.GetString("NOTIFICATION", "WAITING_FOR_BASE_TOURNAMENT");
                GameManager.Instance.tournaPannel.SetActive(true);
            }

            RectTransform gameStartRecTr = GameManager.Instance.GameStartNotification.GetComponent<RectTransform>();
            // The banner width follows the chosen text's preferred width plus 20 units of padding,
            // and its height is kept.
            gameStartRecTr.sizeDelta = new Vector2(GameManager.Instance.GameStartNotificationText.preferredWidth + 20, gameStartRecTr.sizeDelta.y);

            // Resetting timerCountCheck makes the next countDownStartGame tick count as the first
            // one, which records the countdown's starting value.
            GameManager.Instance.timerCountCheck = 0;
            GameManager.Instance.gameResultPopup = false;
            ServerManager.Instance.StartCoroutine(GameManager.Instance.GameStartAnimation());
        }

        // The mission banner appears only in mission rooms with a positive mission ID. It passes
        // false here, while the mission handler passes true.
        if (missionStatus && missionID > 0)
        {
            GameManager.Instance.ShowMissionInformation(CapsaUtilities.getMissionName(missionID), missionID, false);
        }
    }

    /// <summary>
    /// Removes a leaving player and, depending on who is left, schedules the table's return to a
    /// waiting state.
    /// </summary>
    public static void userLeaveRoom(SFSObject dataObject)
    {
        int exitPlayerID = dataObject.GetInt(ServerConstant.USER_ID);
        int serverIndex = dataObject.GetInt(ServerConstant.SEAT_INDEX);
        int exitLocalIndex = -1;
        int cnt = 0;

        // The leaver's slot is recorded and skipped with continue, so cnt counts only the occupied
        // slots that remain, including the local player. For example, if two players were seated
        // and one leaves, cnt is 1.
        for (int i = 0; i < 4; i++)
        {
            if (GameManager.Instance.Players[i].PlayerID == exitPlayerID)
            {
                exitLocalIndex = i;
                continue;
            }
            else if (GameManager.Instance.Players[i].PlayerID != -1)
            {
                cnt++;
            }
        }

        GameManager.Instance.Players[exitLocalIndex].Deactivate();

        // The reset waits 4 s by default. Outside tournaments it waits 8 s when the open result
        // popup shows a dragon result, and 1 s when no result popup is open.
        float delayTime = 4f;

        // if only one player remains outside a tournament, force the game to end
        if (cnt == 1 && !ServerManager.Instance.tournamentRoom)
        {
            bool isDragon = false;

            NewResultPopup newResultPopup = PopupManager.GetPopup("NewResultPopup", false) as NewResultPopup;
            if (newResultPopup != null)
            {
                if (newResultPopup.isDragon())
                {
                    isDragon = true;
                }

                newResultPopup.hiddenTimer();

                if (isDragon)
                {
                    delayTime = 8f;
                }
            }
            else
            {
                delayTime = 1f;
            }

            // The deferred block reports the leaver, closes the result popup, and restores the
            // waiting banner, idle cards and start animation, in the same way as the waiting
            // branch of roomInfomation.
            CapsaUtilities.CallDelayedMethod(delayTime, () =>
            {
                // exitLocalIndex is captured by the lambda and read after the delay, when the seat
                // has already been deactivated, so the kick data takes the leaver's id from
                // exitPlayerID rather than from the emptied seat.
                GameManager.Instance.Players[exitLocalIndex].MissionAchievedObject.SetActive(false);

                // The leaver is identified by exitPlayerID, which was taken from the message.
                GameManager.Instance.userKickData(exitPlayerID, false);
                PopupManager.HidePopups("NewResultPopup");
                GameManager.Instance.GameStartNotification.SetActive(true);
                GameManager.Instance.stopCards.SetActive(true);
                GameManager.Instance.stopWatch.SetActive(false);

                // IsHiddenRoom is read from GameManager here because the room flags were stored
                // there when roomInfomation ran.
                if (!GameManager.Instance.IsHiddenRoom)
                {
                    GameManager.Instance.GameStartNotificationText.text = StringDataManager.GetString("NOTIFICATION", "WAITING_OTHER_PLAYERS");
                }
                else
                {
                    GameManager.Instance.GameStartNotificationText.text = StringDataManager.GetString("NOTIFICATION", "INVITE_FRIENDS_OR_PLAYERS");
                }

                RectTransform gameStartRecTr = GameManager.Instance.GameStartNotification.GetComponent<RectTransform>();
                gameStartRecTr.sizeDelta = new Vector2(GameManager.Instance.GameStartNotificationText.preferredWidth + 20, gameStartRecTr.sizeDelta.y);

                GameManager.Instance.timerCountCheck = 0;
                GameManager.Instance.gameResultPopup = false;

                ServerManager.Instance.StartCoroutine(GameManager.Instance.GameStartAnimation());
            });
        }
        //  about tournament screen, if one of player leave the room, pannel Show. 
        else if (ServerManager.Instance.tournamentRoom)
        {
            CapsaUtilities.CallDelayedMethod(delayTime, () =>
            {
                GameManager.Instance.GameStartNotification.SetActive(true);
                GameManager.Instance.stopCards.SetActive(true);
                GameManager.Instance.stopWatch.SetActive(false);

                GameManager.Instance.GameStartNotificationText.text = StringDataManager.GetString("NOTIFICATION", "WAITING_FOR_TOURNAMENT");
                GameManager.Instance.tournaBaseText.text = StringDataManager.GetString("NOTIFICATION", "WAITING_FOR_BASE_TOURNAMENT");
                GameManager.Instance.tournaPannel.SetActive(true);

                RectTransform gameStartRecTr = GameManager.Instance.GameStartNotification.GetComponent<RectTransform>();
                gameStartRecTr.sizeDelta = new Vector2(GameManager.Instance.GameStartNotificationText.preferredWidth + 20, gameStartRecTr.sizeDelta.y);

                GameManager.Instance.timerCountCheck = 0;
                GameManager.Instance.gameResultPopup = false;
                ServerManager.Instance.StartCoroutine(GameManager.Instance.GameStartAnimation());
            });
        }
    }
    #endregion
    #region cards-related function
    /// <summary>
    /// Handles one tick of the pre-game countdown; stopWatchCount is the number of seconds left.
    /// The first tick after a reset stores its value as the full length, and each tick then fills
    /// the stopwatch image in proportion to the time that has passed.
    /// </summary>
    public static void countDownStartGame(SFSObject dataObject)
    {
        int stopWatchCount = dataObject.GetInt(ServerConstant.TIME);

        NewResultPopup newResultPopup = PopupManager.GetPopup("NewResultPopup", false) as NewResultPopup;
        // A tick of zero clears the tick counter and the result-popup flag before the increment
        // below.
        if (stopWatchCount == 0)
        {
            GameManager.Instance.timerCountCheck = 0;
            GameManager.Instance.gameResultPopup = false;
        }

        // timerCountCheck counts ticks since the last reset; only the tick that brings it to 1
        // sets maxStopWatchCount.
        GameManager.Instance.timerCountCheck += 1;

        if (GameManager.Instance.timerCountCheck == 1)
        {
            GameManager.Instance.tournaPannel.SetActive(false);
            GameManager.Instance.maxStopWatchCount = stopWatchCount;

            // With no result popup open, the countdown banner appears on the first tick. With a
            // result popup open, it waits for the 5-second tick instead.
            if (newResultPopup == null)
            {
                GameManager.Instance.GameStartNotification.SetActive(true);
                GameManager.Instance.stopCards.SetActive(false);
                GameManager.Instance.stopWatch.SetActive(true);
            }
        }

        //  Display GameStartNotification at 5 second
        if (newResultPopup != null && stopWatchCount == 5)
        {
            GameManager.Instance.GameStartNotification.SetActive(true);
            GameManager.Instance.stopCards.SetActive(false);
            GameManager.Instance.stopWatch.SetActive(true);
        }

        // Float division gives the share of time still left. For example, with a maximum of 10 and
        // 4 left, that share is 0.4 and the fill is 0.6.
        float iFillPercent = (float)stopWatchCount / GameManager.Instance.maxStopWatchCount;
        GameManager.Instance.swCnDnBg.fillAmount = 1f - iFillPercent;

        GameManager.Instance.swCtDnText.text = stopWatchCount.ToString();

        RectTransform gameStartRecTr = GameManager.Instance.GameStartNotification.GetComponent<RectTransform>();
        // The countdown banner has a fixed width of 420 instead of being sized to its text as
        // elsewhere.
        gameStartRecTr.sizeDelta = new Vector2(420, gameStartRecTr.sizeDelta.y);

        GameManager.Instance.GameStartNotificationText.text = string.Format(StringDataManager.GetString("NOTIFICATION", "GAME_START"), stopWatchCount);

        // An open result popup mirrors the countdown: its timer appears at 5, it is updated every
        // tick with the same fill, and the popup is hidden at 1.
        if (newResultPopup != null)
        {
            if (stopWatchCount == 5)
            {
                newResultPopup.viewTimer();
            }
            newResultPopup.timerControl(stopWatchCount.ToString(), 1f - iFillPercent);

            if (stopWatchCount == 1)
            {
                newResultPopup.Hide();
            }
        }

        // The countdown sound starts on the 4-second tick only.
        if (stopWatchCount == 4)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Time CountDown");
        }
    }

    /// <summary>
    /// Turns the dealt card codes into PlayingCards values and starts the shuffle animation.
    /// </summary>
    public static void shuffleCard(SFSObject dataObject)
    {
        string[] playerCards = dataObject.GetUtfStringArray(ServerConstant.CARDS);
        List<PlayingCards> cards = new List<PlayingCards>();

        // Walking the array backwards reverses the deal order: ["A","B","C"] becomes a list of C,
        // B, A. Enum.Parse ignores case here and throws on a name that is not in the enum.
        for (int i = playerCards.Length - 1; i >= 0; i--)
        {
            cards.Add((PlayingCards)Enum.Parse(typeof(PlayingCards), playerCards[i], true));
        }

        ServerManager.Instance.StartCoroutine(GameManager.Instance.ShuffleCards(cards));
    }
    #endregion

    #region inGame-Mission & SpecialStatus-related function
    /// <summary>
    /// Announces the round's mission when the ID is positive, with true as the last argument.
    /// </summary>
    public static void mission(SFSObject dataObject)
    {
        int missionID = dataObject.GetInt(ServerConstant.MISSION_ID);

        if (missionID > 0)
        {
            GameManager.Instance.ShowMissionInformation(CapsaUtilities.getMissionName(missionID), missionID, true);
        }
    }

    /// <summary>
    /// Maps the seat of the player who completed the mission and marks it on that slot.
    /// </summary>
    public static void gainMission(SFSObject dataObject)
    {
        int serverIndex = dataObject.GetInt(ServerConstant.SEAT_INDEX);
        int userID = dataObject.GetInt(ServerConstant.USER_ID);
        int localIndex = GameManager.Instance.getSeatIndex(serverIndex);

        GameManager.Instance.MissionObtained(localIndex);
    }

    /// <summary>
    /// A current special-hand value of 5 or 10 is stored as the dragon modifier, which gameResult
    /// later checks for the same two values. Any other value is passed on with its ratio to the
    /// previous value, using integer division: a previous value of 2 and a current value of 6 give
    /// 3, and 3 and 4 give 1.
    /// </summary>
    public static void getSpecialHand(SFSObject dataObject)
    {
        int serverIndex = dataObject.GetInt(ServerConstant.SEAT_INDEX);
        int userID = dataObject.GetInt(ServerConstant.USER_ID);

        int baseSpecialHand = dataObject.GetInt(ServerConstant.PREVIOUS_SPECIAL_HAND);
        int specialHand = dataObject.GetInt(ServerConstant.CURRENT_SPECIAL_HAND);

        if (specialHand == 5 || specialHand == 10)
        {
            //  Drgon Modifier
            GameManager.Instance.DragonModifier = specialHand;
        }
        else
        {
            //  Special Hand Modifier
            int localIndex = GameManager.Instance.getSeatIndex(serverIndex);
            GameManager.Instance.SpecialHandObtained(localIndex, specialHand / baseSpecialHand, specialHand);
        }
    }
    #endregion

    #region Game turn-related function

    /// <summary>
    /// Handles each turn change in two stages. First it applies the action of the player who just
    /// moved: mission or special-hand changes, then the played cards (status 1) or a pass (status
    /// 2). Unless the message is flagged as the last turn, it then converts the deadline, refreshes
    /// pass markers, re-shows the last table play, rebuilds the local hand when it is the local
    /// player's turn, and starts the next turn or round.
    /// </summary>
    public static void newTurn(SFSObject dataObject)
    {
        GameTips.Instance.gameTipsShow(false);
        PopupManager.HidePopups("LoadingPopup", "NewResultPopup");
        int cardStatus = dataObject.GetInt(ServerConstant.PLAYING_STATUS);
        int turnByUserID = dataObject.GetInt(ServerConstant.PLAYING_USER_ID);
        int turnByServerSeat = dataObject.GetInt(ServerConstant.PLAYING_SEAT);
        int maxPlayers = dataObject.GetInt(ServerConstant.MAXIMUM_ROOM_PLAYER);
        bool extraRule = dataObject.GetBool(ServerConstant.IS_EXTRA_RULE);
        bool speedRoom = dataObject.GetBool(ServerConstant.FAST_ROOM);
        bool vipRoom = dataObject.GetBool(ServerConstant.VIP_ROOM);

        int localIndex = -1;
        // A negative acting user ID means there is no previous action to apply, so localIndex
        // stays -1 and the whole first stage is skipped.
        if (turnByUserID >= 0)
        {
            for (int i = 0; i < 4; i++)
            {
                if (GameManager.Instance.Players[i].PlayerID == -1)
                {
                    continue;
                }

                if (GameManager.Instance.Players[i].PlayerID == turnByUserID)
                {
                    localIndex = i;
                    break;
                }
            }
        }

        if (localIndex != -1)
        {
            //  make mission obtained
            ISFSObject specialStatus = dataObject.GetSFSObject(ServerConstant.SEATS_INFO).GetSFSObject(turnByServerSeat.ToString());
            // The mission counts as obtained only when its flag goes from false to true between
            // the previous and current state, so repeated messages do not raise it twice.
            if (!specialStatus.GetBool(ServerConstant.PREV_MISSION) && specialStatus.GetBool(ServerConstant.CURRENT_MISSION))
            {
                GameManager.Instance.MissionObtained(localIndex);
            }

            // Got special hand
            if (specialStatus.GetInt(ServerConstant.PREVIOUS_SPECIAL_HAND) != specialStatus.GetInt(ServerConstant.CURRENT_SPECIAL_HAND))
            {
                int baseSpecialHand = specialStatus.GetInt(ServerConstant.PREVIOUS_SPECIAL_HAND);
                int specialHand = specialStatus.GetInt(ServerConstant.CURRENT_SPECIAL_HAND);

                if (specialHand == 5 || specialHand == 10)
                {
                    //  Drgon Modifier
                    GameManager.Instance.DragonModifier = specialHand;
                }
                else
                {
                    //  Special Hand Modifier
                    GameManager.Instance.SpecialHandObtained(localIndex, specialHand / baseSpecialHand, specialHand);
                }
            }

            GameManager.Instance.JokerDeleteCard(localIndex);

            string[] cards = dataObject.GetUtfStringArray(ServerConstant.PLAYING_CARDS);
            // For an opponent, the server's card codes are written onto that seat's first n
            // face-down hand objects in order, and those objects are played. For the local player,
            // the matching cards are collected from the hand by code.
            if (cardStatus == 1)
            {
                List<CardObject> listCardObjects = new List<CardObject>();
                if (localIndex != 0)
                {
                    for (int i = 0; i < cards.Length; i++)
                    {
                        GameManager.Instance.AssignCardsValue(localIndex, i, cards[i]);
                        listCardObjects.Add(GameManager.Instance.Players[localIndex].HandCardObject[i]);
                    }

                    GameManager.Instance.PlayCards(localIndex, listCardObjects);
                }
                else
                {
                    for (int i = 0; i < GameManager.Instance.Players[0].HandCardObject.Count; i++)
                    {
                        for (int j = 0; j < cards.Length; j++)
                        {
                            if (GameManager.Instance.Players[0].HandCardObject[i].CardCode == cards[j])
                            {
                                listCardObjects.Add(GameManager.Instance.Players[0].HandCardObject[i]);
                                break;
                            }
                        }
                    }
                }
            }
            else if (cardStatus == 2)
            {
                if (localIndex != 0)
                {
                    GameManager.Instance.Pass(localIndex);
                }
                else
                {
                    // A local pass is applied only if the pass marker is not already showing, so
                    // the same pass is not applied twice.
                    if (!GameManager.Instance.Players[0].PassObject.activeInHierarchy)
                    {
                        GameManager.Instance.Pass(localIndex);
                    }
                }
            }
        }

        // On a last-turn message, handling stops once the final action has been applied: there is
        // no timer, turn or round update.
        bool autoPassStatus = dataObject.GetBool(ServerConstant.IS_LAST_TURN);
        if (autoPassStatus)
        {
            return;
        }

        int serverRound = dataObject.GetInt(ServerConstant.ROUND);
        int passCount = dataObject.GetInt(ServerConstant.TURN);
        int turnUserID = dataObject.GetInt(ServerConstant.USER_ID);
        long serverTime = dataObject.GetLong(ServerConstant.SERVER_TIME);
        // Converts the server timestamp in milliseconds to local seconds. For example, with a
        // stored pair of 100000 ms and 50 s and a message at 102500 ms, the local time is 52.5. A
        // TIME of 15 gives a deadline of 67.5, and at a Time.time of 53 the timer is 14.5. The
        // timer is capped at 15.
        float ServerTimeToLocalTime = (serverTime - ServerManager.Instance.LastServerTime) / 1000f + ServerManager.Instance.LastLocalTime;
        float localDeadline = ServerTimeToLocalTime + dataObject.GetInt(ServerConstant.TIME);
        float timer = Mathf.Min(15f, localDeadline - Time.time);

        // The clock pair is re-anchored on each turn, so the next conversion only spans the gap
        // since this message.
        ServerManager.Instance.LastLocalTime = Time.time;
        ServerManager.Instance.LastServerTime = serverTime;

        int startIndex = dataObject.GetInt(ServerConstant.CURRENT_SEAT);
        int newStartindex = dataObject.GetInt(ServerConstant.MY_SEAT);
        int cardsByLastPlay = dataObject.GetInt(ServerConstant.TOTAL_PLAY_CARDS);
        string[] myRemainCards = dataObject.GetUtfStringArray(ServerConstant.MY_CARDS);

        int turnLocalIndex = -1;
        for (int i = 0; i < 4; i++)
        {
            if (GameManager.Instance.Players[i].PlayerID == turnUserID)
            {
                turnLocalIndex = i;
                break;
            }
        }

        ISFSObject playerDataObject = dataObject.GetSFSObject(ServerConstant.SEATS_INFO);

        //  패스가 아닌 플레이어도 Pass 여부를 보여줌
        for (int i = 0; i < 4; i++)
        {
            ISFSObject pD = playerDataObject.GetSFSObject(i.ToString());
            // Seats that have no entry in the seat info are skipped.
            if (pD == null)
            {
                continue;
            }

            int viewIndex = GameManager.Instance.getSeatIndex(i);

            if (!GameManager.Instance.Players[viewIndex].IsWaiting)
            {
                bool playerPassingStatus = pD.GetBool(ServerConstant.PASS_TURN);
                if (serverRound == GameManager.Instance.ServerRound)
                {
                    GameManager.Instance.Players[viewIndex].PassObject.SetActive(playerPassingStatus);
                }
            }
        }

        GameManager.Instance.GameStartNotification.SetActive(false);
        GameManager.Instance.tournaPannel.SetActive(false);

        int cardByLastPlayIndex = -1;
        string lastPlayKey = string.Empty;
        string[] lastPlayedCard = null;

        // Looks back through the other three seats in reverse order from the current one, wrapping
        // around, and stops at the first one with a non-empty last play. For example, with
        // startIndex 2, i runs 5, 4, 3, so the seats checked are 1, 0 and 3.
        for (int i = startIndex + 4 - 1; i > startIndex; i--)
        {
            int turnIndex = i % 4;
            if (turnIndex == 0)
            {
                lastPlayKey = ServerConstant.SEAT_1_LAST_PlAYING_CARD;
            }
            else if (turnIndex == 1)
            {
                lastPlayKey = ServerConstant.SEAT_2_LAST_PlAYING_CARD;
            }
            else if (turnIndex == 2)
            {
                lastPlayKey = ServerConstant.SEAT_3_LAST_PlAYING_CARD;
            }
            else
            {
                lastPlayKey = ServerConstant.SEAT_4_LAST_PlAYING_CARD;
            }

            lastPlayedCard = dataObject.GetUtfStringArray(lastPlayKey);

            if (lastPlayedCard.Length > 0)
            {
                cardByLastPlayIndex = turnIndex;

                int lastPlayLocalIndex = GameManager.Instance.getSeatIndex(cardByLastPlayIndex);
                GameManager.Instance.LastTurn = lastPlayLocalIndex;

                // Because the loop breaks right after scheduling, lastPlayedCard is not reassigned
                // before the delayed table redraw reads it.
                CapsaUtilities.CallDelayedMethod(1f, () =>
                {
                    GameManager.Instance.InitializeTableCard(lastPlayLocalIndex, lastPlayedCard);
                });

                break;
            }

            if (turnIndex == startIndex)
            {
                break;
            }
        }

        // When it is the local player's turn in a running game, the hand is rebuilt from the
        // server's list. Group information is saved before the card objects are destroyed and
        // loaded back afterwards, so the player's groupings are restored on the new objects.
        if (turnLocalIndex == 0 && GameManager.Instance.IsPlaying && !GameManager.Instance.Players[0].IsWaiting)
        {
            GameManager.Instance.SaveGroupInformation();
            GameManager.Instance.DestroyCardObject(0);
            for (int i = 0; i < myRemainCards.Length; i++)
            {
                GameManager.Instance.InitializePlayerCards(0, i, myRemainCards.Length, false, myRemainCards[i]);
            }
            GameManager.Instance.LoadGroupInformation();

            // The lowest single card is worked out again from the rebuilt hand.
            GameManager.Instance.Players[0].LowestCard = CapsaUtilities.GetLowestSingleCard(GameManager.Instance.Players[0].HandCardObject);
        }

        // When no cards were played last, FirstTurn is set.
        if (cardsByLastPlay <= 0)
        {
            GameManager.Instance.FirstTurn = true;
        }

        GameManager.Instance.CurrentCardPlay = cardsByLastPlay;

        // A round number above the stored one starts a new round after a 1 s delay, and its timer
        // is shortened by that same second. Otherwise the turn moves on right away with the full
        // timer.
        if (serverRound > GameManager.Instance.ServerRound)
        {
            //  message를 빨리 받을 경우에 대한 예외처리
            CapsaUtilities.CallDelayedMethod(1f, () =>
            {
                GameManager.Instance.NewRound(turnLocalIndex, timer - 1f);
            });
        }
        else
        {
            GameManager.Instance.NewTurn(turnLocalIndex, timer);
        }

        GameManager.Instance.ServerRound = serverRound;

        // setAleadyAct is called only when the new turn belongs to the local player.
        if (turnLocalIndex == 0)
        {
            GameManager.Instance.setAleadyAct();
        }
    }

    /// <summary>
    /// Applies a play by the player whose user ID matches. As in newTurn, an opponent's face-down
    /// hand objects take the played codes by position and are played, while for the local player
    /// the matching cards are collected from the hand by code.
    /// </summary>
    public static void playCard(SFSObject dataObject)
    {
        int playerID = dataObject.GetInt(ServerConstant.USER_ID);
        string[] cardsCode = dataObject.GetUtfStringArray(ServerConstant.CARDS);

        int localIndex = -1;

        for (int i = 0; i < 4; i++)
        {
            if (GameManager.Instance.Players[i].PlayerID == playerID)
            {
                localIndex = i;
                break;
            }
        }

        List<CardObject> listCardObjects = new List<CardObject>();

        if (localIndex != 0)
        {
            for (int j = 0; j < cardsCode.Length; j++)
            {
                GameManager.Instance.AssignCardsValue(localIndex, j, cardsCode[j]);
                listCardObjects.Add(GameManager.Instance.Players[localIndex].HandCardObject[j]);
            }

            GameManager.Instance.PlayCards(localIndex, listCardObjects);
        }
        else
        {
            for (int i = 0; i < GameManager.Instance.Players[0].HandCardObject.Count; i++)
            {
                for (int j = 0; j < cardsCode.Length; j++)
                {
                    if (GameManager.Instance.Players[0].HandCardObject[i].CardCode == cardsCode[j])
                    {
                        listCardObjects.Add(GameManager.Instance.Players[0].HandCardObject[i]);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows a pass for the player whose user ID matches; for the local player, it is skipped when
    /// the pass marker is already active.
    /// </summary>
    public static void passTurn(SFSObject dataObject)
    {
        int playerID = dataObject.GetInt(ServerConstant.USER_ID);

        int localIndex = -1;
        for (int i = 0; i < 4; i++)
        {
            if (GameManager.Instance.Players[i].PlayerID == playerID)
            {
                localIndex = i;
                break;
            }
        }

        // A local pass is applied only if the pass marker is not already showing, so the same pass
        // is not applied twice.
        if (localIndex != 0)
        {
            GameManager.Instance.Pass(localIndex);
        }
        else
        {
            if (!GameManager.Instance.Players[0].PassObject.activeInHierarchy)
            {
                GameManager.Instance.Pass(localIndex);
            }
        }
    }
    #endregion

    #region game result-related function
    /// <summary>
    /// Shows the tournament result. The four ranking entries are read in order, and only the local
    /// player's entry is pushed into the popup: a positive gain counts as a win, the ranking is the
    /// loop index plus one, and the player's coins are set from the final balance.
    /// </summary>
    public static void tournamentGameResult(SFSObject dataObject)
    {
        string rank = string.Empty;

        int[] userID = new int[4];
        long[] winningMoney = new long[4];
        long[] moneyAccount = new long[4];
        int[] currentLevel = new int[4];
        int[] earnExp = new int[4];
        bool[] isLvUp = new bool[4];
        bool[] islose = new bool[4];
        int[] cardsLeft = new int[4];

        GameManager.Instance.InitializationFinish = false;

        TournamentResultPopup tournamentResultPopup = PopupManager.ShowPopup("TournamentResultPopup") as TournamentResultPopup;

        for (int i = 0; i < 4; i++)
        {
            // The loop index picks the rank key: 0 gives RANK_1, and so on up to 3, which gives
            // RANK_4.
            rank = (i == 0) ? ServerConstant.RANK_1 : ((i == 1) ? ServerConstant.RANK_2 : ((i == 2) ? ServerConstant.RANK_3 : ServerConstant.RANK_4));

            ISFSObject playerFinalState = dataObject.GetSFSObject(rank);

            userID[i] = playerFinalState.GetInt(ServerConstant.USER_ID);
            winningMoney[i] = playerFinalState.GetLong(ServerConstant.GAIN_COIN);
            moneyAccount[i] = playerFinalState.GetLong(ServerConstant.COINS);
            currentLevel[i] = playerFinalState.GetInt(ServerConstant.LEVEL);
            earnExp[i] = playerFinalState.GetInt(ServerConstant.EXP);
            isLvUp[i] = playerFinalState.GetBool(ServerConstant.IS_LEVEL_UP);
            islose[i] = playerFinalState.GetBool(ServerConstant.MISSION_OBTAIN);
            cardsLeft[i] = playerFinalState.GetInt(ServerConstant.TOTAL_CARDS_LEFT);

            // The seat stored in each rank entry is mapped to a local slot; slot 0 marks the local
            // player's row.
            int playerIndex = GameManager.Instance.getSeatIndex(playerFinalState.GetInt(ServerConstant.SEAT_INDEX));

            if(playerIndex == 0)
            {
                if(winningMoney[i] > 0)
                {
                    tournamentResultPopup.loseORwin = true;
                }
                else
                {
                    tournamentResultPopup.loseORwin = false;
                }
                tournamentResultPopup.myRanking = i+1;
                tournamentResultPopup.winCoins = winningMoney[i];
                ServerManager.Instance.PlayerData.InHandMoney = moneyAccount[i];
                tournamentResultPopup.setLocalize();
            }
        }

        SoundManager.instance.Play(SoundManager.Channel.SFX, "Result Screen");
    }

    /// <summary>
    /// Fills the result popup's winner and loser columns from the four ranking entries. It then
    /// centres both columns, switches to the dragon layout when the dragon modifier is 5 or 10,
    /// updates each seat's coins and level, and restarts the game after 1 s.
    /// </summary>
    public static void gameResult(SFSObject dataObject)
    {
        string rank = string.Empty;

        int[] userID = new int[4];
        long[] winningMoney = new long[4];
        long[] moneyAccount = new long[4];
        int[] currentLevel = new int[4];
        int[] earnExp = new int[4];
        bool[] isLvUp = new bool[4];
        bool[] islose = new bool[4];
        int[] cardsLeft = new int[4];

        GameManager.Instance.InitializationFinish = false;

        NewResultPopup newResultPopup = PopupManager.ShowPopup("NewResultPopup") as NewResultPopup;

        // The dragon modifier is replaced only when the result carries one; otherwise the value
        // set during play by getSpecialHand or newTurn is kept.
        if(dataObject.ContainsKey(ServerConstant.DRAGON_MODIFIER))
        {
            GameManager.Instance.DragonModifier = dataObject.GetInt(ServerConstant.DRAGON_MODIFIER);
        }

        int cntPlayer = 0;

        for (int j = 0; j < 4; j++)
        {
            if (GameManager.Instance.Players[j].PlayerID != -1 && !GameManager.Instance.Players[j].IsWaiting)
            {
                cntPlayer++;
            }

            // The first three winner and loser slots are hidden before filling, so slots left over
            // from an earlier result do not show.
            if (j < 3)
            {
                newResultPopup.WResult[j].gameObject.SetActive(false);
                newResultPopup.LResult[j].gameObject.SetActive(false);
            }
        }

        int winCnt = 0;
        int loseCnt = 0;
        for (int i = 0; i < 4; i++)
        {
            rank = (i == 0) ? ServerConstant.RANK_1 : ((i == 1) ? ServerConstant.RANK_2 : ((i == 2) ? ServerConstant.RANK_3 : ServerConstant.RANK_4));

            ISFSObject playerFinalState = dataObject.GetSFSObject(rank);

            userID[i] = playerFinalState.GetInt(ServerConstant.USER_ID);
            winningMoney[i] = playerFinalState.GetLong(ServerConstant.GAIN_COIN);
            moneyAccount[i] = playerFinalState.GetLong(ServerConstant.COINS);
            currentLevel[i] = playerFinalState.GetInt(ServerConstant.LEVEL);
            earnExp[i] = playerFinalState.GetInt(ServerConstant.EXP);
            isLvUp[i] = playerFinalState.GetBool(ServerConstant.IS_LEVEL_UP);
            islose[i] = playerFinalState.GetBool(ServerConstant.MISSION_OBTAIN);
            cardsLeft[i] = playerFinalState.GetInt(ServerConstant.TOTAL_CARDS_LEFT);

            int playerIndex = GameManager.Instance.getSeatIndex(playerFinalState.GetInt(ServerConstant.SEAT_INDEX));

            PlayerObject playerObject = GameManager.Instance.Players[playerIndex];
            // Rank entries for empty slots, players waiting for the next game, or a user ID of -1
            // are skipped and take no column slot.
            if (playerObject.PlayerID == -1 || playerObject.IsWaiting || userID[i] == -1)
            {
                continue;
            }

            // A positive gain places the player in the next free winner slot; any other gain goes
            // to the next free loser slot. winCnt and loseCnt count these slots separately.
            if (winningMoney[i] > 0)
            {
                newResultPopup.WNickname[winCnt].text = playerFinalState.GetUtfString(ServerConstant.NICKNAME);
                newResultPopup.WLevelText[winCnt].text = "Lv." + currentLevel[i];
                newResultPopup.WResult[winCnt].gameObject.SetActive(true);

                // The mission and special-hand multipliers are shown only for the first-ranked
                // entry, and only when they are above 1.
                if (i == 0)
                {
                    if (playerObject.MissionModifier > 1)
                    {
                        newResultPopup.WinnerMission.SetActive(true);
                        newResultPopup.WinnerMissionModifier.text = "x" + playerObject.MissionModifier;
                    }
                    else
                    {
                        newResultPopup.WinnerMission.SetActive(false);
                    }

                    if(playerObject.SpecialModifier > 1)
                    {
                        newResultPopup.WinnerSpecial.SetActive(true);
                        newResultPopup.WinnerSpecialModifier.text = "x" + playerObject.SpecialModifier;
                    }
                    else
                    {
                        newResultPopup.WinnerSpecial.SetActive(false);
                    }
                }

                if (isLvUp[i])
                {
                    newResultPopup.WLevelUpAnimation(winCnt);
                }


                newResultPopup.setChipValue(winningMoney[i], winCnt, true);
                newResultPopup.wLevelupAni(winCnt);

                // profile pic
                newResultPopup.WProfilePicture[winCnt].texture = playerObject.Photo.texture;
                newResultPopup.WProfilePicture[winCnt].SetNativeSize();

                winCnt++;
            }
            else
            {
                newResultPopup.LNickname[loseCnt].text = playerFinalState.GetUtfString(ServerConstant.NICKNAME);

                newResultPopup.CardRemainingText[loseCnt].text = cardsLeft[i].ToString();
                newResultPopup.setPenalChip(loseCnt, cardsLeft[i]);

                newResultPopup.LLevelText[loseCnt].text = "Lv." + currentLevel[i];

                // A coin balance of zero or less shows an extra image on that loser slot.
                if (moneyAccount[i] <= 0)
                    newResultPopup.viewPasanImg(loseCnt);

                newResultPopup.LResult[loseCnt].gameObject.SetActive(true);

                if (isLvUp[i])
                {
                    newResultPopup.LLevelUpAnimation(loseCnt);
                }


                // Loser gains are zero or negative, so they are negated to show their size: -300
                // is shown as 300.
                newResultPopup.setChipValue(winningMoney[i]*-1, loseCnt, false);
                newResultPopup.LProfilePicture[loseCnt].texture = playerObject.Photo.texture;
                newResultPopup.LProfilePicture[loseCnt].SetNativeSize();

                if (moneyAccount[i] <= 0)
                    newResultPopup.viewPasanImg(loseCnt);

                loseCnt++;
            }

            // The seat's coin label and level are updated for every listed player, and the local
            // player's experience and coins are also written to PlayerData.
            playerObject.CoinLabel.text = CapsaUtilities.ConvertDisplayNumber(moneyAccount[i]);
            playerObject.SetLevel(currentLevel[i]);

            if (playerIndex == 0)
            {
                ServerManager.Instance.PlayerData.PlayerEXP = earnExp[i];
                ServerManager.Instance.PlayerData.InHandMoney = moneyAccount[i];
            }
        }

        // Centres the slots at a spacing of 210 using integer arithmetic. Three slots give offsets
        // of -210, 0 and 210; two slots give -105 and 105.
        for (int k = 0; k < winCnt; k++)
        {
            newResultPopup.WResult[k].localPosition = new Vector3((((winCnt - 1) * 210) / 2) * -1 + (k * 210), 0f, 0f);
        }

        for (int k = 0; k < loseCnt; k++)
        {
            newResultPopup.LResult[k].localPosition = new Vector3((((loseCnt - 1) * 210) / 2) * -1 + (k * 210), 0f, 0f);
        }

        // A dragon result moves the winner and loser value blocks, runs the coin effect with the
        // modifier, and shows the dragon cards from the message.
        if (GameManager.Instance.DragonModifier == 5 
            || GameManager.Instance.DragonModifier == 10)
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "DSS_Effect_Win");
            string[] dragonArray = dataObject.GetUtfStringArray(ServerConstant.DRAGON_CARDS);

            newResultPopup.WinValueMain.transform.localPosition = new Vector3(10, 171, 0);
            newResultPopup.LoseValueMain.transform.localPosition = new Vector3(10, -151, 0);

            newResultPopup.SetCoinEvent(GameManager.Instance.DragonModifier);
            newResultPopup.setCardViewDrgons(dragonArray);
        }
        else
        {
            SoundManager.instance.Play(SoundManager.Channel.SFX, "Result Screen");
        }

        newResultPopup.dropDlgAnimation();

        // The table is restarted 1 s after the popup's drop animation starts.
        CapsaUtilities.CallDelayedMethod(1f, () =>
        {
            GameManager.Instance.RestartGame();
        });
    }

    #endregion

    #region server connect-disconnect-exit function
    /// <summary>
    /// Leaves the room after a 3 s delay.
    /// </summary>
    public static void bankruptLeave()
    {
        GameManager.Instance.ExitRoom(3f);
    }

    /// <summary>
    /// Only the error case is handled: the first error message is shown, and the main menu scene is
    /// loaded 3 s later.
    /// </summary>
    public static void joinRoom(SFSObject dataObject)
    {
        if (dataObject.ContainsKey(ServerConstant.ERROR_CODE))
        {
            PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[0]);

            CapsaUtilities.CallDelayedMethod(3.0f, () =>
            {
                SceneManager.LoadScene("MainMenuScene");
            });
        }
    }

    /// <summary>
    /// Handles the reply to the CURRENT_GAME_INFO request that roomInfomation sends on reconnect.
    /// It rebuilds and sorts the local hand, redraws the last table play, records that play as the
    /// last player's PlayedCard, and starts the current turn with the converted deadline.
    /// </summary>
    public static void currentGameInfo(SFSObject dataObject)
    {
        GameManager.Instance.GameStartNotification.SetActive(false);
        GameManager.Instance.tournaPannel.SetActive(false);
        PopupManager.HidePopups("LoadingPopup", "NewResultPopup");
        int serverRound = dataObject.GetInt(ServerConstant.ROUND);
        int passCount = dataObject.GetInt(ServerConstant.TURN);
        int startIndex = dataObject.GetInt(ServerConstant.CURRENT_SEAT);
        long serverTime = dataObject.GetLong(ServerConstant.SERVER_TIME);
        // This uses the same millisecond-to-local conversion as newTurn, based on the clock pair
        // that roomInfomation has just stored; the pair is then re-anchored.
        float ServerTimeToLocalTime = (serverTime - ServerManager.Instance.LastServerTime) / 1000f + ServerManager.Instance.LastLocalTime;
        float localDeadline = ServerTimeToLocalTime + dataObject.GetInt(ServerConstant.TIME);
        float timer = Mathf.Min(15f, localDeadline - Time.time);

        ServerManager.Instance.LastLocalTime = Time.time;
        ServerManager.Instance.LastServerTime = serverTime;

        int cardsByLastPlay = dataObject.GetInt(ServerConstant.TOTAL_PLAY_CARDS);
        string[] myRemainCards = dataObject.GetUtfStringArray(ServerConstant.MY_CARDS);

        for (int i = 0; i < myRemainCards.Length; i++)
        {
            GameManager.Instance.InitializePlayerCards(0, i, myRemainCards.Length, false, myRemainCards[i]);
        }

        // The hand is sorted once it is rebuilt, and the lowest single card is worked out from the
        // sorted hand.
        GameManager.Instance.SortCardObject(0, false);
        GameManager.Instance.Players[0].LowestCard = CapsaUtilities.GetLowestSingleCard(GameManager.Instance.Players[0].HandCardObject);

        int cardByLastPlayIndex = -1;
        string lastPlayKey = string.Empty;
        string[] lastPlayedCard = null;

        // Uses the same backward scan through the other three seats as newTurn, with the key
        // chosen by i % 4.
        for (int i = startIndex + 4 - 1; i > startIndex; i--)
        {
            if (i % 4 == 0)
            {
                lastPlayKey = ServerConstant.SEAT_1_LAST_PlAYING_CARD;
            }
            else if (i % 4 == 1)
            {
                lastPlayKey = ServerConstant.SEAT_2_LAST_PlAYING_CARD;
            }
            else if (i % 4 == 2)
            {
                lastPlayKey = ServerConstant.SEAT_3_LAST_PlAYING_CARD;
            }
            else
            {
                lastPlayKey = ServerConstant.SEAT_4_LAST_PlAYING_CARD;
            }

            lastPlayedCard = dataObject.GetUtfStringArray(lastPlayKey);

            if (lastPlayedCard.Length > 0)
            {
                cardByLastPlayIndex = i % 4;

                int lastPlayLocalIndex = GameManager.Instance.getSeatIndex(cardByLastPlayIndex);
                GameManager.Instance.LastTurn = lastPlayLocalIndex;

                CapsaUtilities.CallDelayedMethod(1f, () =>
                {
                    GameManager.Instance.InitializeTableCard(lastPlayLocalIndex, lastPlayedCard);
                });

                break;
            }

            if (i % 4 == startIndex)
            {
                break;
            }
        }

        int localIndex = -1;
        // When the last play had cards, that seat becomes LastTurn and gets code-only CardObjects
        // for its PlayedCard. With no cards, FirstTurn is set.
        if (cardsByLastPlay > 0)
        {
            localIndex = GameManager.Instance.getSeatIndex(cardByLastPlayIndex);
            GameManager.Instance.LastTurn = localIndex;

            List<CardObject> playedCardObjcts = new List<CardObject>();
            for (int i = 0; i < lastPlayedCard.Length; i++)
            {
                playedCardObjcts.Add(new CardObject { CardCode = lastPlayedCard[i] });
            }

            GameManager.Instance.Players[localIndex].PlayedCard = playedCardObjcts;
        }
        else
        {
            GameManager.Instance.FirstTurn = true;
        }

        // startIndex is the server seat whose turn it is now; IsPlaying and ServerRound are set
        // before NewTurn starts its timer.
        int turnLocalIndex = GameManager.Instance.getSeatIndex(startIndex);
        GameManager.Instance.CurrentCardPlay = cardsByLastPlay;
        GameManager.Instance.IsPlaying = true;
        GameManager.Instance.ServerRound = serverRound;
        GameManager.Instance.NewTurn(turnLocalIndex, timer);

        if (!GameManager.Instance.IsAutoMode)
        {
            GameManager.Instance.AutoPlay_Click(false);
        }
    }
    #endregion

    #region other player message
    /// <summary>
    /// Closes any open decoration popup and shows the first server message from the reply.
    /// </summary>
    public static void buyDeco(SFSObject dataObject)
    {
        DecorationPopup decorationPopup = PopupManager.GetPopup("DecorationPopup", false) as DecorationPopup;

        if (decorationPopup != null)
        {
            decorationPopup.LoadingIcon.SetActive(false);
            decorationPopup.Hide();
        }

        string errorMessage = dataObject.GetUtfString(ServerConstant.ERROR_CODE);

        PopupManager.ShowNotificationPopup(dataObject.GetUtfStringArray(ServerConstant.ERROR_MESSAGE)[0]);
    }

    /// <summary>
    /// Closes any open decoration popup, then hands the item, sender, receiver list and sender's
    /// coins to GiveDecorationItem.
    /// </summary>
    public static void getDeco(SFSObject dataObject)
    {
        DecorationPopup decorationPopup = PopupManager.GetPopup("DecorationPopup", false) as DecorationPopup;

        if (decorationPopup != null)
        {
            decorationPopup.LoadingIcon.SetActive(false);
            decorationPopup.Hide();
        }

        int decoID = dataObject.GetInt(ServerConstant.DECO_ID);
        int senderID = dataObject.GetInt(ServerConstant.SENDER_ID);
        int[] receiverIDs = dataObject.GetIntArray(ServerConstant.USER_LIST);
        long senderMoney = dataObject.GetLong(ServerConstant.COINS);

        // The sender, the receivers, the sender's money and the item are all applied together
        // from one server reply.
        GameManager.Instance.GiveDecorationItem(senderID, receiverIDs, senderMoney, decoID);
    }

    /// <summary>
    /// Messages from blocked senders are dropped completely, including from the chat log. The local
    /// player's own echoed message clears the chat loading icon.
    /// </summary>
    public static void getRoomMessage(SFSObject dataObject)
    {
        ChatPopup chatPopup = PopupManager.GetPopup("ChatPopup") as ChatPopup;

        int playerID = dataObject.GetInt(ServerConstant.SENDER_ID);
        if (!ServerManager.Instance.BlockedChatID.Contains(playerID))
        {
            int serverIndex = dataObject.GetInt(ServerConstant.SEAT_INDEX);
            string nickname = dataObject.GetUtfString(ServerConstant.NICKNAME);
            string timeLabel = dataObject.GetUtfString(ServerConstant.TIME);
            string txtMessage = dataObject.GetUtfString(ServerConstant.MESSAGE);

            if (playerID == ServerManager.Instance.PlayerID)
            {
                chatPopup.LoadingIcon.SetActive(false);
            }

            chatPopup.NewMessage(timeLabel, nickname, txtMessage);

            int localIndex = GameManager.Instance.getSeatIndex(serverIndex);

            // Slot 0 is the local player and gets no bubble, so bubble indices start at the other
            // slots: local slot 2 uses bubble 1.
            if (localIndex != 0)
            {
                GameManager.Instance.ShowChatBubble(localIndex - 1, txtMessage);
            }
        }
    }

    /// <summary>
    /// Plays a sender's emoticon on their mapped slot, including the local player's slot; blocked
    /// senders are ignored. The integer ID is cast straight to the Emoticon enum.
    /// </summary>
    public static void getRoomExpresion(SFSObject dataObject)
    {
        int playerID = dataObject.GetInt(ServerConstant.SENDER_ID);
        if (!ServerManager.Instance.BlockedChatID.Contains(playerID))
        {
            int serverIndex = dataObject.GetInt(ServerConstant.SEAT_INDEX);
            Emoticon emoticonNumber = (Emoticon)dataObject.GetInt(ServerConstant.EXPRESION_ID);

            int localIndex = GameManager.Instance.getSeatIndex(serverIndex);
            GameManager.Instance.Players[localIndex].PlayEmoticon(emoticonNumber);
        }
    }

    /// <summary>
    /// Leaves the room after 4 s and sets the kick flag on the player's buff list.
    /// </summary>
    public static void youGotKicked()
    {
        GameManager.Instance.ExitRoom(4f);
        ServerManager.Instance.playerBuffList.kickStatus = true;
    }

    /// <summary>
    /// For each of the four server seat entries, finds the active, non-waiting slot with the same
    /// user ID and shows the balance left after the fee. Entries with no matching slot change
    /// nothing.
    /// </summary>
    public static void collectTournamentFee(SFSObject dataObject)
    {
        for (int i = 0; i < 4; i++)
        {
            ISFSObject playerDataObject = dataObject.GetSFSObject(i.ToString());

            int playerID = playerDataObject.GetInt(ServerConstant.USER_ID);
            long money = playerDataObject.GetLong(ServerConstant.COINS);

            for (int j = 0; j < 4; j++)
            {
                PlayerObject playerObject = GameManager.Instance.Players[j];
                if (playerObject.PlayerID == -1 || playerObject.IsWaiting)
                {
                    continue;
                }

                if (playerObject.PlayerID != playerID)
                {
                    continue;
                }

                playerObject.CoinLabel.text = CapsaUtilities.ConvertDisplayNumber(money);

            }
        }
    }
    #endregion
}
