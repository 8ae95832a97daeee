/*
 * Each collision with an object named "Target" reports the seconds since Start and whether it is
 * the first such hit to the web view demo.
 */
using UnityEngine;

public class UniWebViewCube : MonoBehaviour {
	public UniWebDemo webViewDemo;

	private float startTime;
	private bool firstHit = true;

	// Use this for initialization
	void Start () {
		startTime = Time.time;
	}

	void OnCollisionEnter(Collision col) {
		if (col.gameObject.name == "Target") {
			webViewDemo.ShowAlertInWebview(Time.time - startTime, firstHit);
			firstHit = false;
		}
	}
}
