/*
 * Every frame, sets the ScrollRect's velocity to (1,1) while isUp is true and to (-1,-1)
 * otherwise, printing which branch ran.
 */
using UnityEngine;
using UnityEngine.UI;

public class JackpotScroller : MonoBehaviour {

    public ScrollRect thisScrollRect;
    public bool isUp;
    public bool isDown;

    void Start () {
    }
	
	void Update () {

        if(isUp)
        {
            IncreaseSpeed();
        }
        else
        {
            DecreaseSpeed();
        }
	
	}

    void IncreaseSpeed()
    {
        print("IncreaseSpeed");
        thisScrollRect.velocity = new Vector2(1, 1);
    }
    void DecreaseSpeed()
    {
        print("DecreaseSpeed");
        thisScrollRect.velocity = new Vector2(-1, -1);
    }
}
