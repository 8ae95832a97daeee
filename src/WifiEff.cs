using UnityEngine;

public class WifiEff : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Clears WifiPlay on the animator held by GameManager, which controls every wifi effect at
	/// once.
	/// </summary>
	public void OnStopAni()
	{
		GameManager.Instance.wifiAni.SetBool ("WifiPlay", false);
	}
}
