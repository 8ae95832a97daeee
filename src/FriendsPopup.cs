using UnityEngine;

/// <summary>
/// Friends window; its only action is closing itself.
/// </summary>
public class FriendsPopup : Popup {
	
	
	
	// Use this for initialization
	public FriendsPopup()
	{

	}
	
	public void OnClick(){
		Hide ();
	}
}
