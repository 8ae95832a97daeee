/*
 * Builds and pages the achievement screen. Achievements are split into pages of ItemsPerPage
 * items, each with a page indicator, and every page's EventTrigger reports drag start and end back
 * here. A horizontal drag of more than 10 pixels moves one page, tweening the panel to a multiple
 * of PageWidth and updating the indicators. Items receive CloseAllTooltip as their close callback,
 * so opening one tooltip or changing page hides the rest.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using DG.Tweening;

public class UserAchievementData
{
    public AchievementData Data;          // <<< Data of that achievement for display
    /// <summary>
    /// True selects the dimmed "_B" icon in AchievementItem.
    /// </summary>
    public bool isLocked;                 // <<< Current status of this achievement

    public UserAchievementData()
    {

    }
}

public class ServerAchievementResponseData 
{
    public int Total;
    public List<ServerAchievementData> Data;
}

public class ServerAchievementData
{
    public int AchievementID;
    public string CompletionTime;
    public ServerAchievementData()
    {

    }
}

// controls paging of the achievement screen
// including page indicators and swipe navigation
public class AchievementPageNavigation : MonoBehaviour
{
    /// <summary>
    /// With the default 12, 30 achievements make pages starting at 0, 12 and 24, the last holding 6
    /// items.
    /// </summary>
    public int ItemsPerPage = 12;

    public RectTransform    MainPanel;        // Anchored Position Panel
    public HorizontalLayoutGroup PageIndicatorGroup;    // Group For PageIndicator

    public float PageWidth = 500;

    /// <summary>
    /// Mouse x at drag start, compared with the mouse x at drag end.
    /// </summary>
    public float x;

    /// <summary>
    /// Zero-based page shown; page n sits at panel x = -PageWidth * n.
    /// </summary>
    private int currentIndex;
    
    private List<Image> PageIndicator;
    private List<AchievementItem> items;

    public GameObject PagePrefab;
    public GameObject PageIndicatorPrefab;
    public GameObject AchievementItemPrefab;

    public void ResetPosition()
    {
        MainPanel.anchoredPosition = Vector2.zero;
    }

    public void Setup(List<UserAchievementData> achievementData)
    {
        StartCoroutine(SetupAchievement(achievementData));
    }
    
    /// <summary>
    /// Rebuilds everything from scratch: old pages and indicators are destroyed, and the index and
    /// lists are reset.
    /// </summary>
    public IEnumerator SetupAchievement(List<UserAchievementData> achievementData)
    {
        ResetPosition();
        Clear(PageIndicatorGroup.gameObject);
        Clear(MainPanel.gameObject);

        currentIndex = 0;
        PageIndicator = new List<Image>();
        items = new List<AchievementItem>();
        for (var i = 0; i < achievementData.Count; i += ItemsPerPage)
        {
            GameObject pageGO = Instantiate(PagePrefab) as GameObject;
            pageGO.transform.SetParent(MainPanel.transform);
            pageGO.transform.localScale = Vector3.one;

            // The page prefab must carry an EventTrigger, which is fetched without a null check.
            EventTrigger pageTrigger = pageGO.GetComponent<EventTrigger>();

            EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
            beginDragEntry.eventID = EventTriggerType.BeginDrag;
            beginDragEntry.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> beginDragcall = new UnityEngine.Events.UnityAction<BaseEventData>(OnBeginDrag);
            beginDragEntry.callback.AddListener(beginDragcall);
            pageTrigger.delegates.Add(beginDragEntry);

            EventTrigger.Entry endDragEntry = new EventTrigger.Entry();
            endDragEntry.eventID = EventTriggerType.EndDrag;
            endDragEntry.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> endDragcall = new UnityEngine.Events.UnityAction<BaseEventData>(OnEndDrag);
            endDragEntry.callback.AddListener(endDragcall);
            pageTrigger.delegates.Add(endDragEntry);

            GameObject pageIndicatorGO = Instantiate(PageIndicatorPrefab) as GameObject;
            pageIndicatorGO.transform.SetParent(PageIndicatorGroup.transform);
            pageIndicatorGO.transform.localScale = Vector3.one;

            PageIndicator.Add(pageIndicatorGO.GetComponent<Image>());
            
            // The j + i bound stops the last page at the end of the data.
            for (var j = 0; j < ItemsPerPage && j + i < achievementData.Count; j++)
            {
                GameObject achievementItemGO = Instantiate(AchievementItemPrefab) as GameObject;
                achievementItemGO.transform.SetParent(pageGO.transform);
                achievementItemGO.transform.localScale = Vector3.one;

                achievementItemGO.GetComponent<AchievementItem>().Setup(achievementData[i + j], CloseAllTooltip);
                items.Add(achievementItemGO.GetComponent<AchievementItem>());
            }
        }

        // Destroy takes effect only after the current frame, so before this wait the indicator
        // group may still hold old children, which ResetPageIndicator reaches by child index.
        yield return new WaitForFixedUpdate();
        ResetPageIndicator(0);
    }

    public void OnBeginDrag(BaseEventData data)
    {
        x = Input.mousePosition.x;
    }

    private void CloseAllTooltip()
    {
        foreach (var i in items)
        {
            i.ForceHideTooltip();
        }
    }

    public void OnEndDrag(BaseEventData data)
    {
        // A move of 10 pixels or less in either direction changes nothing.
        if (Input.mousePosition.x - x > 10 )
        {
            if (currentIndex > 0)
            {
                CloseAllTooltip();
                currentIndex--;
                // DOTween slides the panel over 0.5 seconds; going from page 2 to page 1 moves it
                // to x = -500 with the default width.
                MainPanel.DOAnchorPos(new Vector2(PageWidth * -1 * currentIndex, 0), 0.5f);
                ResetPageIndicator(currentIndex);
            }
        }
        else if (Input.mousePosition.x - x < -10 )
        {
            // The upper bound counts the panel's children, one per page.
            if (currentIndex < MainPanel.childCount - 1)
            {
                CloseAllTooltip();
                currentIndex++;
                MainPanel.DOAnchorPos(new Vector2(PageWidth * -1 * currentIndex, 0), 0.5f);
                ResetPageIndicator(currentIndex);
            }
        }
    }

    public void ResetPageIndicator(int index)
    {
        for (var i = 0; i < PageIndicator.Count; i++)
        {
            // Dims every indicator to alpha 100 before highlighting the current one.
            PageIndicatorGroup.transform.GetChild(i).GetComponent<Image>().color = new Color32(255, 255, 255, 100);
        }

        // An index outside the indicator list leaves every indicator dimmed.
        if (index >= 0 && index < PageIndicator.Count)
        {
            PageIndicatorGroup.transform.GetChild(index).GetComponent<Image>().color = new Color32(255,255,255,255);
        }
    }

    public void Clear(GameObject obj)
    {
        // Iterates from the last child down to the first.
        for (var i = obj.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(obj.transform.GetChild(i).gameObject);
        }
    }

}
