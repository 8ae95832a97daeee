using UnityEngine;

// Facade for getting information of UniWebView.
public class UniWebViewHelper {

	// Get the current screen height.
	public static int screenHeight {
		get { 
			// Both values are in pixels and are read on each call, so they follow rotation and
			// resizes.
			return Screen.height;
		}
	}

	// Get the current screen width.
	public static int screenWidth {
		get {
			return Screen.width;
		}
	}
}
