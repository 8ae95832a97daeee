using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Horizontal snap for a ScrollRect: once the content stops moving, it tweens so that the nearest
/// active entry of TargetList sits on this object's centre.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectCenterOnChild : MonoBehaviour
{
	public RectTransform[] TargetList;
	public float AnimTime = 0.25f;

	ScrollRect _mScrollRect;
	float lastContentX;

	void Awake()
	{
		_mScrollRect = GetComponent<ScrollRect>();
	}

	void Update()
	{
		RectTransform content = _mScrollRect.content;
		if (TargetList == null || DOTween.IsTweening(content))
			return;

		// Still moving (dragged, flung or moved by code): wait for a still frame.
		if (content.anchoredPosition.x != lastContentX)
		{
			lastContentX = content.anchoredPosition.x;
			return;
		}

		Transform space = content.parent;
		float center = space.InverseTransformPoint(transform.position).x;
		float delta = 0;
		bool found = false;
		for (int i = 0; i < TargetList.Length; i++)
		{
			if (TargetList[i] == null || !TargetList[i].gameObject.activeSelf)
				continue;

			float d = center - space.InverseTransformPoint(TargetList[i].position).x;
			if (!found || Mathf.Abs(d) < Mathf.Abs(delta))
			{
				delta = d;
				found = true;
			}
		}

		if (found && Mathf.Abs(delta) > 1f)
			content.DOAnchorPos(new Vector2(content.anchoredPosition.x + delta, content.anchoredPosition.y), AnimTime);
	}
}
