using UnityEngine;
using UnityEngine.UI;

public class Beginner : MonoBehaviour {
	public Slider SliderBet;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void OnBeginerOnEvt()
	{
		SliderBet.gameObject.SetActive (true);
	}
	/// <summary>
	/// Only valid while a FindRoomScene is current; otherwise scene is null. The first call only
	/// sets bStartAni. ChangeValues runs from the second call on.
	/// </summary>
	public void OnSendGetRoomInfo()
	{
		FindRoomScene scene = SceneManager.CurrentScene as FindRoomScene;
		if (scene.bStartAni == false) 
		{
			scene.bStartAni = true;
			return;
		}
		scene.ChangeValues (false);
	}

}
