/*
 * A scroll list settles on whichever entry in TargetList overlaps the centre collider. Awake takes
 * the first two BoxCollider2D components as the centre and transform colliders, so at least two
 * are needed. Update calls EndScrollDetect every frame. While nothing is being dragged or tweened,
 * it samples the vertical position about every 0.1 s and, once movement falls below 0.0005, calls
 * CenterOnItem. OnDrags sets the drag flag and kills every DOTween tween; EndDrags clears both
 * flags. StartAnimation tweens scrollArea to endAnimationPos in a loop.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
[RequireComponent(typeof(ScrollRect), typeof(Collider2D))]
public class ScrollRectEnsureVisibleJackpot : MonoBehaviour
{
	public bool Snap;
	public RectTransform MaskTransform; 
	
	ScrollRect _mScrollRect;
	RectTransform _mScrollTransform;
	RectTransform _mContent;
	
	public RectTransform[] TargetList;
	public RectTransform CenteredObject;
	public Collider2D CenterCollider;
	public Collider2D TransformCollider;
	bool isNeedCenterized;
	public float AnimTime = 0.5f;

	private float lastScrollPosition;
	private float timeDetector = 0;
	private Vector2 tempNormalizedPosition;
	private float tempPos;
	private float tempDistance;
	private bool isTweening;
	private bool isDrag;
	public RectTransform scrollArea;
	public Vector2 startAnimationPos;
	public Vector2 endAnimationPos;
	public int loops;
	public float loopTime;
	Sequence jackpotSeqInc;
	Sequence jackpotSeqDec;
	
	void Awake()
	{
		
		_mScrollRect = GetComponent<ScrollRect>();
		_mScrollTransform = _mScrollRect.transform as RectTransform;
		_mContent = _mScrollRect.content;
		CenteredObject = TargetList[0];
		var box = GetComponents<BoxCollider2D>();
		CenterCollider = box[0];
		TransformCollider = box[1];
		startAnimationPos = scrollArea.anchoredPosition;
	}
	void Update()
	{
		EndScrollDetect();
	}
	public void CenterOnItem() 
	{
		RectTransform target = null;
		for(int i=0;i<TargetList.Length;i++)
		{
			if(TargetList[i].collider2D.bounds.Intersects(CenterCollider.bounds))
			{
				target = TargetList[i];
				CenteredObject = target;
				break;
			}
		}
		if(target != null)
		{
			var viewportLocalPosition = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(target));
			var centerPoint = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(MaskTransform));
			var delta = centerPoint - viewportLocalPosition;
            delta.z = 0.0f;
            if (!_mScrollRect.horizontal) delta.x = 0f;
            if (!_mScrollRect.vertical) delta.y = 0f;
			// The offset is divided by the scrollable range. For example, content 1000 tall in a
			// 400 tall viewport gives 600, so a 60 unit offset becomes 0.1 of normalized position.
			var normalizedDelta = new Vector2(delta.x / (_mContent.rect.size.x - _mScrollTransform.rect.size.x), delta.y / (_mContent.rect.size.y - _mScrollTransform.rect.size.y));
			var finalNormalizedPosition = _mScrollRect.normalizedPosition - normalizedDelta;
			if (_mScrollRect.movementType != ScrollRect.MovementType.Unrestricted)
			{
				finalNormalizedPosition.x = Mathf.Clamp01(finalNormalizedPosition.x);
				finalNormalizedPosition.y = Mathf.Clamp01(finalNormalizedPosition.y);
			}
			if (Snap)
			{
				_mScrollRect.normalizedPosition = finalNormalizedPosition;
			}
			else
			{
				// Without Snap, only isTweening is set. That stops EndScrollDetect from checking
				// again until EndDrags clears it.
				isTweening = true;
			}
		}
	}
	Vector3 GetWidgetWorldPoint(RectTransform target)
	{
		if(target != null)
		{
			// This offset moves the point from the pivot to the rect's centre. A pivot of (0,1) on
			// a 100x50 rect gives (50,-25). A null target gives Vector3.zero.
			var pivotOffset = new Vector3((0.5f - target.pivot.x) * target.rect.size.x, (0.5f - target.pivot.y) * target.rect.size.y, 0f);
			var localPosition = target.localPosition + pivotOffset;
			return target.parent.TransformPoint(localPosition);
		}
		return Vector3.zero;
	}
	
	Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
	{
		return target.InverseTransformPoint(worldPoint);
	}
	
	public void EndScrollDetect()
	{
		if(!isDrag)
		{
			// Negative vertical positions, such as during overscroll, are not sampled. In that
			// case the previous tempPos and distance are kept.
			if(_mScrollRect.verticalNormalizedPosition >= 0)
			{
				tempPos = _mScrollRect.verticalNormalizedPosition;
				tempDistance = lastScrollPosition - tempPos;
				if(tempDistance < 0) tempDistance = tempDistance * -1;
			}
			if(!isTweening)
			{
				if(timeDetector > 0.1f)
				{
					if(tempDistance > 0.0005)
					{
						lastScrollPosition = tempPos;
						print("still not stop");
					}
					else
					{
						RectTransform target = null;
						for(int i=0;i<TargetList.Length;i++)
						{
							if(TargetList[i].collider2D.bounds.Intersects(CenterCollider.bounds))
							{
								target = TargetList[i];
								break;
							}
						}

						var viewportLocalPosition = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(target));
						var centerPoint = GetWorldPointInWidget(_mScrollTransform, GetWidgetWorldPoint(MaskTransform));
						
						var delta = centerPoint - viewportLocalPosition;
						
						// The item is recentred if the list moved since the last sample or the
						// overlapping item is not exactly centred vertically.
						if(lastScrollPosition != tempPos || delta.y != 0f)
						{
							print("centering");
							CenterOnItem();
							lastScrollPosition = tempPos;
						}
					}
					timeDetector = 0;
				}
				// timeDetector is reset after each check, so checks happen about every 0.1 s.
				// Dragging holds it at 0.
				timeDetector += Time.deltaTime;
			}
		}
		else
		{
			timeDetector = 0;
		}
	}
	public void OnDrags()
	{
		isDrag = true;
		DOTween.KillAll();
	}
	public void EndDrags()
	{
		isDrag = false;
		isTweening = false;
	}
	public void StartAnimation(int numberPos)
	{
		Vector2 startPos = new Vector2(0, startAnimationPos.y + (numberPos*20));
		jackpotSeqInc = DOTween.Sequence ();
		jackpotSeqInc.Append (scrollArea.DOAnchorPos (endAnimationPos,loopTime,false));
		jackpotSeqInc.Append (scrollArea.DOAnchorPos (endAnimationPos,0f,false));
		jackpotSeqInc.SetLoops (loops);
		jackpotSeqInc.Play ();
	}
	
	public void EndAnimation(int numberPos)
	{
	}
}
