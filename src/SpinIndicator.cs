using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wheel's pointer. Once the wheel has slowed to its crawl (isGoingtoStop), the slot nearest
/// the pointer is checked each frame; when it is stopPrizeIndex, the wheel's stop phase starts.
/// </summary>
public class SpinIndicator : MonoBehaviour
{
	[SerializeField]
	private WheelRotator wheelRotator;

	[SerializeField]
	private List<SpinPrizeObject> prizeObjects;

	public int stopPrizeIndex;

	private bool stopSignaled;

	void Update()
	{
		if (!wheelRotator.isGoingtoStop)
		{
			stopSignaled = false;
			return;
		}

		if (stopSignaled)
			return;

		SpinPrizeObject nearest = null;
		float nearestDistance = 0;
		for (int i = 0; i < prizeObjects.Count; i++)
		{
			Vector3 d = prizeObjects[i].transform.position - transform.position;
			float distance = d.x * d.x + d.y * d.y;
			if (nearest == null || distance < nearestDistance)
			{
				nearest = prizeObjects[i];
				nearestDistance = distance;
			}
		}

		if (nearest != null && nearest.index == stopPrizeIndex)
		{
			stopSignaled = true;
			wheelRotator.StartStopSpinProcess();
		}
	}
}
