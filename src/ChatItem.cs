/*
 * Text slots that ChatPopup.NewMessage fills with the sender line and the message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatItem : MonoBehaviour 
{
	public Text Sender;
	public Text Message;
}
