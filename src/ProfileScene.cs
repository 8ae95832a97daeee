/*
 * Drives the player profile screen by filling its texts, images and sliders from the shared
 * ServerManager.PlayerData and repainting them when server events arrive. Start paints whatever
 * player data is already cached, attaches its handlers and asks the server for fresh user data.
 * That reply lands in OnGetUserData, which replaces the shared data and repaints the same fields.
 * Three tabs switch content panels, and the property and achievement tabs fetch their data only
 * when opened. OnLeaveScene detaches every handler that Start or the property tab attached.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

/// <summary>
/// Derives from Scene and overrides its OnLeaveScene so the server handlers are detached before the
/// base class runs.
/// </summary>
public class ProfileScene : Scene {

    public Image profileRoomBG;
    public GameObject vipGirlPan;
    public GameObject vipTagImg;

    public Text LoginIndicator;
    public Text FBLoginIndicator;
    public Text GLoginIndicator;

    public Button SignInButton;
    public Button SignOutButton;

    public Text Nickname;
    public Text PersonalMessage;
    public Text InHandMoney;
    public Text TotalFriend;
    public Text CurrentCoins;
    public Slider PlayerEXP;
    public Text PlayerLevel;
    public Image PlayerLevelImage;
    public RawImage Photo;
    public Image ActiveGirlImage;
    public Text ActiveGirlName;
    public Text ActiveGirlNameRibbon;
    public Text ActiveGirlExpiryDate;
    public Text WinCount;
    public Text TotalMatchPlayed;
    public Text TournamentWinCount;
    public Text TotalTournamentPlay;
    public Text JoinDate;
    public Text PlayerID;
    public Text emptyProperty;
    public Text signInText;
    public Text signOutText;

    //property
    public RectTransform PropertyPanel;
    /// <summary>
    /// Page count from the last InitializeProperty; it is only assigned when the reply holds at
    /// least one item, so an empty reply leaves the old value.
    /// </summary>
    public int PropertyGridCount;
    /// <summary>
    /// Rebuilt on each load: index 0 is always FirstPropertyGrid, and later pages are prefab
    /// instances created under PropertyPanel.
    /// </summary>
    public List<ProfilePropertyContainer> PropertyGrid;
    public ProfilePropertyContainer FirstPropertyGrid;
    /// <summary>
    /// Set to the first page after every load and not changed elsewhere in this class.
    /// </summary>
    public ProfilePropertyContainer CurrentPropertyGrid;
    /// <summary>
    /// One dot per page; the active page is drawn with alpha 255, the others with alpha 100.
    /// </summary>
    public Image[] PageIndicator;

    public ProfilePropertyItem CurrentItem;

    public AchievementPageNavigation AchievementPages;

    public GameObject HistoryContent;
    public GameObject PropertyContent;
    public GameObject ArchiveContent;

    public Image HistoryButtonImage;
    public Image PropertyButtonImage;
    public Image ArchiveButtonImage;

    public Text HistoryButtonText;
    public Text PropertyButtonText;
    public Text ArchiveButtonText;

    public Text signupBsFcText;
    public Text signupBsNrText;
    public Text deviceIdText;

    public GameObject LoadingCircle;
    public GameObject SignupBsPannel;
    public GameObject profilePannel;

    /// <summary>
    /// Local reference to the same object as ServerManager.Instance.PlayerData, refreshed in Start,
    /// OnGetUserData and LoadCapsaGirlImage; the tab handlers read LoginType and PlayerID from it.
    /// </summary>
    public UserProfileData data = null;

    /// <summary>
    /// Becomes true once a property request has been sent, so reopening the tab does not fetch
    /// again; OnGetUserData sets it back to false so the next visit refetches.
    /// </summary>
    public bool CheckProperty = false;

	public DiamondDisplay DiamondAmount;

    [SerializeField]
    private GameObject _imageChangeButtonImage;

    #region STRING
    public Text LoginWithText;
    public Text LoginIDText;
    public Text CurrentGirlText;
    public Text CurrentCoinsText;
    public Text DiamondAmountText;
    public Text PlayerSinceText;
    public Text FriendsText;
    public Text WinText;
    public Text TournamentWonText;
    public Text HistoryTabText;
    public Text PropertyTabText;
    public Text ArchiveTabText;
    public Text EditNicknameText;
    public Text EditIntroductionText;
    public Text ChangePPText;
    public Text ChangeGirlText;
    #endregion

    /// <summary>
    /// Fills the static labels with localized strings from the OTHER table; Start runs it before
    /// any data-driven text is set.
    /// </summary>
    public void SetupString()
    {
        LoginWithText.text = StringDataManager.GetString("OTHER", "LOGIN");
        LoginIDText.text = StringDataManager.GetString("OTHER", "LOGIN_ID");
        CurrentGirlText.text = StringDataManager.GetString("OTHER", "CURRENT_GIRL");
        CurrentCoinsText.text = StringDataManager.GetString("OTHER", "CURRENT_COINS");
        DiamondAmountText.text = StringDataManager.GetString("OTHER", "DIAMOND_AMOUNT");
        PlayerSinceText.text = StringDataManager.GetString("OTHER", "PLAYER_SINCE");
        FriendsText.text = StringDataManager.GetString("OTHER", "FRIENDS");
        WinText.text = StringDataManager.GetString("OTHER", "WINNING");
        TournamentWonText.text = StringDataManager.GetString("OTHER", "TOURNAMENT_WON");
        HistoryTabText.text = StringDataManager.GetString("OTHER", "HISTORY");
        PropertyTabText.text = StringDataManager.GetString("OTHER", "PROPERTY");
        ArchiveTabText.text = StringDataManager.GetString("OTHER", "ACHIEVE");
        EditNicknameText.text = StringDataManager.GetString("OTHER", "EDIT");
        EditIntroductionText.text = StringDataManager.GetString("OTHER", "EDIT");
        ChangePPText.text = StringDataManager.GetString("OTHER", "CHANGE");
        ChangeGirlText.text = StringDataManager.GetString("OTHER", "CHANGE");
        signInText.text = StringDataManager.GetString("OTHER", "SIGN_IN");
        signOutText.text = StringDataManager.GetString("OTHER", "SIGN_OUT");
        emptyProperty.text = StringDataManager.GetString("OTHER", "GET_MORE_PROPERTY");
    }
    
	/// <summary>
	/// Paints cached player data at once so the screen isn't blank while the fresh request runs,
	/// then subscribes to server events and sends that request.
	/// </summary>
	public void Start ()
    {
        SetupString();
        if (ServerManager.Instance.PlayerData != null)
        {
            data = ServerManager.Instance.PlayerData;
            Nickname.text = data.Nickname;
            PlayerID.text = data.LoginID;

            // Only an exactly empty message shows the introduction prompt; a null message goes to
            // the else branch and is assigned as is.
            if (data.PersonalMessage == string.Empty)
            {
                PersonalMessage.text = StringDataManager.GetString("NOTIFICATION", "INPUT_INTRODUCTION");
            }
            else
            {
                PersonalMessage.text = data.PersonalMessage;
            }

            // The same coin amount is shown twice: once in the compact form from
            // ConvertDisplayNumber, once in full with group separators, e.g. 1234567 becomes
            // "1,234,567" under a culture that uses commas.
            InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(data.InHandMoney);
            CurrentCoins.text = string.Format("{0:N0}", data.InHandMoney);
            // Keeps only the first ten characters; Substring throws if RegistrationTime is null or
            // shorter than ten characters.
            JoinDate.text = data.RegistrationTime.Substring(0,10);

            // The float cast avoids integer division: 3 wins in 8 matches gives 3 / 8f * 100 =
            // 37.5, shown as "3 (37.50%)". Zero matches takes the else branch and never divides.
            if (data.TotalMatchPlayed > 0)
            {
                WinCount.text = string.Format("{0:N0} ({1:N2}%)", data.WinCount, (data.WinCount / (float)data.TotalMatchPlayed) * 100f);
            }
            else
            {
                WinCount.text = string.Format("0 (0%)");
            }
            
            TournamentWinCount.text = string.Format("{0:N0}", data.TournamentWinCount);

            if (ServerManager.Instance.PlayerPhoto != null)
            {
                Photo.texture = ServerManager.Instance.PlayerPhoto;
            }

            TotalFriend.text = string.Format("{0:N0}", data.TotalFriend);

            // Guests see the sign-in button and the signup bonus panel; every other login type
            // hides both and shows sign-out.
            if (data.LoginType == "Guest")
            {
                LoginIndicator.text = StringDataManager.GetString("OTHER", "NOT_SIGNED_IN");
                SignInButton.gameObject.SetActive(true);
                SignOutButton.gameObject.SetActive(false);
                LoginIndicator.gameObject.SetActive(true);
                FBLoginIndicator.gameObject.SetActive(false);
                GLoginIndicator.gameObject.SetActive(false);

                SignupBsPannel.SetActive(true);
                // While the signup panel is visible the profile panel sits 65 units lower; every
                // branch that hides the signup panel here and in HistoryTab_Click puts it back at
                // 0.
                profilePannel.transform.localPosition = new Vector3(0, -65, 0);
                // The localized format strings receive the bonus amounts from SignupEvtData,
                // converted with ConvertDisplayNumber.
                signupBsFcText.text = string.Format(StringDataManager.GetString("SCENES", "SIGN_UP_FACEBOOK_LOGIN"), CapsaUtilities.ConvertDisplayNumber(SignupEvtData.facebookGold));
                signupBsNrText.text = string.Format(StringDataManager.GetString("SCENES", "SIGN_UP_NORMAL_LOGIN"), CapsaUtilities.ConvertDisplayNumber(SignupEvtData.normalGold));
            }
            else
            {
                LoginIndicator.gameObject.SetActive(false);
                FBLoginIndicator.gameObject.SetActive(false);
                GLoginIndicator.gameObject.SetActive(false);
                SignInButton.gameObject.SetActive(false);
                SignOutButton.gameObject.SetActive(true);
                SignupBsPannel.SetActive(false);
                profilePannel.transform.localPosition = new Vector3(0, 0, 0);

                // Only Email, Facebook and Google turn on an indicator; any other non-guest type
                // leaves all three hidden.
                if (data.LoginType == "Email")
                {
                    LoginIndicator.text = StringDataManager.GetString("OTHER", "SIGNED_IN");
                    LoginIndicator.gameObject.SetActive(true);
                }
                else if (data.LoginType == "Facebook")
                {
                    FBLoginIndicator.text = StringDataManager.GetString("OTHER", "SIGNED_IN");
                    FBLoginIndicator.gameObject.SetActive(true);
                }
                else if (data.LoginType == "Google")
                {
                    GLoginIndicator.text = StringDataManager.GetString("OTHER", "SIGNED_IN");
                    GLoginIndicator.gameObject.SetActive(true);
                }
            }
            // Level drives three things: the label, the progress bar and the badge sprite.
            int level = CapsaUtilities.GetLevel(data.PlayerEXP);
            PlayerLevel.text = string.Format("Lv.{0}", level);
            if (level < 50)
            {
                // Fill is progress within the current level: if ExpTable[level-1] were 100,
                // ExpTable[level] 300 and PlayerEXP 150, the slider gets (150-100)/(300-100) =
                // 0.25. Level must be at least 1 for the level-1 index, and level 50 or higher
                // skips the lookup and shows a full bar.
                PlayerEXP.value = (float)(data.PlayerEXP - CapsaUtilities.ExpTable[level - 1]) / (float)(CapsaUtilities.ExpTable[level] - CapsaUtilities.ExpTable[level - 1]);
            }
            else
            {
                PlayerEXP.value = 1f;
            }

            // The badge sprite path comes from GetLevelTextureID, so several levels can share one
            // image.
            PlayerLevelImage.sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}", CapsaUtilities.GetLevelTextureID(level)));
        }
        else
        {
            Nickname.text = string.Empty;
            PersonalMessage.text = string.Empty;
            InHandMoney.text = string.Empty;
            PlayerEXP.value = 0f;
            WinCount.text = string.Empty;
            TournamentWinCount.text = string.Empty;
            JoinDate.text = string.Empty;
            PlayerID.text = string.Empty;
        }
		
		// Both VIP elements start hidden; LoadCapsaGirlImage shows them only when a girl is
		// active.
		vipTagImg.SetActive(false);
        vipGirlPan.SetActive(false);
		
        // Any ActiveGirl value above zero selects the VIP background.
        if (ServerManager.Instance.PlayerData != null && ServerManager.Instance.PlayerData.ActiveGirl > 0)
        {
			profileRoomBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
        }
        else
        {
            profileRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        }
		
        deviceIdText.text = "(DID:" + SystemInfo.deviceUniqueIdentifier + ")";
        // Each subscription here has a matching removal in OnLeaveScene. GetUserData is called
        // last, so the handler is already attached when its reply arrives.
        ServerManager.Instance.OnGetUserData += OnGetUserData;
        ServerManager.Instance.OnServerLogin += HandleOnServerLogin;
        ServerManager.Instance.OnChangeProfilePicture += HandleOnChangeProfilePicture;
        ServerManager.Instance.OnProfilePictureUpdate += HandleOnProfilePictureUpdate;
        ServerManager.Instance.OnGetAchievementList += HandleOnGetAchievementList;
        ServerManager.Instance.GetUserData();
    }

    /// <summary>
    /// Null until the achievement tab or its reply creates it; an empty list makes ArchiveTab_Click
    /// request the data again.
    /// </summary>
    private List<UserAchievementData> cachedAchievementData;

    /// <summary>
    /// Builds the achievement view from every entry in AchievementDataManager.Data, marking as
    /// unlocked only those whose key appears in the server reply.
    /// </summary>
    private void HandleOnGetAchievementList(string JsonData)
    {
        ServerAchievementResponseData response = JsonConvert.DeserializeObject<ServerAchievementResponseData>(JsonData);
        cachedAchievementData = new List<UserAchievementData>();

        List<int> unLockedAc = new List<int>();
        // A null Data list means nothing is unlocked, so every achievement comes out locked.
        if (response.Data != null)
        {
            foreach (var item in response.Data)
            {
                unLockedAc.Add(item.AchievementID);
            }
        }
        List<UserAchievementData> lockedData = new List<UserAchievementData>();
        foreach (var ac in AchievementDataManager.Data)
        {
            var item = new UserAchievementData();
            item.Data = ac.Value;
            // List.Contains is a linear search, so this pass costs entries × unlocked IDs
            // comparisons.
            item.isLocked = !unLockedAc.Contains(ac.Key);
            if (item.isLocked)
            {
                lockedData.Add(item);
            }
            else
            {
                cachedAchievementData.Add(item);
            }
        }
        // Unlocked entries are collected first and lockedData is handed to AddMany afterwards, so
        // the locked ones come after the unlocked ones.
        cachedAchievementData.AddMany(lockedData);
        LoadingCircle.SetActive(false);
        AchievementPages.gameObject.SetActive(true);
        AchievementPages.Setup(cachedAchievementData);
    }
    /// <summary>
    /// Re-reads the shared player data and draws the active girl panel; it expects PlayerData to be
    /// set, since a null value fails at the ActiveGirl check.
    /// </summary>
    public void LoadCapsaGirlImage()
    {
        data = ServerManager.Instance.PlayerData;

        // Resets to the no-girl look first, so a player whose girl was removed loses the VIP
        // elements and background.
        vipTagImg.SetActive(false);
        vipGirlPan.SetActive(false);
        profileRoomBG.sprite = Resources.Load<Sprite>("Images/inroom_background_comp");
        ActiveGirlName.text = StringDataManager.GetString("OTHER", "NONE");
        if (data.ActiveGirl != CapsaGirl.None)
        {
            vipTagImg.SetActive(true);
            vipGirlPan.SetActive(true);
            
            profileRoomBG.sprite = Resources.Load<Sprite>("Images/base_background_VIP");
            string expiryText = StringDataManager.GetString("OTHER", "EXPIRED");
            if (data.ExpiryDate == 0)
            {
                expiryText += StringDataManager.GetString("OTHER", "NONE");
            }
            else
            {
                // A past expiry gives a negative span that matches neither branch, leaving only
                // the EXPIRED label.
                TimeSpan timeRemaining = new TimeSpan(CapsaUtilities.ConvertServerTicksToClientTicks(data.ExpiryDate) - DateTime.UtcNow.Ticks);
                // Two days or more shows rounded days, e.g. 2.6 days becomes 3; below that, one
                // hour or more shows rounded hours, e.g. 33.6 hours becomes 34. Math.Round rounds
                // halves to even, so 2.5 days shows 2.
                if (timeRemaining.TotalDays >= 2)
                {
                    expiryText += string.Format(StringDataManager.GetString("OTHER", "DAYS"), Math.Round(timeRemaining.TotalDays));
                }
                else if (timeRemaining.TotalHours >= 1)
                {
                    expiryText += string.Format(StringDataManager.GetString("OTHER", "HOURS"), Math.Round(timeRemaining.TotalHours));
                }
            }
            ActiveGirlExpiryDate.text = expiryText;
            // Names are stored per language and indexed by the numeric value of the active
            // language.
            ActiveGirlName.text = GirlDataManager.Data[data.ActiveGirl].Name[(int)StringDataManager.ActiveLanguages];
            ActiveGirlNameRibbon.text = GirlDataManager.Data[data.ActiveGirl].Name[(int)StringDataManager.ActiveLanguages];
            // Concatenating the enum puts its name into the resource path; SetNativeSize then
            // resizes the image to that sprite.
            ActiveGirlImage.sprite = Resources.Load<Sprite>("Images/CapsaGirls/" + data.ActiveGirl);
            ActiveGirlImage.SetNativeSize();
        }
    }
    
    /// <summary>
    /// Only swaps in a photo when one exists; unlike HandleOnChangeProfilePicture it has no
    /// default-image fallback.
    /// </summary>
    private void HandleOnProfilePictureUpdate(string JsonData)
    {
        if (ServerManager.Instance.PlayerPhoto != null)
        {
            Photo.texture = ServerManager.Instance.PlayerPhoto;
        }
    }

    /// <summary>
    /// Uses the player's photo if loaded, otherwise a male or female default picked by Gender.
    /// </summary>
    private void HandleOnChangeProfilePicture(string JsonData)
    {
        if (ServerManager.Instance.PlayerPhoto != null)
        {
            Photo.texture = ServerManager.Instance.PlayerPhoto;
        }
        else if (data.Gender == GenderType.Male)
        {
            Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
        }
        else
        {
            Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
        }
    }

    /// <summary>
    /// Update polls the back key once a frame, so one press runs BackClick once.
    /// </summary>
    private void Update()
    {
        BackFunc();
    }

    /// <summary>
    /// After a server login the cached profile may be outdated, so it is requested again and the
    /// result reaches OnGetUserData.
    /// </summary>
    private void HandleOnServerLogin(string JsonData)
    {
        ServerManager.Instance.GetUserData();
    }

    /// <summary>
    /// Replaces the shared PlayerData with the server copy and repaints every profile field; it
    /// must assign PlayerData first because LoadCapsaGirlImage re-reads it from ServerManager.
    /// </summary>
    public void OnGetUserData(string jsonString)
    {
        ServerManager.Instance.PlayerData = JsonConvert.DeserializeObject<UserProfileData>(jsonString);
        data = ServerManager.Instance.PlayerData;
        Nickname.text = data.Nickname;
        // A null LoginID keeps whatever PlayerID already shows.
        if (data.LoginID != null)
        {
            PlayerID.text = data.LoginID;
        }

        if (data.PersonalMessage == string.Empty)
        {
            PersonalMessage.text = StringDataManager.GetString("NOTIFICATION", "INPUT_INTRODUCTION");
        }
        else
        {
            PersonalMessage.text = data.PersonalMessage;
        }

        InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(data.InHandMoney);
        CurrentCoins.text = string.Format("{0:N0}", data.InHandMoney);
        // Unlike Start, a null or empty registration time leaves the previous join date in place.
        if (!string.IsNullOrEmpty(data.RegistrationTime))
        {
            JoinDate.text = data.RegistrationTime.Substring(0, 10);
        }

        if (data.TotalMatchPlayed > 0)
        {
            WinCount.text = string.Format("{0:N0} ({1:N2}%)", data.WinCount, (data.WinCount / (float)data.TotalMatchPlayed) * 100f);
        }
        else
        {
            WinCount.text = string.Format("0 (0%)");
        }

        // Falls back to a gender-based default picture when no photo has been loaded.
        if (ServerManager.Instance.PlayerPhoto != null)
        {
            Photo.texture = ServerManager.Instance.PlayerPhoto;
        }
        else if (data.Gender == GenderType.Male)
        {
            Photo.texture = Resources.Load<Texture2D>("Images/DefaultMale");
        }
        else
        {
            Photo.texture = Resources.Load<Texture2D>("Images/DefaultFemale");
        }

		// Same expiry wording as LoadCapsaGirlImage; when a girl is active that method runs next
		// and overwrites this text.
		string expiryText = StringDataManager.GetString("OTHER", "EXPIRED");
		if(data.ExpiryDate == 0)
		{
			expiryText += StringDataManager.GetString("OTHER", "NONE");
		}
		else
		{
			var timeRemaining = new TimeSpan(CapsaUtilities.ConvertServerTicksToClientTicks(data.ExpiryDate) - DateTime.UtcNow.Ticks);
			if(timeRemaining.TotalDays >= 2)
			{
				expiryText += string.Format(StringDataManager.GetString("OTHER", "DAYS"), Math.Round(timeRemaining.TotalDays));
			}
			else if(timeRemaining.TotalHours >= 1)
			{
				expiryText += string.Format(StringDataManager.GetString("OTHER", "HOURS"), Math.Round(timeRemaining.TotalHours));
			}
		}
		ActiveGirlExpiryDate.text = expiryText;
		TotalFriend.text = string.Format("{0:N0}", data.TotalFriend);
        TournamentWinCount.text = string.Format("{0:N0}", data.TournamentWinCount);

        LoadCapsaGirlImage();
        // Unlike Start, the guest branch here leaves SignupBsPannel and the panel position alone,
        // and a null LoginType matches no branch and leaves the login widgets unchanged.
        if (data.LoginType == "Guest")
        {
            LoginIndicator.text = StringDataManager.GetString("OTHER", "NOT_SIGNED_IN");
            SignInButton.gameObject.SetActive(true);
            SignOutButton.gameObject.SetActive(false);
            LoginIndicator.gameObject.SetActive(true);
            FBLoginIndicator.gameObject.SetActive(false);
            GLoginIndicator.gameObject.SetActive(false);
        }
        else if (data.LoginType != null)
        {
            LoginIndicator.gameObject.SetActive(false);
            FBLoginIndicator.gameObject.SetActive(false);
            GLoginIndicator.gameObject.SetActive(false);
            SignInButton.gameObject.SetActive(false);
            SignOutButton.gameObject.SetActive(true);
            SignupBsPannel.SetActive(false);
            profilePannel.transform.localPosition = new Vector3(0, 0, 0);

            if (data.LoginType == "Email")
            {
                LoginIndicator.text = StringDataManager.GetString("OTHER", "SIGNED_IN");
                LoginIndicator.gameObject.SetActive(true);
            }
            else if (data.LoginType == "Facebook")
            {
                FBLoginIndicator.text = StringDataManager.GetString("OTHER", "SIGNED_IN");
                FBLoginIndicator.gameObject.SetActive(true);
            }
            else if (data.LoginType == "Google")
            {
                GLoginIndicator.text = StringDataManager.GetString("OTHER", "SIGNED_IN");
                GLoginIndicator.gameObject.SetActive(true);
            }
        }

        int level = CapsaUtilities.GetLevel(data.PlayerEXP);
        PlayerLevel.text = string.Format("Lv.{0}", level);
        if (level < 50)
        {
            PlayerEXP.value = (float)(data.PlayerEXP - CapsaUtilities.ExpTable[level - 1]) / (float)(CapsaUtilities.ExpTable[level] - CapsaUtilities.ExpTable[level - 1]);
        }
        else
        {
            PlayerEXP.value = 1f;
        }

        PlayerLevelImage.sprite = Resources.Load<Sprite>(string.Format("Images/lv{0}", CapsaUtilities.GetLevelTextureID(level)));

		// Shows the loading text for the diamond amount and calls UpdateValue so the display picks
		// up the new text.
		DiamondAmount.diamondValue = StringDataManager.GetString("OTHER", "DIAMOND_LOADING");
		DiamondAmount.UpdateValue();

        // Clearing the flag makes the next visit to the property tab fetch fresh data.
        CheckProperty = false;
    }

    /// <summary>
    /// The OnGetPlayerProperty removal covers a property request whose reply never arrived;
    /// removing a handler that isn't attached does nothing to a C# event.
    /// </summary>
    public override void OnLeaveScene()
    {
        ServerManager.Instance.OnGetUserData -= OnGetUserData;
        ServerManager.Instance.OnServerLogin -= HandleOnServerLogin;
        ServerManager.Instance.OnChangeProfilePicture -= HandleOnChangeProfilePicture;
        ServerManager.Instance.OnProfilePictureUpdate -= HandleOnProfilePictureUpdate;
        ServerManager.Instance.OnGetAchievementList -= HandleOnGetAchievementList;
        ServerManager.Instance.OnGetPlayerProperty -= InitializeProperty;
        base.OnLeaveScene();
    }

	public void ShowSettingsPopup()
	{
        SoundManager.instance.PlayButtonSound();

        PopupManager.ShowPopup("SettingsPopup");
	}

    public void GoToFriendsScene()
    {
        SoundManager.instance.PlayButtonSound();

        SceneManager.LoadScene("FriendsScene");
    }

    /// <summary>
    /// The tab index goes to StoreScene.openedTabs, and openPropertyTab is set as well.
    /// </summary>
    public void GoToStoreScene(int tab)
    {
        SoundManager.instance.PlayButtonSound();

        SceneManager.LoadScene("StoreScene");
        StoreScene.openedTabs = tab;
        StoreScene.openPropertyTab = true;
    }

    public void BackClick()
    {
        SoundManager.instance.PlayButtonSound();

        // Returns to the previous scene when one is recorded, otherwise to MainMenuScene.
        if (SceneManager.LastSceneName != string.Empty)
        {
            SceneManager.LoadScene(SceneManager.LastSceneName);
        }
        else
        {
            SceneManager.LoadScene("MainMenuScene");
        }
    }

    public void SignInClick()
    {
        SoundManager.instance.PlayButtonSound();

        PopupManager.ShowPopup("SignInPopup");
    }

    public void SignOutClick()
    {
        SoundManager.instance.PlayButtonSound();

        PopupManager.ShowPopup("SignOutPopup");
    }

    public void ChangeNicknameClick()
    {
        SoundManager.instance.PlayButtonSound();

        // Guests are shown RestrictPopup instead of the edit popup; PlayerData and its LoginType
        // must not be null here, because Equals is called on LoginType. The three edit handlers
        // below follow the same rule.
        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowPopup("RestrictPopup");
        }
        else
        {
            PopupManager.ShowPopup("NicknamePopup");
        }
    }

    public void ChangeProfilePictureClick()
    {
        SoundManager.instance.PlayButtonSound();

        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowPopup("RestrictPopup");
        }
        else
        {
            PopupManager.ShowPopup("UploadPicturePopup");
        }
    }

    public void ChangePersonalMessageClick()
    {
        SoundManager.instance.PlayButtonSound();

        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowPopup("RestrictPopup");
        }
        else
        {
            PopupManager.ShowPopup("PersonalMessagePopup");
        }
    }

    public void ChangeGirl_Click()
    {
        SoundManager.instance.PlayButtonSound();

        if (ServerManager.Instance.PlayerData.LoginType.Equals("Guest"))
        {
            PopupManager.ShowPopup("RestrictPopup");
        }
        else
        {
            PopupManager.ShowPopup("CapsaGirlPopup");
        }
    }

    /// <summary>
    /// Opens the store at tab 0 without setting openPropertyTab.
    /// </summary>
    public void AddCoins_Click()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene("StoreScene");
        StoreScene.openedTabs = 0;
    }

    /// <summary>
    /// Called from Update every frame; it only acts in a frame where AndroidKeyFunction reports the
    /// back button.
    /// </summary>
    public void BackFunc()
    {
        if (AndroidKeyFunction.isBackButton())
        {
            BackClick();
        }
    }

    public void Message_Click()
    {
        SoundManager.instance.PlayButtonSound();
        PopupManager.ShowPopup("MessagePopup");
    }

    /// <summary>
    /// The parameterless overload plays the click sound; the bool overload lets code switch tabs
    /// silently.
    /// </summary>
    public void HistoryTab_Click()
    {
        HistoryTab_Click(true);
    }

    public void HistoryTab_Click(bool playSFX)
    {
        if (playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }
        HistoryContent.SetActive(true);
        PropertyContent.SetActive(false);
        ArchiveContent.SetActive(false);

        // Reads data.LoginType, so data must be set before this tab is shown; guests get the
        // signup panel and the lowered profile panel again.
        if (data.LoginType == "Guest")
        {
            SignupBsPannel.SetActive(true);
            profilePannel.transform.localPosition = new Vector3(0, -65, 0);
        }
        else
        {
            SignupBsPannel.SetActive(false);
            profilePannel.transform.localPosition = new Vector3(0, 0, 0);
        }
        HistoryButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonWithBorder");
        PropertyButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonNormal");
        ArchiveButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonNormal");

        HistoryButtonImage.SetNativeSize();
        PropertyButtonImage.SetNativeSize();
        ArchiveButtonImage.SetNativeSize();

        HistoryButtonText.color = new Color32(255, 255, 255, 255);
        PropertyButtonText.color = new Color32(155, 155, 155, 255);
        ArchiveButtonText.color = new Color32(155, 155, 155, 255);
    }

    public void PropertyTab_Click()
    {
        PropertyTab_Click(true);
    }

    public void PropertyTab_Click(bool playSFX)
    {
        if (playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }

        HistoryContent.SetActive(false);
        PropertyContent.SetActive(true);
        ArchiveContent.SetActive(false);
        // The signup panel is hidden on this tab whatever the login type, but the profile panel
        // keeps its current offset.
        SignupBsPannel.SetActive(false);

        HistoryButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonNormal");
        PropertyButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonWithBorder");
        ArchiveButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonNormal");

        HistoryButtonImage.SetNativeSize();
        PropertyButtonImage.SetNativeSize();
        ArchiveButtonImage.SetNativeSize();

        HistoryButtonText.color = new Color32(155, 155, 155, 255);
        PropertyButtonText.color = new Color32(255, 255, 255, 255);
        ArchiveButtonText.color = new Color32(155, 155, 155, 255);

        // Fetches only once per user-data load; the handler is attached before the request so the
        // reply can't be missed, and InitializeProperty detaches it.
        if (!CheckProperty)
        {
            LoadingCircle.SetActive(true);
            ServerManager.Instance.OnGetPlayerProperty += InitializeProperty;
            ServerManager.Instance.GetPlayerPropertyData(data.PlayerID);
            CheckProperty = true;
        }
    }

    public void ArchiveTab_Click()
    {
        ArchiveTab_Click(true);
    }

    public void ArchiveTab_Click(bool playSFX)
    {
        if (playSFX)
        {
            SoundManager.instance.PlayButtonSound();
        }
        HistoryContent.SetActive(false);
        PropertyContent.SetActive(false);
        ArchiveContent.SetActive(true);
        SignupBsPannel.SetActive(false);

        HistoryButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonNormal");
        PropertyButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonNormal");
        ArchiveButtonImage.sprite = Resources.Load<Sprite>("Images/ButtonWithBorder");

        HistoryButtonImage.SetNativeSize();
        PropertyButtonImage.SetNativeSize();
        ArchiveButtonImage.SetNativeSize();

        HistoryButtonText.color = new Color32(155, 155, 155, 255);
        PropertyButtonText.color = new Color32(155, 155, 155, 255);
        ArchiveButtonText.color = new Color32(255, 255, 255, 255);
        
        // Creating an empty list here lets the count check below treat "never loaded" the same as
        // "loaded but empty".
        if (cachedAchievementData == null)
        {
            cachedAchievementData = new List<UserAchievementData>();
        }
        
        if (cachedAchievementData.Count <= 0)
        {
            LoadingCircle.SetActive(true);
            AchievementPages.gameObject.SetActive(false);
            // The request uses ServerManager.Instance.PlayerID rather than data.PlayerID; its
            // reply arrives in HandleOnGetAchievementList, which hides the loading circle and
            // shows the pages.
            ServerManager.Instance.GetPlayerAchievement(ServerManager.Instance.PlayerID);
        }
        else
        {
            AchievementPages.gameObject.SetActive(true);
            AchievementPages.Setup(cachedAchievementData);
        }
    }

    /// <summary>
    /// One-shot handler for the property reply: it clears old pages, builds enough pages for Total
    /// items, places each item and sets up the page dots.
    /// </summary>
    public void InitializeProperty(string jsonData)
    {
        // Detached first so a later reply can't rebuild the pages again without a new request from
        // PropertyTab_Click.
        ServerManager.Instance.OnGetPlayerProperty -= InitializeProperty;
        LoadingCircle.SetActive(false);

        JObject jo = JObject.Parse(jsonData);
        // Total drives the loop below, so it must not exceed the length of the Data array or
        // indexing fails.
        int count = (int)jo["Total"];
        ClearPropertyPanel();
        if (count > 0)
        {
            JArray ja = JArray.Parse(jo["Data"].ToString());
            int perGrid = 9;
            // The count is padded by one so that page 0 holds 8 items and every later page holds
            // 9: 8 items need ceil(9/9) = 1 page, and 9 items need ceil(10/9) = 2.
            PropertyGridCount = Mathf.CeilToInt((float)(count + 1) / (float)perGrid);

            PropertyGrid = new List<ProfilePropertyContainer>();
            PropertyGrid.Add(FirstPropertyGrid);
            for (int i = 0; i < PropertyGridCount - 1; i++)
            {
                GameObject propertyGrid = (GameObject)Instantiate(Resources.Load("Prefabs/ProfilePropertyContainer"));
                // Resetting localScale to 1 keeps each new page at its prefab size under
                // PropertyPanel.
                propertyGrid.transform.SetParent(PropertyPanel);
                propertyGrid.transform.localScale = new Vector3(1, 1, 1);
                PropertyGrid.Add(propertyGrid.GetComponent<ProfilePropertyContainer>());
            }
            CurrentPropertyGrid = PropertyGrid[0];

            for (int i = 0; i < count; i++)
            {
                int propertyID = (int)ja[i]["PropertyID"];
                int quantity = (int)ja[i]["Quantity"];

                // Item i goes to page (i+1)/9: items 0 to 7 land on page 0, items 8 to 16 on page
                // 1, and so on.
                PropertyGrid[(i + 1) / perGrid].AddNewProperty(propertyID, quantity);
            }

            // Shows one dot per page up to the number of dots available, dims them all, then
            // highlights the first page.
            for (int i = 0; i < PageIndicator.Length; i++)
            {
                if (i < PropertyGridCount)
                {
                    PageIndicator[i].gameObject.SetActive(true);
                }
                else
                {
                    PageIndicator[i].gameObject.SetActive(false);
                }
                PageIndicator[i].color = new Color32(255, 255, 255, 100);
            }
            PageIndicator[0].color = new Color32(255, 255, 255, 255);
        }
    }

    /// <summary>
    /// Dims every dot and highlights the one at index; index must be within PageIndicator.
    /// </summary>
    public void ResetPageIndicator(int index)
    {
        for (int i = 0; i < PageIndicator.Length; i++)
        {
            PageIndicator[i].color = new Color32(255, 255, 255, 100);
        }
        PageIndicator[index].color = new Color32(255, 255, 255, 255);
    }

    //to clear the profile slot of the player
    public void ClearPropertyPanel()
    {
        // Children named Default are kept; all others are destroyed. Unity defers Destroy to the
        // end of the frame, so they still count as children until then.
        for (int i = PropertyPanel.childCount - 1; i >= 0; i--)
        {
            if (PropertyPanel.GetChild(i).name != "Default")
                Destroy(PropertyPanel.GetChild(i).gameObject);
        }

        // The first page is reused rather than destroyed, so it is emptied here instead.
        FirstPropertyGrid.Clear();

        for (int i = 0; i < PageIndicator.Length; i++)
        {
            PageIndicator[i].gameObject.SetActive(false);
        }
    }
}
