/*
 * Splash screen that fills a progress bar over a set delay and then loads the main menu. Awake
 * reads the saved language, swaps in a different background for one language, and picks one of
 * nine localized tips.
 */
using UnityEngine;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    [SerializeField]
    private Image _splashBG;
    [SerializeField]
    private Slider _loadingProgressBar;
    [SerializeField]
    private Text _loadingPercentageText;
    [SerializeField]
    private Text _tipText;

    private float _accumulatedTimeSec;

    [SerializeField]
    private float _delayTimeSec = 1.0f;

    private void Awake()
    {
		// With nothing saved, GetInt returns 0, so the language falls back to the enum's zero
		// value.
		StringDataManager.ActiveLanguages = (Languages)PlayerPrefs.GetInt("GameLanguage");
        if (StringDataManager.ActiveLanguages == Languages.ID)
        {
            _splashBG.sprite = Resources.Load<Sprite>("Images/LoadingScreen2");
            _splashBG.SetNativeSize();
        }

        _loadingProgressBar.value = 0.0f;
        _loadingPercentageText.text = "0%";
        // Random.Range with ints excludes its upper bound, so the keys run from LAUNCHER_TIPS_1 to
        // LAUNCHER_TIPS_9.
        string tipKey = "LAUNCHER_TIPS_" + (Random.Range(0, 9) + 1);
        _tipText.text = StringDataManager.GetString("NOTIFICATION", tipKey);
        _accumulatedTimeSec = 0.0f;
    }

    /// <summary>
    /// Progress is elapsed time over delay: 0.5 s of a 1.0 s delay shows 50%. The scene loads on
    /// the frame the time passes the delay, and the outer check stops all further updates after
    /// that.
    /// </summary>
    void Update()
    {
        if( _accumulatedTimeSec < _delayTimeSec )
        {
            _accumulatedTimeSec += Time.deltaTime;
            _loadingProgressBar.value = _accumulatedTimeSec / _delayTimeSec;
            _loadingPercentageText.text = Mathf.Round(_loadingProgressBar.value * 100) + "%";
            if( _accumulatedTimeSec > _delayTimeSec )
            {
                SceneManager.LoadScene("MainMenuScene");
            }
        }
    }
}
