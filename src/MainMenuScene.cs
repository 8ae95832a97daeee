/*
 * Drives the main menu. Start localizes the labels, requests user data and buffs from
 * ServerManager, picks the background and a random girl portrait, starts the looping glass shine,
 * and decides which one-off popups to show. The other public methods are button handlers that play
 * the click sound and then open a popup or load another scene. Play and find-room first require
 * the master server connection. Update polls the Android back key each frame, and OnLeaveScene
 * detaches the friend HUD before the base scene cleanup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System;

public class MainMenuScene : Scene
{
    [SerializeField] private Image mainMenuBG;
    [SerializeField] private Image MainMenuTitleBG;
    public Image capsagirlImage;
    public Image GlassEffect;
    public GameObject vipGirlTag;

    public ProfileObject PlayerProfile;

    public GameObject TournamentTooltip;
    public Text TournamentNotification;
    public GameObject SignUpIcon;
    public GameObject TutorialIcon;
    public GameObject guestSignupPanel;
    public Text signupText;
    public Text getText;
    public Text fristText;
    public Text[] eventText;
    [SerializeField] private SpecialEvetButtonList specialEventButtonList;

    public FriendHUD MainFriendHUD;

    public Text FriendPlayerText;
    public Text PlayNowText;
    public Text FindRoomText;
    public Text TournamentText;
    public Text InviteText;

    /// <summary>
    /// eventText must hold at least five entries, filled in order: play guide, gift, half-off,
    /// spin, free coin.
    /// </summary>
    public void SetupString()
    {
        FriendPlayerText.text = StringDataManager.GetString("SCENES", "MAIN_FRIENDS");
        PlayNowText.text = StringDataManager.GetString("SCENES", "MAIN_PLAYNOW");
        FindRoomText.text = StringDataManager.GetString("SCENES", "MAIN_FINDROOM");
        TournamentText.text = StringDataManager.GetString("SCENES", "MAIN_TOURNAMENT");
        InviteText.text = StringDataManager.GetString("SCENES", "MAIN_INVITE");
        eventText[0].text = StringDataManager.GetString("OTHER", "MAINMENU_PLAYGUIDE");
        eventText[1].text = StringDataManager.GetString("OTHER", "MAINMENU_GIFT");
        eventText[2].text = StringDataManager.GetString("OTHER", "MAINMENU_50OFF");
        eventText[3].text = StringDataManager.GetString("OTHER", "MAINMENU_SPIN");
        eventText[4].text = StringDataManager.GetString("OTHER", "MAINMENU_FREECOIN");
    }

    /// <summary>
    /// Being static, this keeps its value across scene reloads. Start opens the news web view only
    /// while it is 1 and today's date differs from the stored one.
    /// </summary>
    public static int showNews = 1;

    private void Start()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SetupString();

        ServerManager.Instance.GetUserData();
        ServerManager.Instance.GetUserBuff();

        LoadCapsaGirlImage();
        StartCoroutine(ShowGlassEffect());

        // Zeroes the ServerManager ping and fetch counters, as Loading does before it changes
        // scenes.
        ServerManager.Instance.pingCheckTime = 0;
        ServerManager.Instance.fetchCheckTime = 0;

        // Guests see the signup panel, whose last line shows SignupEvtData.facebookGold formatted
        // by ConvertDisplayNumber.
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            guestSignupPanel.SetActive(true);
            signupText.text = StringDataManager.GetString("SCENES", "MAIN_SIGNUP_BONUS_1");
            getText.text = StringDataManager.GetString("SCENES", "MAIN_SIGNUP_BONUS_2");
            fristText.text = string.Format(StringDataManager.GetString("SCENES", "MAIN_SIGNUP_BONUS_3"), CapsaUtilities.ConvertDisplayNumber(SignupEvtData.facebookGold));
        }
        else
        {
            guestSignupPanel.SetActive(false);
        }

        System.DateTime nowDate = System.DateTime.Now;
        int nowMonth = nowDate.Month;
        int nowDay = nowDate.Day;
        // Encodes today as month*100+day, so 7 March becomes 307. The year is ignored, so the same
        // day next year also matches.
        int showValue = (nowMonth * 100) + nowDay;

        // A value of 0 means no date is stored, which the check below treats as not shown today.
        int lastValue = PlayerPrefs.GetInt("WEBVIEWSHOW", 0);

        // A saved date of today keeps only the news popup closed.
        bool shownToday = lastValue > 0 && showValue == lastValue;

        ServerManager.nowLauncher = false;
        

        // The Indonesian language swaps in a different logo and fixes its size to 292 by 158.
        if (StringDataManager.ActiveLanguages == Languages.ID)
        {
            MainMenuTitleBG.sprite = Resources.Load<Sprite>("Images/Logo_new");
            MainMenuTitleBG.rectTransform.sizeDelta = new Vector2(292, 158);
        }

        // kickStatus is cleared before the message, so it shows once per kick and not on every
        // return to the menu.
        if (ServerManager.Instance.playerBuffList.kickStatus)
        {
            ServerManager.Instance.playerBuffList.kickStatus = false;
            // Color takes channels from 0 to 1, so 124 and 239 out of 255 become about 0.49 and
            // 0.94, with full blue.
            PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("OTHER", "SUPER_ADMIN_KICK_ROOM"), new Color(124.0f / 255.0f, 239.0f / 255.0f, 1));
        }

        if (showNews == 1 && !shownToday)
        {
            PopupManager.ShowPopup("WebViewPopup");
        }
        

    }

    private void Update()
    {
        ExitGame();
    }

    public void CheckGuestStatus()
    {
        // Works out the level from PlayerEXP; the tutorial icon shows up to level 2 and hides from
        // level 3 on.
        UserProfileData pData = ServerManager.Instance.PlayerData;
        if (CapsaUtilities.GetLevel(pData.PlayerEXP) <= 2)
        {
            TutorialIcon.SetActive(true);
        }
        else
            TutorialIcon.SetActive(false);
    }

    public void GoToPlayScene()
    {
        SoundManager.instance.PlayButtonSound();

		// Without a master connection, the click only restarts the server and stops, so the player
		// has to press again.
		if (!ServerManager.Instance.MServer.IsConnected) 
		{
			ServerManager.Instance.RestartMasterServer();
			return;
		}

        // Quick play needs at least MINIMUM_BET in hand. Otherwise the question popup's confirm
        // action loads StoreScene and sets openedTabs to 0.
        if (ServerManager.Instance.PlayerData.InHandMoney >= CapsaUtilities.MINIMUM_BET)
        {
            PopupManager.ShowLoadingPopup(StringDataManager.GetString("OTHER", "ENTERING"));
            ServerManager.Instance.MServer.Send(new Sfs2X.Requests.ExtensionRequest(ServerConstant.QUICK_PLAY, new Sfs2X.Entities.Data.SFSObject()));
        }
        else
        {
            PopupManager.ShowQuestionPopup(StringDataManager.GetString("NOTIFICATION", "ROOM_NO_COIN"), StringDataManager.GetString("OTHER", "STORE"), StringDataManager.GetString("OTHER", "CLOSE"), delegate {
                SceneManager.LoadScene("StoreScene");
                StoreScene.openedTabs = 0;
            });
        }
    }

    public void GoToFindRoomScene()
    {
		// Unlike GoToPlayScene, the connection check comes before the click sound, so a press
		// while disconnected is silent.
		if (!ServerManager.Instance.MServer.IsConnected) 
		{
			ServerManager.Instance.RestartMasterServer();
			return;
		}

        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("FindRoomScene");
    }

    public void GoToFriendsScene()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("FriendsScene");
    }

    public void GoToStoreScene()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("StoreScene");
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ExitGame()
    {
        if (AndroidKeyFunction.isBackButton())
        {
            PopupManager.ShowPopup("ExitPopup");            
        }
    }

    public void ShowSettingsPopup()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("SettingsPopup");
    }

    public void ShowCapsagirlPopup()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("CapsaGirlPopup");
    }
    public void Trial()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("SignInPopup");
    }
    public void LoadCapsaGirlImage()
    {
        // Any ActiveGirl above 0 counts as VIP, which shows the tag and the VIP background.
        if ((int)(ServerManager.Instance.PlayerData.ActiveGirl) > 0)
        {
            vipGirlTag.SetActive(true);
            mainMenuBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
        }
        else
        {
            vipGirlTag.SetActive(false);
            mainMenuBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }

        string[] girlString = new string[] { "Aerin", "Angelica", "Celestine", "Celina", "Eliza", "Silviana" };
        // The int overload of Random.Range excludes its maximum, so 0 to 5 picks one of the six
        // names.
        capsagirlImage.sprite = Resources.Load<Sprite>("Images/CapsaGirls/" + girlString[UnityEngine.Random.Range(0, 6)]);

        capsagirlImage.SetNativeSize();
    }   


    public IEnumerator ShowGlassEffect()
    {
        // Runs until the coroutine is stopped. Each pass snaps the shine to x -300, tweens it to
        // 300 over 2 seconds, then waits 30 seconds.
        while(true)
        { 
            GlassEffect.transform.localPosition = new Vector3(-300, 0, 0);
            GlassEffect.transform.DOLocalMove(new Vector3(300, 0, 0), 2f);
            yield return new WaitForSeconds(30);
        }
    }
    public void Gift_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("GiftBoxPopup");
    }
    public void LimitedOffer_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("LimitedOfferPopup");
    }
    public void DailySpin_Click()
    {
        SoundManager.instance.PlayButtonSound();
        // The result of ShowPopup is cast to SpinPopup, then given the button list and the stored
        // daily spin counts and day.
        SpinPopup popup = (SpinPopup)PopupManager.ShowPopup("SpinPopUp");
        popup.SetEventButtonList(specialEventButtonList);
        popup.SetAvailableCountText(specialEventButtonList.storedSpecialEventData.DailySpinLeft, specialEventButtonList.storedSpecialEventData.DailySpinTotal);
        popup.SetToggleValues(specialEventButtonList.storedSpecialEventData.DailySpinDay);
    }
    public void FreeCoin_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("FreeChargePopup");
    }
    public void SignUp_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("ForceSignUpPopup");
    }
    public void Invite_Click()
    {
        SoundManager.instance.PlayButtonSound();
        // The flag is stored in PlayerPrefs, so it carries over into FriendsScene.
        PlayerPrefs.SetInt("isInvite", 1);
        SceneManager.LoadScene("FriendsScene");
    }
    public void Message_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("MessagePopup");
    }
    public void Settings_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("SettingsPopup");
    }
    public void Tournament_Click()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("TournamentScene");
    }

    private static QuestionPopup.OnFinished wg;

    /// <summary>
    /// Shows the tournament tooltip for 2 seconds; it must be started with StartCoroutine for the
    /// wait to work.
    /// </summary>
    public IEnumerator ShowTournamentNotification()
    {
        TournamentTooltip.SetActive(true);
        yield return new WaitForSeconds(2f);
        TournamentTooltip.SetActive(false);
    }

    public void Tutorial_Click()
    {
        SoundManager.instance.PlayButtonSound();     
        PopupManager.ShowPopup("TutorialPopup");
    }

    public override void OnLeaveScene()
    {
        // Friend HUD delegates are removed before the base scene's leave logic runs.
        MainFriendHUD.RemoveDelegates();
        base.OnLeaveScene();
    }
}
