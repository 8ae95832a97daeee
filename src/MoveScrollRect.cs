/*
 * Shifts this object's RectTransform by a fixed distance along one axis per call, changing only
 * anchoredPosition.
 */
using UnityEngine;

public class MoveScrollRect : MonoBehaviour {
	public float distance;
    RectTransform thisRect;

    void Start () {
		// The Move methods use this cached reference, so they must not be called before Start has
		// run.
		thisRect = GetComponent<RectTransform>();
	}
	
	public void MoveUp(){
		// Example: with distance 20 and anchoredPosition (0, 100), MoveUp gives (0, 120), and
		// MoveDown from there returns to (0, 100).
		Vector2 moveTo = new Vector2(thisRect.anchoredPosition.x , thisRect.anchoredPosition.y + distance);
		thisRect.anchoredPosition = moveTo;
	}

	public void MoveDown(){
        Vector2 moveTo = new Vector2(thisRect.anchoredPosition.x, thisRect.anchoredPosition.y - distance);
        thisRect.anchoredPosition = moveTo;
    }

    public void MoveLeft()
    {
        Vector2 moveTo = new Vector2(thisRect.anchoredPosition.x - distance, thisRect.anchoredPosition.y);
        thisRect.anchoredPosition = moveTo;
    }

	public void MoveRight(){
        Vector2 moveTo = new Vector2(thisRect.anchoredPosition.x + distance, thisRect.anchoredPosition.y);
        thisRect.anchoredPosition = moveTo;
    }
}
