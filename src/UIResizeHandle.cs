/*
 * Resizes a target RectTransform while the user drags this handle. Each drag delta moves one edge
 * or corner, chosen by _side, and the opposite edge or corner stays put. The math treats each
 * rect's localPosition as its centre, so the new centre is rebuilt from the fixed side and the new
 * size. An optional _limits rect bounds the dragged side, minWidth and minHeight set a lower size,
 * and _isSquare makes corner drags keep the sides equal. After each resize of a set target, the
 * configured callbacks get a SendMessage call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[UnityEngine.RequireComponent(typeof(RectTransform))]
public class UIResizeHandle : MonoBehaviour, IEndDragHandler, IDragHandler
{
	/// <summary>
	/// Lower size bounds in local units; edge drags clamp the delta to them and corner drags clamp
	/// the size through CheckMinSize.
	/// </summary>
	public int minWidth = 100;
	public int minHeight = 100;
	
	/// <summary>
	/// Rect that is resized; with none set, Resize returns before any callback runs.
	/// </summary>
	[SerializeField]
	private RectTransform _target;
	/// <summary>
	/// Edge or corner this handle moves; the opposite one is held fixed.
	/// </summary>
	[SerializeField]
	private Pivot _side;
	/// <summary>
	/// Read only by the corner cases; edge drags ignore it.
	/// </summary>
	[SerializeField]
	private bool _isSquare;
	/// <summary>
	/// Optional bounding rect, compared through its localPosition and sizeDelta, so it has to share
	/// the target's parent space and centred pivot for the edges to line up.
	/// </summary>
	[SerializeField]
	private RectTransform _limits;
	/// <summary>
	/// Each entry's target receives its message after a resize; entries with no target or an empty
	/// message are skipped.
	/// </summary>
	[SerializeField]
	private UIEventCallback[] _resizeEvents;
	
	/// <summary>
	/// Each drag event's delta is applied at once, so the size follows the pointer in small steps.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		Resize(eventData.delta);
	}
	
	/// <summary>
	/// The final delta of the drag is applied as well.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData)
	{
		Resize(eventData.delta);
	}
	

    private void Resize(Vector2 delta)
    {
        if (_target == null)
        {
            return;
        }
		
        // Taken as the rect's centre; every case adds or subtracts half sizes from it.
        Vector2 pos = _target.localPosition;
        Vector2 size = _target.sizeDelta;

        switch (_side)
        {
            // Top edge: the size grows by delta.y and the centre moves by half of it, so the
            // bottom edge stays. Example: size 120, minHeight 100 and delta -50 become delta -20,
            // giving size 100 with the centre 10 lower and the bottom unmoved.
            case Pivot.Top:
                if (_limits != null)
                {
                    // Example: centre 0, height 200, delta 50 and a 220-high limit centred at 0
                    // give newEdge 125 against 110, so delta drops to 35.
                    var newEdge = _target.localPosition.y + (size.y + delta.y) * 0.5f;
                    var limitEdge = _limits.localPosition.y + _limits.sizeDelta.y * 0.5f;
                    if (newEdge > limitEdge)
                    {
                        delta.y -= newEdge - limitEdge;
                    }
                }
                // The minimum check runs after the limit check, so the size bound wins when both
                // apply.
                if (size.y + delta.y < minHeight)
                {
                    delta.y = minHeight - size.y;
                }
                pos.y += delta.y * 0.5f;
                size.y += delta.y;
                _target.localPosition = pos;
                _target.sizeDelta = size;
                break;

            // Bottom edge: a positive delta.y moves the edge up and shrinks the rect; subtracting
            // from the size while shifting the centre by half keeps the top edge fixed.
            case Pivot.Bottom:
                if (_limits != null)
                {
					var newEdge = pos.y + delta.y * 0.5f - (size.y - delta.y) * 0.5f;
                    var limitEdge = _limits.localPosition.y - _limits.sizeDelta.y * 0.5f;
                    if (newEdge < limitEdge)
                    {
                        delta.y -= newEdge - limitEdge;
                    }
                }
                // Clamps so the height ends at exactly minHeight: size 150, minHeight 100 and
                // delta 80 become delta 50.
                if (size.y - delta.y < minHeight)
                {
                    delta.y = size.y - minHeight;
                }
                pos.y += delta.y * 0.5f;
                size.y -= delta.y;
                _target.localPosition = pos;
                _target.sizeDelta = size;
                break;

            // Mirrors Bottom on the x axis: dragging right shrinks the width and the right edge
            // stays.
            case Pivot.Left:
                if (_limits != null)
                {
                    var newEdge = pos.x + delta.x * 0.5f - (size.x - delta.x) * 0.5f;
                    var limitEdge = _limits.localPosition.x - _limits.sizeDelta.x * 0.5f;
                    if (newEdge < limitEdge)
                    {
                        delta.x -= (newEdge - limitEdge);
                    }
                }
                if ((size.x - delta.x) < minWidth)
                {
                    delta.x = size.x - minWidth;
                }
                pos.x += delta.x * 0.5f;
                size.x -= delta.x;
                _target.localPosition = pos;
                _target.sizeDelta = size;
                break;

            // Mirrors Top on the x axis: dragging right widens the rect and the left edge stays.
            case Pivot.Right:
                if (_limits != null)
                {
                    var newEdge = pos.x + (size.x + delta.x) * 0.5f;
                    var limitEdge = _limits.localPosition.x + _limits.sizeDelta.x * 0.5f;
                    if (newEdge > limitEdge)
                    {
                        delta.x -= newEdge - limitEdge;
                    }
                }
                if (size.x + delta.x < minWidth)
                {
                    delta.x = minWidth - size.x;
                }
                pos.x += delta.x * 0.5f;
                size.x += delta.x;
                _target.localPosition = pos;
                _target.sizeDelta = size;
                break;

            // Each corner case records the opposite corner, builds the new size from the delta,
            // raises it to the minimum, fits it to the limits and, with _isSquare, equalises the
            // sides. The centre is then rebuilt from the fixed corner. Here dragging left or up
            // enlarges the rect.
            case Pivot.TopLeft:
                Vector2 fixedBottomRight = pos;
                fixedBottomRight.x += size.x * 0.5f;
                fixedBottomRight.y -= size.y * 0.5f;
                size.x = size.x - delta.x;
                size.y = size.y + delta.y;
                size = CheckMinSize(size);
                if (_limits != null)
                {
                    Vector2 limitCorner = _limits.localPosition;
                    limitCorner.x -= _limits.sizeDelta.x * 0.5f;
                    limitCorner.y += _limits.sizeDelta.y * 0.5f;
                    // If the left edge would pass the limit's left side, the width is set so the
                    // edge lands on it; the height test does the same for the top.
                    if (fixedBottomRight.x - size.x + delta.x < limitCorner.x)
                    {
                        size.x = fixedBottomRight.x - limitCorner.x;
                    }
                    if (fixedBottomRight.y + size.y + delta.y > limitCorner.y)
                    {
                        size.y = limitCorner.y - fixedBottomRight.y;
                    }

                    // A mostly vertical drag copies height into width unless that width would
                    // cross the left limit, in which case width goes into height. A mostly
                    // horizontal drag does the reverse against the top limit. Equal magnitudes
                    // leave the sides unequal.
                    if (_isSquare)
                    {
                        float deltaXAbs = Mathf.Abs(delta.x);
                        float deltaYAbs = Mathf.Abs(delta.y);

                        if (deltaXAbs < deltaYAbs)
                        {
                            if (fixedBottomRight.x - size.y < limitCorner.x)
                            {
                                size.y = size.x;
                            }
                            else
                            {
                                size.x = size.y;
                            }
                        }
                        else if (deltaXAbs > deltaYAbs)
                        {
                            if (fixedBottomRight.y + size.x > limitCorner.y)
                            {
                                size.x = size.y;
                            }
                            else
                            {
                                size.y = size.x;
                            }
                        }
                    }
                }
                else
                {
                    size = CheckUnlimitSquare(size, delta);
                }
                // The centre is half the size away from the fixed bottom-right corner, so that
                // corner does not move.
                Vector2 newPos = fixedBottomRight;
                newPos.x -= size.x * 0.5f;
                newPos.y += size.y * 0.5f;
                _target.localPosition = newPos;
                _target.sizeDelta = size;
                break;

            // Dragging right and up both enlarge the rect, so the delta is added; the bottom-left
            // corner stays.
            case Pivot.TopRight:
                Vector2 fixedBottomLeft = pos;
                fixedBottomLeft -= size * 0.5f;
                size = CheckMinSize(size + delta);
                if (_limits != null)
                {
                    Vector2 limitCorner = _limits.localPosition;
                    limitCorner += _limits.sizeDelta * 0.5f;
                    if (fixedBottomLeft.x + size.x + delta.x > limitCorner.x)
                    {
                        size.x = limitCorner.x - fixedBottomLeft.x;
                    }
                    if (fixedBottomLeft.y + size.y + delta.y > limitCorner.y)
                    {
                        size.y = limitCorner.y - fixedBottomLeft.y;
                    }
                    if (_isSquare)
                    {
                        float deltaXAbs = Mathf.Abs(delta.x);
                        float deltaYAbs = Mathf.Abs(delta.y);

                        if (deltaXAbs < deltaYAbs)
                        {
                            if (fixedBottomLeft.x + size.y > limitCorner.x)
                            {
                                size.y = size.x;
                            }
                            else
                            {
                                size.x = size.y;
                            }
                        }
                        else if (deltaXAbs > deltaYAbs)
                        {
                            if (fixedBottomLeft.y + size.x > limitCorner.y)
                            {
                                size.x = size.y;
                            }
                            else
                            {
                                size.y = size.x;
                            }
                        }
                    }
                }
                else
                {
                    size = CheckUnlimitSquare(size, delta);
                }
                _target.localPosition = (fixedBottomLeft + size * 0.5f);
                _target.sizeDelta = size;
                break;

            // Dragging left and down both enlarge the rect, so the delta is subtracted; the
            // top-right corner stays.
            case Pivot.BottomLeft:
                Vector2 fixedTopRight = pos;
                fixedTopRight += size * 0.5f;
                size = CheckMinSize(size - delta);
                if (_limits != null)
                {
                    Vector2 limitCorner = _limits.localPosition;
                    limitCorner -= _limits.sizeDelta * 0.5f;
                    if (fixedTopRight.x - size.x + delta.x < limitCorner.x)
                    {
                        size.x = fixedTopRight.x - limitCorner.x;
                    }
                    if (fixedTopRight.y - size.y + delta.y < limitCorner.y)
                    {
                        size.y = fixedTopRight.y - limitCorner.y;
                    }
                    if (_isSquare)
                    {
                        float deltaXAbs = Mathf.Abs(delta.x);
                        float deltaYAbs = Mathf.Abs(delta.y);

                        if (deltaXAbs < deltaYAbs)
                        {
                            if (fixedTopRight.x - size.y < limitCorner.x)
                            {
                                size.y = size.x;
                            }
                            else
                            {
                                size.x = size.y;
                            }
                        }
                        else if (deltaXAbs > deltaYAbs)
                        {
                            if (fixedTopRight.y - size.x < limitCorner.y)
                            {
                                size.x = size.y;
                            }
                            else
                            {
                                size.y = size.x;
                            }
                        }
                    }
                }
                else
                {
                    size = CheckUnlimitSquare(size, delta);
                }
                _target.localPosition = fixedTopRight - size * 0.5f;
                _target.sizeDelta = size;
                break;

            // Dragging right widens and dragging down heightens; the top-left corner stays.
            case Pivot.BottomRight:
                Vector2 fixedTopLeft = pos;
                fixedTopLeft.x -= size.x * 0.5f;
                fixedTopLeft.y += size.y * 0.5f;
                size.x = size.x + delta.x;
                size.y = size.y - delta.y;
                size = CheckMinSize(size);
                if (_limits != null)
                {
                    Vector2 limitCorner = _limits.localPosition;
                    limitCorner.x += _limits.sizeDelta.x * 0.5f;
                    limitCorner.y -= _limits.sizeDelta.y * 0.5f;
                    if (fixedTopLeft.x + size.x + delta.x > limitCorner.x)
                    {
                        size.x = limitCorner.x - fixedTopLeft.x;
                    }
                    if (fixedTopLeft.y - size.y + delta.y < limitCorner.y)
                    {
                        size.y = fixedTopLeft.y - limitCorner.y;
                    }
                    if (_isSquare)
                    {
                        float deltaXAbs = Mathf.Abs(delta.x);
                        float deltaYAbs = Mathf.Abs(delta.y);

                        if (deltaXAbs < deltaYAbs)
                        {
                            if (fixedTopLeft.x + size.y > limitCorner.x)
                            {
                                size.y = size.x;
                            }
                            else
                            {
                                size.x = size.y;
                            }
                        }
                        else if (deltaXAbs > deltaYAbs)
                        {
                            if (fixedTopLeft.y - size.x < limitCorner.y)
                            {
                                size.x = size.y;
                            }
                            else
                            {
                                size.y = size.x;
                            }
                        }
                    }
                }
                else
                {
                    size = CheckUnlimitSquare(size, delta);
                }
                Vector2 newPosition = fixedTopLeft;
                newPosition.x += size.x * 0.5f;
                newPosition.y -= size.y * 0.5f;
                _target.localPosition = newPosition;
                _target.sizeDelta = size;
                break;
        }
		
		// Runs after each handled side; DontRequireReceiver means a target without a matching
		// method raises no error.
		for (int i = 0, iMax = _resizeEvents.Length; i < iMax; i++)
		{
			var callback = _resizeEvents[i];
			if (callback.target != null && !string.IsNullOrEmpty(callback.message))
			{
				callback.target.SendMessage(callback.message, SendMessageOptions.DontRequireReceiver);
			}
		}
    }
	
	/// <summary>
	/// Raises each axis separately to its minimum; larger sizes pass unchanged.
	/// </summary>
	private Vector2 CheckMinSize(Vector2 size)
	{
		if (size.x < minWidth)
		{
			size.x = minWidth;
		}
		
		if (size.y < minHeight)
		{
			size.y = minHeight;
		}
		
		return size;
	}
	
	/// <summary>
	/// Used when there are no limits; it squares by the dominant drag axis. Delta (3, 10) gives
	/// width = height, (10, 3) gives height = width, and equal magnitudes, such as a zero delta,
	/// leave the size alone.
	/// </summary>
	private Vector2 CheckUnlimitSquare(Vector2 size, Vector2 delta)
	{
		if (!_isSquare)
		{
			return size;
		}
		
		float deltaXAbs = Mathf.Abs(delta.x);
		float deltaYAbs = Mathf.Abs(delta.y);
		
		if (deltaXAbs < deltaYAbs)
		{
			size.x = size.y;
		}
		else if (deltaXAbs > deltaYAbs)
		{
			size.y = size.x;
		}
	
		return size;
	}
	
	/// <summary>
	/// Edge or corner a handle drags; Resize keeps the opposite one in place.
	/// </summary>
	public enum Pivot
	{
	    Top, Bottom, Left, Right, TopLeft, TopRight, BottomLeft, BottomRight
	}
}
