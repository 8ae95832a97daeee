using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stage of the spin result reveal. Each entry of states is an animated object; the first is
/// shown to play it, and StopAnimation hides them all.
/// </summary>
public class ResultAnimationObject : MonoBehaviour
{
	public List<GameObject> states;

	public void PlayFirstAnimation()
	{
		states[0].SetActive(true);
	}

	public void StopAnimation()
	{
		for (int i = 0; i < states.Count; i++)
		{
			states[i].SetActive(false);
		}
	}
}
