/*
 * Shows the player's inbox as a scrolling grid of message rows loaded from the server, with
 * compose, blacklist and multi-delete actions. Show resets the empty notice and the delete button,
 * then calls RefreshMessage. RefreshMessage attaches HandleLoadAllMessages to the server event
 * before sending the request. The handler detaches itself, rebuilds the grid from the JSON reply
 * and records each row in m_messageItem. Deletion follows the same attach, request and self-detach
 * pattern with SelectedMessageID as the payload, and RemoveMessage then drops each deleted row
 * locally.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class MessagePopup : Popup
{
	public Transform Grid;
	public Scrollbar MessageScrollbar;
	public GameObject DeleteButton;
	public GameObject LoadingCircle;

	public Text NoMessageNotification;
	public Text TitleText;
	public Text DeleteText;
	public Text ComposeText;
	public Text BlacklistText;

	/// <summary>
	/// IDs of the rows the player has ticked; it is public so other code can add to it, and its
	/// count drives the delete button through UpdateDeleteButtonState.
	/// </summary>
	public List<int> SelectedMessageID = new List<int>();
	/// <summary>
	/// Rows currently in the grid, kept so RemoveMessage can find a row by its message ID.
	/// </summary>
	private List<MessageItem> m_messageItem = new List<MessageItem>();

	void SetupString()
	{
		TitleText.text = StringDataManager.GetString("POPUPS", "MESSAGE_TITLE");
		DeleteText.text = StringDataManager.GetString("POPUPS", "MESSAGE_DELETE");
		ComposeText.text = StringDataManager.GetString("POPUPS", "MESSAGE_COMPOSE");
		BlacklistText.text = StringDataManager.GetString("POPUPS", "MESSAGE_BLACKLIST");
	}

	public override void Show()
	{
		base.Show();

		SetupString();

		NoMessageNotification.gameObject.SetActive(false);
		NoMessageNotification.text = StringDataManager.GetString("NOTIFICATION", "NO_MESSAGE");
		DeleteButton.SetActive(false);

		RefreshMessage();
	}

	public void RefreshMessage()
	{
		ClearGrid();
		SelectedMessageID.Clear();
		m_messageItem.Clear();
		LoadingCircle.SetActive(true);

		// The handler is attached before the request is sent so the reply cannot be missed; it
		// detaches itself when it runs.
		ServerManager.Instance.OnLoadAllMessages += HandleLoadAllMessages;
		ServerManager.Instance.LoadAllMessages();
	}

	public void RemoveMessage(int messageID)
	{
		// Only the first row with a matching ID is removed; an unknown ID removes nothing, but the
		// scrollbar and the empty notice are still recomputed.
		for (int a = 0; a < m_messageItem.Count; a++) {
			if (m_messageItem[a].MessageID == messageID) {
				Destroy (m_messageItem[a].gameObject);
				m_messageItem.RemoveAt(a);
				break;
			}
		}

		// More than four rows need scrolling, and at zero rows the empty-inbox notice appears.
		if (m_messageItem.Count > 4) {
			MessageScrollbar.gameObject.SetActive (true);
		} else {
			MessageScrollbar.gameObject.SetActive (false);
			if (m_messageItem.Count == 0) {
				NoMessageNotification.gameObject.SetActive (true);
			}
		}
	}

	public void HandleLoadAllMessages(string jsonData)
	{
		ServerManager.Instance.OnLoadAllMessages -= HandleLoadAllMessages;
		LoadingCircle.SetActive(false);

		// Clearing here as well as in RefreshMessage makes the grid hold only the rows from this
		// reply.
		ClearGrid();
		SelectedMessageID.Clear();
		m_messageItem.Clear();

		JObject result = JObject.Parse(jsonData);
		// The reply must carry an integer Total and, when Total is positive, a Data array of
		// message objects with the fields read below.
		int total = (int)result["Total"];

		if (total > 0) {
			JArray list = JArray.Parse (result ["Data"].ToString ());
			// Walking the array from the end makes the last entry the first child of Grid.
			for (int a = list.Count - 1; a >= 0; a--) {
				GameObject newMessageItem = (GameObject)Instantiate(Resources.Load("Prefabs/MessageItem"));
				newMessageItem.transform.SetParent(Grid);
				// SetParent keeps the world position, which can change the local scale, so the
				// scale is reset to 1.
				newMessageItem.transform.localScale = new Vector3(1, 1, 1);

				MessageItem item = newMessageItem.GetComponent<MessageItem>();
				item.Initialize((int)list[a]["InboxID"], (int)list[a]["SenderID"], list[a]["SentTime"].ToString(), list[a]["Message"].ToString(),
					(int)list[a]["IsRead"], (int)list[a]["Gender"], list[a]["Nickname"].ToString());
				m_messageItem.Add(item);
			}

			// Scrollbar visibility here uses the server's Total rather than the number of rows
			// built.
			if (total > 4) {
				MessageScrollbar.gameObject.SetActive (true);
			} else {
				MessageScrollbar.gameObject.SetActive (false);
			}
		} else {
			NoMessageNotification.gameObject.SetActive (true);
		}
	}

	public void ClearGrid()
	{
		for (int a = Grid.childCount - 1; a >= 0; a--) {
			Destroy(Grid.GetChild(a).gameObject);
		}
	}

	public void UpdateDeleteButtonState()
	{
		if (SelectedMessageID.Count > 0) {
			DeleteButton.SetActive (true);
		} else {
			DeleteButton.SetActive (false);
		}
	}

	public void ComposeButton_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		PopupManager.ShowPopup("ComposeMessagePopup");
	}

	public void BlacklistButton_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		PopupManager.ShowPopup ("BlacklistPopup");
	}

	public void DeleteButton_Click()
	{
		SoundManager.instance.PlayButtonSound ();
		LoadingCircle.SetActive (true);

		ServerManager.Instance.OnDeleteMessages += HandleDeleteMessage;
		ServerManager.Instance.DeleteMessages(SelectedMessageID);
	}

	public void HandleDeleteMessage(string jsonData)
	{
		ServerManager.Instance.OnDeleteMessages -= HandleDeleteMessage;
		LoadingCircle.SetActive (false);

		JObject result = JObject.Parse(jsonData);
		// On success a fading confirmation is shown, tinted with RGB 124, 239 and 255, each
		// divided by 255.
		if ((bool)result["IsSucess"]) {
			PopupManager.ShowFadeMessagePopup(StringDataManager.GetString("NOTIFICATION", "MESSAGE_DELETED"), new Color(124.0f / 255.0f, 239.0f / 255.0f, 1.0f));
		}

		// Each selected ID is removed from the grid before the list is emptied and the delete
		// button is hidden.
		for (int a = 0; a < SelectedMessageID.Count; a++) {
			RemoveMessage(SelectedMessageID[a]);
		}

		SelectedMessageID.Clear();
		UpdateDeleteButtonState();
	}
}
