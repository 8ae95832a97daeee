/*
 * Spins the wheel and brings it to rest in stages, all driven from Update. StartRotate sets a base
 * speed and asks SpinPopup for a result, and the wheel turns at full speed until
 * StartReduceSpinSpeedProcess is called. It then slows linearly to a crawl of at least
 * secondLimitSpeed; once StartStopSpinProcess is called it decays to zero, calls StopImmediately
 * and asks SpinPopup to show the result half a second later.
 */
using UnityEngine;

public class WheelRotator : MonoBehaviour {

    [SerializeField]
    private SpinPopup spinPopUp;

    [SerializeField]
    private SpinIndicator indicator;

    /// <summary>
    /// STOP makes Update do nothing; only StartRotate and StopImmediately change it.
    /// </summary>
    public SpinSwipeController.AnimationSpeedState spinSpeedType;

    public float firstReduceSpeedSec = 4f;
    public float secondReduceSpeedSec = 3f;
    public float stopSec = 0.5f;

    public float firstLimitSpeed = 50;
    public float secondLimitSpeed = 20;

    public float spinSpeed;
    public float moveDelta;

    private bool isWhileReduceSpeed;
    private bool isWhileGoingStop;

    private float elpasedTimeAfterReduceSpeedSign;
    private float elpasedTimeAfterStopSign;

    private float firstReduceRatio = 1;
    private float secondReduceRatio = 1;
    private float stopRatio = 1;

    [HideInInspector]
    public bool isGoingtoStop = false;

    void Start () {
    }

    void Update()
    {
        if (spinSpeedType == SpinSwipeController.AnimationSpeedState.STOP)
        {
            return;
        }

        if (isWhileReduceSpeed)
        {
            elpasedTimeAfterReduceSpeedSign += Time.deltaTime;
            // Falls from 1 to 0 over firstReduceSpeedSec: at 600 degrees per second and 4 seconds,
            // speed drops below 50 after about 3.67 seconds.
            firstReduceRatio = 1 - (elpasedTimeAfterReduceSpeedSign / firstReduceSpeedSec);
            if (firstReduceRatio < 0)
            {
                firstReduceRatio = 0;
            }
        }

        moveDelta = spinSpeed * firstReduceRatio;

        //if spin speed is lower than first limit speed
        if (moveDelta < firstLimitSpeed)
        {
            //go to stop mode
            if (isWhileReduceSpeed)
            {
                isWhileReduceSpeed = false;
                // On the frame the first slowdown ends, speed is held at the limit; later frames
                // use the frozen ratio.
                moveDelta = firstLimitSpeed;
            }

            //comfirmed stop signed
            if (!isGoingtoStop)
            {
                isGoingtoStop = true;

                // The same timer is reused for the second slowdown, counted from this point.
                elpasedTimeAfterReduceSpeedSign = 0;
            }

            elpasedTimeAfterReduceSpeedSign += Time.deltaTime;
            // This ratio turns negative after secondReduceSpeedSec, but the clamp below keeps the
            // speed at secondLimitSpeed.
            secondReduceRatio = 1 - (elpasedTimeAfterReduceSpeedSign / secondReduceSpeedSec);
            moveDelta *= secondReduceRatio;
            if (moveDelta < secondLimitSpeed)
            {
                moveDelta = secondLimitSpeed;
            }

            if (isWhileGoingStop)
            {
                elpasedTimeAfterStopSign += Time.deltaTime;
                stopRatio = 1 - (elpasedTimeAfterStopSign / stopSec);
                // At least secondLimitSpeed times a ratio falling to 0 over stopSec, so it goes
                // below zero just after 0.5 seconds.
                moveDelta *= stopRatio;

                if (moveDelta < 0)
                {
                    //stop and show result
                    StopImmediately();
                    spinPopUp.ShowResultPopup(0.5f);
                    return;
                }
            }
        }

        // moveDelta is in degrees per second about the z axis, negated so the wheel turns opposite
        // to positive rotation.
        transform.Rotate(new Vector3(0, 0, 1), Time.deltaTime * moveDelta * -1);
    }

    public void StartRotate(SpinSwipeController.AnimationSpeedState speed) {
        switch (speed)
        {
            case SpinSwipeController.AnimationSpeedState.FAST:
                spinSpeed = 600;
                break;
            case SpinSwipeController.AnimationSpeedState.SLOW:
                spinSpeed = 200;
                break;
            // No result is requested either, so SpinPopup stays in WatingSwipe.
            default:
                return;
        }

        spinSpeedType = speed;
        isGoingtoStop = false;
        isWhileGoingStop = false;
        isWhileReduceSpeed = false;

        firstReduceRatio = 1;
        secondReduceRatio = 1;

        stopRatio = 1;

        spinPopUp.RequestDailySpinResult();
    }

    public void StopImmediately()
    {
        isGoingtoStop = false;
        isWhileReduceSpeed = false;
        isWhileGoingStop = false;

        spinSpeed = 0;
        spinSpeedType = SpinSwipeController.AnimationSpeedState.STOP;
        // Clearing the timers lets the next spin run its stages from zero.
        elpasedTimeAfterStopSign = 0;
        elpasedTimeAfterReduceSpeedSign = 0;
    }

    public void StartReduceSpinSpeedProcess()
    {
        isWhileReduceSpeed = true;
        elpasedTimeAfterReduceSpeedSign = 0;
    }

    public void StartStopSpinProcess()
    {
        isWhileGoingStop = true;
        elpasedTimeAfterStopSign = 0;
    }
}
