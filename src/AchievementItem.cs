/*
 * Drives one achievement cell on the achievement screen. Setup fills the icon, name, description
 * and reward line from a UserAchievementData and stores a callback that the page navigation uses
 * to close every tooltip. A click toggles the tooltip: showing it first calls that callback, then
 * a coroutine lifts the tooltip out of the item, holds it and fades it out. ForceHideTooltip stops
 * that coroutine and puts the tooltip back under the item.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// controls Item class behaviour
// for item view in achievement screen
public class AchievementItem : MonoBehaviour
{
    public Image              AchievementIcon;
    public Text               AchievementName;
    public CanvasGroup        AchievementTooltip;
    public Text               AchievementDesc;
    public Text               AchievementRewardsText;
    public RectTransform      RewardsBG;

    public delegate void CloseCallback();

    public event CloseCallback closeCallback;

    /// <summary>
    /// Setup must run before OnItem_Click, because a click invokes closeCallback without a null
    /// check.
    /// </summary>
    public void Setup(UserAchievementData data, CloseCallback closeOnClick)
    {
        closeCallback = closeOnClick;
        // The icon number is the ID plus one, padded to two digits, so ID 4 loads
        // "Images/Achievements/Arch05".
        var achievementRsrc = string.Format("Images/Achievements/Arch{0:D2}", data.Data.AchievementID + 1);
        // Locked achievements load the "_B" sprite and dim the name and icon to alpha 100/255;
        // unlocked ones reset to white because cells may be set up again.
        if (data.isLocked)
        {
            achievementRsrc += "_B";
            AchievementName.color = new Color(1f, 1f, 1f, 100f/255f);
            AchievementIcon.color = new Color(1f, 1f, 1f, 100f/255f);
        }
        else
        {
            AchievementName.color = Color.white;
            AchievementIcon.color = Color.white;
        }
        
        AchievementTooltip.alpha = 0;

        AchievementIcon.sprite = Resources.Load<Sprite>(achievementRsrc);
        AchievementName.text = StringDataManager.GetString("ACHIEVEMENT", string.Format("NAME_{0}", data.Data.AchievementID));
        AchievementDesc.text = StringDataManager.GetString("ACHIEVEMENT", string.Format("DESC_{0}", data.Data.AchievementID));
        if (data.Data.Rewards.Count > 0)
        {
            RewardsBG.gameObject.SetActive(true);
            // Rewards are joined with ", " after the label, so two rewards read "label : first,
            // second".
            string rewards = StringDataManager.GetString("OTHER", "REWARDS") + " : " + GetRewardString(data.Data.Rewards[0]);

            for (var i = 1; i < data.Data.Rewards.Count; i++)
            {
                rewards += string.Format(", {0}", GetRewardString(data.Data.Rewards[i]));
            }


            AchievementRewardsText.text = rewards;
            // The background is sized to the text's preferred width plus 10.
            RewardsBG.sizeDelta = new Vector2(AchievementRewardsText.preferredWidth + 10, RewardsBG.sizeDelta.y);
        }
        else
        {
            RewardsBG.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Money rewards become a formatted amount plus " Coins", property rewards a looked-up name,
    /// and any other type an empty string.
    /// </summary>
    private string GetRewardString(RewardData rData)
    {
        if(rData.RewardType == GiftType.Money)
        {
            return string.Format("{0} Coins", CapsaUtilities.ConvertDisplayNumber(rData.RewardValue));
        }
        else if (rData.RewardType == GiftType.Property)
        {
            return StringDataManager.GetString("PROPERTY", string.Format("PROP{0}_NAME", rData.RewardValue));
        }
        return string.Empty;
    }

    public void OnItem_Click()
    {
        SoundManager.instance.PlayButtonSound();
        if (AchievementTooltip.gameObject.activeSelf)
        {
            ForceHideTooltip();
        }
        else 
        {
            // The callback hides every item's tooltip, this one included, before this tooltip is
            // shown.
            closeCallback();
            StartCoroutine(DisplayTooltip());
        }
    }

    private IEnumerator DisplayTooltip()
    {
        AchievementTooltip.gameObject.SetActive(true);
        // Moves the tooltip four levels up the hierarchy, out of this item, while it is visible.
        AchievementTooltip.transform.SetParent(transform.parent.parent.parent.parent);

        RewardsBG.sizeDelta = new Vector2(AchievementRewardsText.preferredWidth + 10, RewardsBG.sizeDelta.y);

        float alpha = 1f;

        AchievementTooltip.alpha = alpha;

        // The tooltip stays fully visible for 2 seconds, then fades in 100 steps of 0.01 alpha
        // with a 0.01-second wait each, about one second more.
        yield return new WaitForSeconds(2);

        for (var i = 0; i < 100; i++)
        {
            alpha -= 0.01f;
            AchievementTooltip.alpha = alpha;
            yield return new WaitForSeconds(0.01f);
        }

        AchievementTooltip.transform.SetParent(transform);
        AchievementTooltip.gameObject.SetActive(false);
    }

    public void ForceHideTooltip()
    {
        // Stops a running fade so it cannot reactivate or reparent the tooltip after it is hidden.
        StopAllCoroutines();
        AchievementTooltip.alpha = 0;

        AchievementTooltip.transform.SetParent(transform);

        AchievementTooltip.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        // Returns the tooltip under this item so one moved up by DisplayTooltip is not left behind
        // when the item goes away.
        ForceHideTooltip();
    }
}
