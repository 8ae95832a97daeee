using UnityEngine;

/// <summary>
/// Has no behaviour of its own. The empty Start and Update leave the SoundManager untouched.
/// </summary>
public class SoundManagerActivator : MonoBehaviour {

	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	}
}
