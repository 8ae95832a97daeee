/*
 * Turns a quick leftward swipe into a wheel start: it times the drag, picks a speed class from its
 * horizontal speed, hands that to WheelRotator and hides itself until SpinPopup shows it again.
 * While visible, its hint image pulses.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SpinSwipeController : MonoBehaviour, IEndDragHandler, IEventSystemHandler, IBeginDragHandler, IDragHandler {

    [SerializeField]
    private CanvasRenderer image;

    [SerializeField]
    private WheelRotator wheelRotator;

    [HideInInspector]
    private AnimationSpeedState speedState;

    public float swipeImageFadeSpeed = 5;

    private float elpasedTime;
    private float beginDragTime;

    public enum AnimationSpeedState
    {
        STOP,
        SLOW,
        FAST
    }

    void Start ()
    {
    }
	
	void Update ()
    {
        SetSwipeImageAlpha();
    }

	public void SetImageAlpha(float alpha)
	{
		image.SetAlpha (alpha);
	}

    void SetSwipeImageAlpha()
    {
        elpasedTime += Time.deltaTime;

		// Alpha swings between 0 and 1; at speed 5 one cycle takes about 1.26 seconds.
		SetImageAlpha(0.5f + 0.5f * Mathf.Sin (elpasedTime * swipeImageFadeSpeed));
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        beginDragTime = Time.time;
    }

    public void OnDrag (PointerEventData eventData)
    {
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float time = Time.time - beginDragTime;
        var dragDirectionVecter = eventData.position - eventData.pressPosition;

        // The drag must go more than 50 pixels leftward in under one second.
        if (dragDirectionVecter.x < -50 && time < 1f)
        {
            // Pixels per second, positive for a leftward drag: 400 pixels in 0.2 seconds gives
            // 2000, SLOW; 800 pixels in 0.2 seconds gives 4000, FAST.
            float speed = dragDirectionVecter.x / time * -1;

            // At or below 700 the state from the previous swipe is kept. If that was STOP,
            // StartRotate returns without starting, and SpinPopup.Update shows the swipe area again.
            if (speed > 3000)
            {
                speedState = AnimationSpeedState.FAST;
            }
            else if (speed > 700)
            {
                speedState = AnimationSpeedState.SLOW;
            }

            wheelRotator.StartRotate(speedState);

            gameObject.SetActive(false);
        }
    }
}
