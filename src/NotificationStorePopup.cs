/*
 * Store notice showing a message from the server; its button only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationStorePopup : Popup
{
	public Text notificationText;
	
	// Use this for initialization
	void Start () {
	}

	public void OnClick()
	{
		Hide ();
	}

	/// <summary>
	/// This overload only sets the text.
	/// </summary>
	public void Show(string serverMessage)
	{
		notificationText.text = serverMessage;
	}
}
