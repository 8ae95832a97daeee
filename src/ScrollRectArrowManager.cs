/*
 * Every frame while active, sets the alpha of two arrow images from the width of the scroll
 * content and the horizontal scroll position. A faint alpha (40/255) marks a direction that can't
 * scroll further, and a stronger one (100/255) marks a direction that can.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectArrowManager : MonoBehaviour
{
    public ScrollRect ScrollPanel;
    public RectTransform TargetPanel;
    public Image LeftArrow;
    public Image RightArrow;

    void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            // Content narrower than the viewport can't scroll, so both arrows go faint whatever
            // the position.
            if (TargetPanel.sizeDelta.x < ScrollPanel.GetComponent<RectTransform>().sizeDelta.x)
            { // when scroll content size is smaller
                LeftArrow.color = new Color(0, 0, 0, 40f / 255f);
                RightArrow.color = new Color(0, 0, 0, 40f / 255f);

            }
            else
            {
                // The thresholds sit just inside 1 and 0 to absorb float error; at the right end
                // (1) the left arrow goes faint.
                if (ScrollPanel.horizontalNormalizedPosition >= 0.9999f)
                {
                    LeftArrow.color = new Color(0, 0, 0, 40f / 255f);
                }
                else
                {
                    LeftArrow.color = new Color(0, 0, 0, 100f / 255f);
                }
                // At the left end (0) the right arrow goes faint instead.
                if (ScrollPanel.horizontalNormalizedPosition <= 0.0001f)
                {
                    RightArrow.color = new Color(0, 0, 0, 40f / 255f);
                }
                else
                {
                    RightArrow.color = new Color(0, 0, 0, 100f / 255f);
                }
            }
        }

    }
}
