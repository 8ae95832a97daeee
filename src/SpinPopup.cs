/*
 * Runs the daily prize-wheel popup as a small state machine kept in spinState. A swipe starts
 * WheelRotator, which calls RequestDailySpinResult; the server reply sets the indicator's stop
 * index and starts the wheel slowing, and when the wheel halts it calls ShowResultPopup, which
 * fills SpinResultPopup. While it waits for the server, Update counts toward resultWatingTime and
 * gives up with a notification. The reward is credited by ApplyPrizeValue, called on retry or on
 * Hide, which also refreshes the outside event button list. SetEventButtonList,
 * SetAvailableCountText and SetToggleValues supply the data the popup needs from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
public class SpinPopup : Popup {

    [SerializeField]
    private WheelRotator wheelRotator;

    [SerializeField]
    private SpinIndicator indicator;

    [SerializeField]
    private List<SpinPrizeObject> spinPrizeList;

    [SerializeField]
    private SpinSwipeController swipeController;

    [SerializeField]
    private List<Sprite> prizeImageList;

    [SerializeField]
    private List<Sprite> propertyImageList;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private SpinResultPopup resultPopup;

    [SerializeField]
    private Text remainAvailableCount;

    [SerializeField]
    private Text totalAvailableCount;

    [SerializeField]
    private ToggleValue yesterdayToggle;

    [SerializeField]
    private ToggleValue todayToggle;

    [SerializeField]
    private ToggleValue tomorrowToggle;

    public Text YesterdayText;

    public Text TodayText;

    public Text TomorrowText;

    public Text AvailableText;

    public Text SwipeText;

    public Text CloseText;

    public Text RetryText;

    /// <summary>
    /// Sprites keyed by asset name, filled in Awake from the inspector lists; prize data refers to
    /// images by these names through ImageName and propertyImage.
    /// </summary>
    public Dictionary<string, Sprite> prizeImageCache = new Dictionary<string, Sprite>();
    public Dictionary<string, Sprite> propertyImageCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// Spins left today, set by SetAvailableCountText and by each server result; it gates the swipe
    /// area and decides the event button's visibility in Hide.
    /// </summary>
    private int availableCount;

    /// <summary>
    /// Seconds to stay in RequestedServerResult before giving up; currentElapsedResultWatingTime
    /// counts toward it.
    /// </summary>
    public float resultWatingTime = 15.0f;

    private SpecialEvetButtonList eventButtonList;

    [SerializeField]
    private GameObject toggleMessagePopup;

    [SerializeField]
    private Text toggleText;

    /// <summary>
    /// Toggle whose prize list is on show; only todayToggle allows swiping.
    /// </summary>
    private ToggleValue currentSelectedToggle;

    /// <summary>
    /// Last server result, kept until ApplyPrizeValue credits it and sets it back to null.
    /// </summary>
    private SpinResultData resultData;

    private List<PrizeData> prizeList;

    private float currentElapsedResultWatingTime;

    private SpinState spinState;

    /// <summary>
    /// Set when the server reply fails, so Hide skips crediting any reward.
    /// </summary>
    private bool hasNetworkError;

    void SetupString()
    {
        YesterdayText.text = StringDataManager.GetString("POPUPS", "SPIN_YESTERDAY");
        TodayText.text = StringDataManager.GetString("POPUPS", "SPIN_TODAY");
        TomorrowText.text = StringDataManager.GetString("POPUPS", "SPIN_TOMORROW");
        AvailableText.text = StringDataManager.GetString("POPUPS", "SPIN_AVAILABLE");
        SwipeText.text = StringDataManager.GetString("POPUPS", "SPIN_SWIPE");
        CloseText.text = StringDataManager.GetString("OTHER", "CLOSE");
        RetryText.text = StringDataManager.GetString("OTHER", "RETRY");
    }

    void Awake()
    {
        // Dictionary.Add throws on a repeated key, so every sprite in each list needs a unique
        // name.
        for (int i = 0; i < prizeImageList.Count; ++i)
        {
            var sp = prizeImageList[i];
            prizeImageCache.Add(sp.name, sp);
        }
        for (int i = 0; i < propertyImageList.Count; ++i)
        {
            var sp = propertyImageList[i];
            propertyImageCache.Add(sp.name, sp);
        }

        // Runs the entry step for the field's initial value, so the wheel, swipe area and buttons
        // start in that state's setup.
        ChangeSpinState(spinState);
    }

    public override void Show()
    {
        base.Show();
        SetupString();
        var rect = GetComponent<RectTransform>();
        // Zero offsets make the popup fill the area between its anchors.
        rect.offsetMin = new Vector2(0, 0);
        rect.offsetMax = new Vector2(0, 0);

        // Each opening starts on today's list, the only one that can be spun.
        currentSelectedToggle = todayToggle;

        // Both events go to one handler, which treats a null string as a failed request.
        ServerManager.Instance.OnGetUseDailySpinResultFailed += OnGetUseDailySpinResult;
        ServerManager.Instance.OnGetUseDailySpinResult += OnGetUseDailySpinResult;

        hasNetworkError = false;

        ChangeSpinState(SpinState.WatingSwipe);
    }

    public override void Hide()
    {
        SoundManager.instance.PlayButtonSound();
        base.Hide();

        ServerManager.Instance.OnGetUseDailySpinResultFailed -= OnGetUseDailySpinResult;
        ServerManager.Instance.OnGetUseDailySpinResult -= OnGetUseDailySpinResult;

        // The spin entry of the event button list stays visible only while spins remain.
        // SetEventButtonList must have been called before Hide, or this throws.
        if (availableCount > 0)
        {
            eventButtonList.buttons[(int)SpecialEventButtonIndex.DailySpin].SetActive(true);
        }
        else
        {
            eventButtonList.buttons[(int)SpecialEventButtonIndex.DailySpin].SetActive(false);
        }

        // The handler unsubscribes itself after the first reply, so each Hide triggers one
        // refresh.
        ServerManager.Instance.OnGetSpecialEventNumbers += OnGetSpecialEventNumbers;
        ServerManager.Instance.RequestSpecialEventNumbers();

        // Credits a result still held, for example when the player closes from the result card;
        // skipped after a failed reply.
        if (hasNetworkError == false)
        {
            ApplyPrizeValue();
        }
    }

    void OnGetSpecialEventNumbers(string jsonString)
    {
        // Stores the reply in a static field shared by all button lists.
        SpecialEvetButtonList.specialEventData = JsonConvert.DeserializeObject<SpecialEventData>(jsonString);
        ServerManager.Instance.OnGetSpecialEventNumbers -= OnGetSpecialEventNumbers;
    }

    public void SetEventButtonList(SpecialEvetButtonList buttonList)
    {
        eventButtonList = buttonList;
    }

    void Update()
    {
        // Re-applied every frame, so the swipe area comes back if it hid itself while the state
        // never left WatingSwipe.
        if (spinState == SpinState.WatingSwipe)
        {
            if (currentSelectedToggle == todayToggle && availableCount > 0)
            {
                swipeController.gameObject.SetActive(true);
            }
            else
            {
                swipeController.gameObject.SetActive(false);
            }
        }

        if (spinState == SpinState.RequestedServerResult)
        {
            // Counts only while waiting for the server; RequestDailySpinResult and every result
            // path reset it to zero.
            currentElapsedResultWatingTime += Time.deltaTime;

            if (currentElapsedResultWatingTime > resultWatingTime)
            {
                string text = "Network connection is unstable… Please try it again later.";

                // Leaving RequestedServerResult stops the timeout from firing again on later
                // frames.
                ChangeSpinState(SpinState.ReceivedResult);
                currentElapsedResultWatingTime = 0;

                var p = (NotificationPopup)PopupManager.ShowNotificationPopup(text);
                // Closing the notification closes the spin popup.
                p.onFinished += ErrorPopupOKClick;
            }
        }
    }

    void ErrorPopupOKClick()
    {
        Hide();
    }

    /// <summary>
    /// Each state decides which controls respond; only WatingSwipe stops the wheel and turns the
    /// close button and toggles back on.
    /// </summary>
    public void ChangeSpinState(SpinState state)
    {
        spinState = state;
        switch (spinState)
        {
            case SpinState.WatingSwipe:
                // With no spins left the swipe area is left as it is, and Update hides it.
                if (availableCount > 0)
                {
                    swipeController.gameObject.SetActive(true);
                }

                wheelRotator.StopImmediately();
                SetButtonActive(true);
                break;
            case SpinState.RequestedServerResult:
                SetButtonActive(false);
                break;
            case SpinState.ReceivedResult:
                SetButtonActive(false);
                break;
            case SpinState.ShowResult:
                SetButtonActive(false);
                // After SetButtonActive(false) only the close button comes back, so the day
                // toggles stay locked while the result shows.
                closeButton.enabled = true;
                break;
        }
    }

    public void SetAvailableCountText(int remainCount, int totalCount)
    {
        availableCount = remainCount;
        remainAvailableCount.text = "" + remainCount;
        totalAvailableCount.text = "/" + totalCount;
    }

    public void SetToggleValues(int todayListNumber)
    {
        todayToggle._value = todayListNumber;
        // Lists cycle through 0, 1 and 2: today 0 gives yesterday 2 and tomorrow 1; today 2 gives
        // yesterday 1 and tomorrow 0.
        yesterdayToggle._value = (todayToggle._value < 1) ? 2 : (todayToggle._value - 1);
        tomorrowToggle._value = (todayToggle._value > 1) ? 0 : (todayToggle._value + 1);

        SetPrizeList(todayToggle._value);
    }

    void SetPrizeList(int kindIndex)
    {
        // Each prize's number picks the wheel segment it is drawn on, so it must be a valid index
        // into spinPrizeList, and its ImageName must be a key of prizeImageCache.
        prizeList = DailySpinDataManager.Data[kindIndex];

        for (int i = 0; i < prizeList.Count; ++i)
        {
            var prize = prizeList[i];
            var image = prizeImageCache[prize.ImageName];
            var spinObject = spinPrizeList[prize.number];
            spinObject.image.sprite = image;
            spinObject.image.SetNativeSize();
            spinObject.text = prize.Name;
        }
    }

    public void ChangePrizeList(ToggleValue toggle)
    {
        currentSelectedToggle = toggle;

        SoundManager.instance.PlayButtonSound();
        // Toggles are told apart by GameObject name, so renaming them in the scene changes which
        // branch runs.
        if (toggle.gameObject.name == "Toggle_Today")
        {
            if (availableCount > 0)
            {
                swipeController.gameObject.SetActive(true);
            }
            toggleMessagePopup.gameObject.SetActive(false);
        }
        else
        {
            swipeController.gameObject.SetActive(false);
            if (toggle.gameObject.name == "Toggle_Yesterday")
            {
                toggleText.text = StringDataManager.GetString("NOTIFICATION", "YESTERDAY_SPIN");
                toggleMessagePopup.SetActive(true);
            }
            else if (toggle.gameObject.name == "Toggle_Tomorrow")
            {
                toggleText.text = StringDataManager.GetString("NOTIFICATION", "TOMORROW_SPIN");
                toggleMessagePopup.SetActive(true);
            }
        }

        // The wheel shows the chosen day's prizes even though only today's list can be spun.
        SetPrizeList(toggle._value);
    }

    public void RequestDailySpinResult()
    {
        // The request goes out first; the state change then locks the buttons and the timer
        // restarts from zero.
        ServerManager.Instance.RequestDailySpinResult();
        ChangeSpinState(SpinState.RequestedServerResult);
        currentElapsedResultWatingTime = 0;
    }

    public void OnGetUseDailySpinResult(string jsonString)
    {
        // Null marks a failed request.
        if (jsonString != null)
        {
            resultData = JsonConvert.DeserializeObject<SpinResultData>(jsonString);
            availableCount = resultData.DailySpinLeft;
            remainAvailableCount.text = "" + resultData.DailySpinLeft;

            // The wheel spins at full speed until this point; the indicator gets the segment to
            // stop on and the wheel begins to slow.
            indicator.stopPrizeIndex = resultData.RewardIndex;
            wheelRotator.StartReduceSpinSpeedProcess();

            ChangeSpinState(SpinState.ReceivedResult);
            currentElapsedResultWatingTime = 0;
        }
        else
        {
            ChangeSpinState(SpinState.ReceivedResult);
            currentElapsedResultWatingTime = 0;

            hasNetworkError = true;

            // Hide sees hasNetworkError and credits nothing.
            Hide();
        }
    }

    public void ApplyPrizeValue()
    {
        // Null when there is no result or it was already credited, so a second call, such as retry
        // followed by close, adds nothing.
        if (resultData == null)
        {
            return;
        }

        // Type 0 is a coin reward; other types are only shown on the result card and are not
        // credited here.
        if (resultData.RewardType == 0)
        {
            ServerManager.Instance.PlayerData.InHandMoney = ServerManager.Instance.PlayerData.InHandMoney + resultData.RewardValue;
            (SceneManager.CurrentScene as MainMenuScene).PlayerProfile.InHandMoney.text = CapsaUtilities.ConvertDisplayNumber(ServerManager.Instance.PlayerData.InHandMoney);
        }
        // Clearing prevents the same reward from being added twice.
        resultData = null;
    }

    public void SetButtonActive(bool active)
    {
        closeButton.enabled = active;
        todayToggle.gameObject.GetComponent<Toggle>().enabled = active;
        yesterdayToggle.gameObject.GetComponent<Toggle>().enabled = active;
        tomorrowToggle.gameObject.GetComponent<Toggle>().enabled = active;
    }

    public void ShowResultPopup(float delay)
    {
        // Invoke calls by method name, so renaming ShowResultPopupDelayed would stop the call
        // without a compile error.
        Invoke("ShowResultPopupDelayed", delay);
    }

    void ShowResultPopupDelayed()
    {
        ChangeSpinState(SpinState.ShowResult);
        SoundManager.instance.Play(SoundManager.Channel.SFX, "spin result");

        // Looks up by list position using the server's RewardIndex, the same value given to the
        // indicator; it needs resultData still set and the selected prize list loaded.
        var p = prizeList[resultData.RewardIndex];
        var image = propertyImageCache[p.propertyImage];
        resultPopup.SetResultPopupValues(p, resultData, image);

        resultPopup.gameObject.SetActive(true);
    }
}

public class SpinResultData
{
    public int DailySpinLeft;
    public int RewardType;
    public int RewardValue;
    public int RewardIndex;
}
