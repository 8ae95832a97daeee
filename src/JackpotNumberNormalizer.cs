/*
 * When JackpotIncrease is called, starts the rolling animation on every jackpot digit scroller in
 * allJackpotNumber, passing 9.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class JackpotNumberNormalizer : MonoBehaviour {

    public int JackpotNumber;
    public List <ScrollRectEnsureVisibleJackpot> allJackpotNumber;


	void Start () {
	}
	
	void Update () {
	}

	public void JackpotIncrease()
	{
		for (int i =0;i<allJackpotNumber.Count;i++) {
			allJackpotNumber [i].StartAnimation (9);
		}
	}
}
