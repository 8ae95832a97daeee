/*
 * Runs the room chat panel. It slides in from the left on Show and out on Hide, sends typed text
 * to the last joined room, and lists incoming messages newest first, up to _maxStoredMessage. Text
 * comes from AndroidKeyboard: while _isKeyboard is set, Update copies the keyboard text into
 * AChatText each frame. The _isHiding flag lasts for the whole slide-out tween, and _isSending
 * blocks a second send during the half-second delay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class ChatPopup : Popup
{
	#region Member Variables
	public InputField Message;
	public Button AMessage;
	public Text AChatText;
	public GameObject LoadingIcon;
	public GameObject AInfoText;
	public RectTransform Grid;
	public Scrollbar ScrollBar;
	public RectTransform EmoticonPanel;
	public RectTransform EmoticonGrid;
	public Transform EmoticonArrow;
	// Anchored position of Chat Popup
	public RectTransform _windowRectTransform;

	private bool _isHiding;
	private bool _isSending;
	private bool _isKeyboard;

	[SerializeField] private float _showTimeSec = 0.5f;
	[SerializeField] private float _hideTimeSec = 0.5f;

	/// <summary>
	/// Cap on chat rows in Grid; NewMessage drops the oldest row once the count reaches it.
	/// </summary>
	[SerializeField] private int _maxStoredMessage = 30;

	private RectTransform _rectTransform;

	public Text PlaceholderText;
	public Text PlaceholderAText;
	public Text EnterText;
	#endregion

	#region Method
	private void SetupString()
	{
		PlaceholderText.text = StringDataManager.GetString ("POPUPS", "CHAT_PLACEHOLDER");
		PlaceholderAText.text = StringDataManager.GetString ("POPUPS", "CHAT_PLACEHOLDER");
		EnterText.text = StringDataManager.GetString ("POPUPS", "CHAT_ENTER");
	}
	#endregion

	#region Implementation
	public override void Show()
	{
		SetupString();
		// if _isHiding is true then this method is already executed.
		if (_isHiding) 
		{
			return;
		}

		// Resetting popup position to zero
		if (_rectTransform == null) 
		{
			_rectTransform = GetComponent<RectTransform> ();
		} 
		// The popup root snaps back to the origin each time; only the inner window is animated.
		_rectTransform.anchoredPosition = Vector2.zero;

		// Showing Chat Popup
		base.Show();

		// setting window position to outside of the screen
		_windowRectTransform.anchoredPosition = new Vector2(-_windowRectTransform.sizeDelta.x, 0f);

		// Animating the popup movement to center
		_windowRectTransform.DOAnchorPos(Vector2.zero, _showTimeSec);

		// Display all emoticons
		EmoticonArrow.localEulerAngles = Vector3.zero;
		// Show always opens the panel expanded, at the 340 height that ExpandEmoticon_Click treats
		// as not collapsed.
		EmoticonPanel.sizeDelta = new Vector2(490, 340);
		ClearEmoticonGrid();
		PopulateAllEmoticon();

		_isSending = false;
		_isKeyboard = false;
		Message.gameObject.SetActive (false);
		AMessage.gameObject.SetActive (true);
		AChatText.text = string.Empty;
	}

	public override void Hide()
	{
		// Set isHiding to true to prevent multiple clicks
		_isHiding = true;

		// set a delayed flag
		Sequence seq = DOTween.Sequence ();
		// The keyboard closes and ChatActivated hides at once, while base.Hide waits until the
		// window has slid out by its own width.
		seq.Append (_windowRectTransform.DOAnchorPos (new Vector2(-_windowRectTransform.sizeDelta.x, 0f), _hideTimeSec));
		seq.AppendCallback (() => 
			{
				base.Hide();
				_isHiding = false;
			});
		seq.Play ();
		AndroidKeyboard.Close ();
		_isKeyboard = false;
		GameManager.Instance.ChatActivated.SetActive (false);
	}

	// Clearing all chat messages
	public void ClearMessages()
	{
		// SetParent(null) removes the child from Grid at once, since Destroy only takes effect at
		// frame end; without it childCount would never drop and this loop would not end.
		while (Grid.childCount > 0) 
		{
			Transform _child = Grid.GetChild (Grid.childCount - 1);
			_child.SetParent (null);
			Destroy (_child.gameObject);
		}
	}

	public void Send_Click()
	{
		if (_isSending) 
		{
			return;
		}

		// Clearing _isKeyboard first stops Update from overwriting AChatText, and from calling
		// Send_Click again each frame while the keyboard still reports done.
		_isKeyboard = false;
		_isSending = true;
		AndroidKeyboard.Close ();

		Sequence seq = DOTween.Sequence ();
		seq.AppendInterval (0.5f);
		seq.AppendCallback (() => 
			{
				// Checked again after the delay: a Hide started in the meantime, or
				// whitespace-only text, cancels the send. Non-empty text is sent untrimmed.
				if (_isHiding || string.IsNullOrEmpty(AChatText.text.Trim())) 
				{
					_isSending = false;
					return;
				}

				LoadingIcon.SetActive(true);

				ServerManager _smartfox = ServerManager.Instance;
				ISFSObject _obj = new SFSObject ();
				_obj.PutUtfString (ServerConstant.MESSAGE, AChatText.text);
				_smartfox.SendGameRequest(new ExtensionRequest(ServerConstant.SEND_ROOM_MESSAGE, _obj, _smartfox.GameSmartFox.LastJoinedRoom));

				Message.text = string.Empty;
				AChatText.text = string.Empty;

				_isSending = false;
			});
		seq.Play ();
	}

	public void NewMessage(string time, string senderNickname, string message)
	{
		// New rows are inserted as the first sibling, so the oldest row is last; with the cap of
		// 30, index 29 is destroyed before the 31st row is added.
		if (Grid.childCount >= _maxStoredMessage) 
		{
			// remove earliest message
			Destroy (Grid.GetChild (_maxStoredMessage - 1).gameObject);
		}

		GameObject _newItem = (GameObject)Instantiate (Resources.Load("Prefabs/ChatItem"));
		RectTransform _rectTransform = _newItem.GetComponent<RectTransform>();
		_rectTransform.SetParent (Grid);
		_rectTransform.localScale = Vector3.one;
		_rectTransform.SetAsFirstSibling ();

		ChatItem _item = _newItem.GetComponent<ChatItem> ();
		// E.g. time "10:15" and nickname "player1" give "[10:15] player1 :".
		_item.Sender.text = "[" + time + "] " + senderNickname + " :";
		_item.Message.text = message;

		// Check whether to show scroll bar or not
		ScrollBar.gameObject.SetActive (Grid.sizeDelta.y >= 450f);
	}

	public void ExpandEmoticon_Click()
	{
		ClearEmoticonGrid();
		// A height of exactly 100 means collapsed; any other height, including one mid-tween,
		// collapses the panel.
		if(EmoticonPanel.sizeDelta.y == 100f)
		{
			EmoticonArrow.localEulerAngles = Vector3.zero;
			PopulateAllEmoticon();
			EmoticonPanel.DOSizeDelta(new Vector2(490, 340), 0.25f);
		}
		else
		{
			EmoticonArrow.localEulerAngles = new Vector3(0f, 0f, 180f);
			PopulateRecentEmoticon();
			EmoticonPanel.DOSizeDelta(new Vector2(490, 100), 0.25f);
		}
	}

	public void PopulateAllEmoticon()
	{
		// Adds every Emoticon value except None, in enum order.
		foreach (Emoticon value in System.Enum.GetValues(typeof(Emoticon)))
		{	
			if(value != Emoticon.None)
			{
				GameObject newEmoticon = (GameObject)Instantiate(Resources.Load("Prefabs/EmoticonItem"));
				newEmoticon.transform.SetParent(EmoticonGrid);
				newEmoticon.transform.localScale = new Vector3(1, 1, 1);
				EmoticonItem item = newEmoticon.GetComponent<EmoticonItem>();
				item.Initialize(value);
			}
		}
	}

	public void PopulateRecentEmoticon()
	{
		System.Collections.Generic.List<Emoticon> recents = TemporaryDataManager.RecentEmoticonItem;
		// The list is walked backward, so its last entry appears first in the grid.
		for(int i = recents.Count - 1; i >= 0; i--)
		{
			GameObject newEmoticon = (GameObject)Instantiate(Resources.Load("Prefabs/EmoticonItem"));
			newEmoticon.transform.SetParent(EmoticonGrid);
			newEmoticon.transform.localScale = new Vector3(1, 1, 1);
			EmoticonItem item = newEmoticon.GetComponent<EmoticonItem>();
			item.Initialize(recents[i]);
		}
	}

	public void ClearEmoticonGrid()
	{
		for (var i = EmoticonGrid.childCount - 1; i >= 0; i--)
		{
			Destroy (EmoticonGrid.GetChild (i).gameObject);
		}
	}

	#endregion


	void Update()
	{
		// Android keyboard handling
		if(_isKeyboard)
		{
			AChatText.text = AndroidKeyboard.Text;
			if(AndroidKeyboard.IsDone)
			{
				Send_Click ();
			}
			else if(AndroidKeyboard.IsCanceled)
			{
				AChatText.text = string.Empty;
				AndroidKeyboard.Close ();
				_isKeyboard = false;
			}
		}

		// The hint shows whenever AChatText is empty, whether or not the keyboard is open.
		if(AChatText.text.Length == 0)
		{
			AInfoText.SetActive (true);
		}
		else
		{
			AInfoText.SetActive (false);
		}
	}
	public void OnAndroidChatClick()
	{
		// Closing first resets any keyboard that is already open; the 72-character limit is passed
		// as a string.
		AndroidKeyboard.Close ();
		AndroidKeyboard.Open ();
		AndroidKeyboard.SetMaxLength ("72");
		_isKeyboard = true;
		Debug.Log ("OnAndroidChatClick");
	}
}
