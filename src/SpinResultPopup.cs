/*
 * Shows the result card for one spin and plays its animations in a timed sequence: each time the
 * object is enabled the clock restarts, and each animation object appears once the clock passes
 * its start time. The card's buttons call Hide, which either credits the reward and returns the
 * wheel to swiping, or closes the whole spin popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinResultPopup : MonoBehaviour {

    [SerializeField]
    private ResultAnimationObject[] animationObjectList;

    [SerializeField]
    private SpinPopup spinPopup;

    [SerializeField]
    private Text prizeNameText;

    [SerializeField]
    private Text prizeKindText;

    [SerializeField]
    private Text prizeDescText;

    [SerializeField]
    private Text prizeValueText;

    [SerializeField]
    private Image propertyImage;

    [SerializeField]
    private Button retryButton;

    /// <summary>
    /// Start time in seconds for each entry of animationObjectList by index, so it needs at least
    /// as many entries.
    /// </summary>
    public float[] animationStartTimes;

    private float elapsedTime;

    void Start () {
        
    }
	
	void Update () {
        elapsedTime += Time.deltaTime;

        for (int i = 0; i < animationObjectList.Length; ++i)
        {
            if (elapsedTime > animationStartTimes[i])
            {
                // The condition stays true after the start time, so activation and
                // PlayFirstAnimation run on every later frame.
                animationObjectList[i].gameObject.SetActive(true);

                if (animationObjectList[i].states.Count > 0)
                {
                    animationObjectList[i].PlayFirstAnimation();
                }
            }
        }
    }

    void OnEnable()
    {
        // Resetting here replays the sequence from the start each time the card is shown.
        elapsedTime = 0;

        for (int i = 0; i < animationObjectList.Length; ++i)
        {
            animationObjectList[i].StopAnimation();
        }
    }

    void OnDisable()
    {
        elapsedTime = 0;

        for (int i = 0; i < animationObjectList.Length; ++i)
        {
            animationObjectList[i].StopAnimation();
            // Hidden objects reappear only when their start times pass again.
            animationObjectList[i].gameObject.SetActive(false);
        }
    }

    public void Hide(bool isRetry)
    {
        SoundManager.instance.PlayButtonSound();
        gameObject.SetActive(false);

        if (isRetry)
        {
            // Credits the reward before a new spin can replace resultData.
            spinPopup.ApplyPrizeValue();
            spinPopup.ChangeSpinState(SpinState.WatingSwipe);
        }
        else
        {
            // SpinPopup.Hide credits the held reward itself.
            spinPopup.Hide();
        }
    }

    public void SetResultPopupValues(PrizeData prizeData, SpinResultData resultData, Sprite propImage)
    {
        prizeNameText.text = prizeData.Name;
        if (resultData.RewardType == 0)
        {
            prizeKindText.text = StringDataManager.GetString("OTHER", "COINS") + " !!";
            prizeKindText.gameObject.SetActive(true);
            prizeDescText.text = StringDataManager.GetString("NOTIFICATION", "NOW_YOU_GOT");
        }
        else
        {
            prizeDescText.text = StringDataManager.GetString("OTHER", "PRICE");
            prizeKindText.gameObject.SetActive(false);
        }
        propertyImage.sprite = propImage;
        propertyImage.SetNativeSize();

        // N0 adds group separators and no decimals, so 1500000 becomes 1,500,000 under English
        // culture settings.
        string valueText = string.Format("{0:N0}",prizeData.value);
        prizeValueText.text = valueText;

        // Retry is offered only while the server reports spins left.
        if (resultData.DailySpinLeft > 0)
        {
            retryButton.gameObject.SetActive(true);
        }
        else
        {
            retryButton.gameObject.SetActive(false);
        }
    }
}
