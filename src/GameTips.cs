/*
 * Keeps one tips panel reachable through the static Instance, which is set in Start. It fills the
 * panel's title and body. The player can turn tips off for good through the PlayerPrefs key
 * "GameTips", which defaults to 1 (on).
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTips : MonoBehaviour
{
    private static GameTips instance;
    public static GameTips Instance
    {
        get { return instance; }
    }
    public Image tipsBG;
    public Text tipsTitle;
    public Text tipsContent;
    public Text tipsHideBtn;

    private void Start()
    {
        instance = this;

        tipsHideBtn.text = StringDataManager.GetString("TOOLTIPS", "TOOLTIPS_OFF_BTN_TEXT");
    }

    private void Update()
    {

    }
    public void gameTipsShow(bool show)
    {
        if (PlayerPrefs.GetInt("GameTips", 1) == 1)
        {
            tipsBG.gameObject.SetActive(show);
        }
    }

    public void setTipsMessage(string title, string content)
    {
        tipsTitle.text = title;
        tipsContent.text = content;
    }

    public void OnHideTips()
    {
        SoundManager.instance.PlayButtonSound();
        // The panel is hidden before the key is set to 0, because once the key is 0 gameTipsShow
        // ignores every call.
        gameTipsShow(false);

        PlayerPrefs.SetInt("GameTips", 0);

        GameManager.Instance.TipsActivated.SetActive(false);
    }
}
