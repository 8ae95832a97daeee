using UnityEngine;

/// <summary>
/// Sets the animator bool "Ani" every frame once OnFinishFinger has run; before that the animator
/// keeps its own default state.
/// </summary>
public class Finger : MonoBehaviour {

	private Animator fingerAni;


	private bool twoAni;
	// Use this for initialization
	void Start () {
		fingerAni = GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update ()
    {
		if(twoAni)
        {
			fingerAni.SetBool ("Ani",true);
		}
	}

	/// <summary>
	/// Never clears the flag, so once called the "Ani" bool stays true for the life of this
	/// component.
	/// </summary>
	public void OnFinishFinger()
    {
		twoAni = true;
	}
}
