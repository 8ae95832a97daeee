/*
 * Reports, on Android only, whether the Escape (back) or Menu key was released this frame; on
 * other platforms both return false.
 */
using UnityEngine;

public class AndroidKeyFunction 
{
	public static bool isBackButton(){
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyUp (KeyCode.Escape)) {
				return true;
			}
		}
		return false;
	}

	public static bool isMenuButton(){
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyUp (KeyCode.Menu)) {
				return true;
			}
		}
		return false;
	}
}
