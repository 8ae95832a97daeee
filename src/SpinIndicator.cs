using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wheel's pointer. The wheel's slots sit clockwise in list order, the first under the pointer while the wheel
/// is unturned, so the wheel's angle tells which slot is under the pointer. Once the wheel has slowed to its crawl
/// (isGoingtoStop), that slot is checked each frame; when it is stopPrizeIndex, the wheel's stop phase starts.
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

		// The wheel turns clockwise, so its z angle falls; slot i comes under the pointer at i slot widths.
		float slotAngle = 360f / prizeObjects.Count;
		int slot = Mathf.RoundToInt(wheelRotator.transform.localEulerAngles.z / slotAngle) % prizeObjects.Count;

		if (prizeObjects[slot].index == stopPrizeIndex)
		{
			stopSignaled = true;
			wheelRotator.StartStopSpinProcess();
		}
	}
}
