/*
 * Shows a server message in a popup that slides in, scrolls its text as a ticker, waits, fades out
 * and hides itself. Show sets the text and the start positions, then runs AutoHide, which starts
 * PlayRunningText once the slide ends. Both coroutines run on this component, so StopAllCoroutines
 * in Show or CloseButton_Click ends them together.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ServerAnnouncementPopup : Popup
{
    public Text AnnouncementText;

    public float startY;
    public float endY;

    public CanvasGroup AnnouncementObject;

    public override void Show()
    {
        Show("Test Text");
    }

    public void Show(string serverMessage)
    {
        AnnouncementText.text = serverMessage;
        // Puts the text at x = 358, the same start that PlayRunningText resets to.
        AnnouncementText.rectTransform.localPosition = new Vector3(358, 0, 0);
        Vector3 bHidePos = new Vector3(0, startY);
        // The panel waits at startY until AutoHide slides it to endY.
        AnnouncementObject.transform.localPosition = bHidePos;

        base.Show();

        // An announcement still showing is replaced: its timer and ticker stop, so this one gets its full time.
        StopAllCoroutines();
        StartCoroutine(AutoHide());
    }

    public override void Hide()
    {
        base.Hide();
    }

    IEnumerator AutoHide()
    {
        float alpha = 1f;
        AnnouncementObject.alpha = alpha;

        Vector3 startingPos = new Vector3(0, startY);
        Vector3 destinationPos = new Vector3(0, endY);
        for (int i = 0; i < 100; i++)
        {
            // Step i+1 of 100 sets the lerp fraction, so the last step lands exactly on endY; for
            // example, i = 49 gives t = 0.5, halfway.
            AnnouncementObject.gameObject.transform.localPosition = Vector3.Lerp(startingPos, destinationPos, (i + 1) / 100f);

            yield return new WaitForSeconds(0.002f);
        }

        // Started as a separate coroutine so the ticker keeps looping through the wait and the
        // fade below.
        StartCoroutine(PlayRunningText());
        // 15초 기다림
        yield return new WaitForSeconds(15f);

        for (int i = 0; i < 100; i++)
        {
            // A hundred steps of 0.01 take the alpha from 1 down to about 0 over roughly one
            // second.
            alpha -= 0.01f;
            AnnouncementObject.alpha = alpha;

            yield return new WaitForSeconds(0.01f);
        }
        Hide();
    }

    IEnumerator PlayRunningText()
    {
        AnnouncementText.rectTransform.anchoredPosition = new Vector3(358f, 0f, 0f);
        while (true)
        {
            yield return new WaitForSeconds(0.01f);

            Vector2 newPos = AnnouncementText.rectTransform.anchoredPosition;
            newPos.x -= 4;

            // When the right edge of the text passes x = -358, it wraps back to 358; a text 200
            // wide wraps once x drops below -558.
            if (newPos.x + AnnouncementText.rectTransform.sizeDelta.x < -358f)
            {
                newPos.x = 358f;
            }
            AnnouncementText.rectTransform.anchoredPosition = newPos;
        }
    }
    public void CloseButton_Click()
    {
        // Stopping the timer first keeps AutoHide from calling Hide again later.
        StopAllCoroutines();
        Hide();
    }
}
