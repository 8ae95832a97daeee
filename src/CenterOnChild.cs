/*
 * Snaps a horizontally scrolled grid into place when a drag ends, so that its local x lands on the
 * nearest whole multiple of the cell width.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CenterOnChild : MonoBehaviour, IEndDragHandler {

	public ScrollRect ScrollPanel;
	public GridLayoutGroup GridGroup;
	// Use this for initialization
	void Start () {
	
	}

	public void OnEndDrag( PointerEventData eventData )
	{
		float itemSize = GridGroup.cellSize.x;

		float gridX = GridGroup.gameObject.GetComponent<RectTransform>().localPosition.x;    
		// Only cellSize.x is used, not grid spacing. Example: with a cell width of 200 and x at
		// -530, -530/200 = -2.65 rounds to -3, overValue = -530 - (-600) = 70, and x becomes -600.
		// At exactly half-way, Mathf.RoundToInt picks the even index.
		int index = Mathf.RoundToInt(gridX / itemSize);

		float overValue = gridX - itemSize * index;

		// Any y offset is reset to 0 along with the snap.
		GridGroup.gameObject.GetComponent<RectTransform>().localPosition = new Vector2(gridX - overValue, 0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
