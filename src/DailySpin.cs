using UnityEngine;

public class DailySpin : MonoBehaviour {

	public GameObject thePointer; //attach in Inspector
	private Vector2 lastPointerPos;
	private RectTransform pointerRect;
	void Start () {
		pointerRect = thePointer.GetComponent<RectTransform>();
		lastPointerPos = pointerRect.anchoredPosition;
	}

	void Update () {
	}
	
    //this is the trigger that lets the wheel start spinning
	public void StartTurning() {
	    // A fixed torque kick; the spin then depends on the Rigidbody2D's drag and mass.
	    rigidbody2D.AddTorque(10000f);
	}
	/// <summary>
	/// Torque equals the summed x and y movement of the pointer since Start, not since the last
	/// call, because lastPointerPos is never updated.
	/// </summary>
	public void TurningByDrag()
	{
	    Vector2 currentPos = pointerRect.anchoredPosition;
	    // Moving right or up gives positive torque; a diagonal move of (+5, -5) cancels to zero.
	    float delta = (currentPos.x - lastPointerPos.x) + (currentPos.y - lastPointerPos.y);
		rigidbody2D.AddTorque(delta);
	}

}
