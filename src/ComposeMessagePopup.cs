/*
 * Lets a logged-in player send a message to another player by nickname; guests see only an info
 * panel. The change and end handlers keep the cached mReceiver and mContent in step with the
 * fields, and OnSend validates and sends those cached values. While the loading circle is active,
 * OnSend ignores clicks. HandleComposeMessage unsubscribes itself and hides the popup whatever the
 * result.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Newtonsoft.Json.Linq;
using Facebook.Unity;

public class ComposeMessagePopup : Popup 
{
	#region Consts
	/// <summary>
	/// Shorter content is rejected: "abc" fails and "abcd" passes, counted untrimmed.
	/// </summary>
	private const int MIN_CONTENT_LENGTH = 4;
	#endregion
	#region Member Variables
	[SerializeField] private GameObject _userRoot;
	[SerializeField] private InputField _receiver;
	[SerializeField] private InputField _content;

	[SerializeField] private GameObject _guestRoot;
	[SerializeField] private GameObject _loadingCircle;

	private bool mReceInputEnd;
	private bool mContInputEnd;

	private string mReceiver = string.Empty;
	private string mContent = string.Empty;

	[SerializeField] private UnityEngine.UI.Text	_title;
	[SerializeField] private UnityEngine.UI.Text	_receiverPlaceholder;
	[SerializeField] private UnityEngine.UI.Text	_contentPlaceholder;
	[SerializeField] private UnityEngine.UI.Text	_sendButton;
	[SerializeField] private UnityEngine.UI.Text	_guestInfo;
	[SerializeField] private Color _successMessageTextColor = new Color(124f / 255, 239f / 255, 1);
	#endregion

	#region Method
	private void SetupString()
	{
		_title.text         = StringDataManager.GetString("POPUPS"       , "COMPOSE_TITLE");
		_receiverPlaceholder.text = StringDataManager.GetString("POPUPS"       , "COMPOSE_SUBJECTPLACEHOLDER");
		_contentPlaceholder.text = StringDataManager.GetString("POPUPS" , "COMPOSE_CONTENTPLACEHOLDER");
		_sendButton.text    = StringDataManager.GetString("POPUPS"       , "COMPOSE_SEND");
		_guestInfo.text    = StringDataManager.GetString("OTHER"       , "MESSAGES_COMPOSE_NOT");

	}
	#endregion

	#region Implementation
	public override void Show () 
	{
        base.Show();

		SetupString ();
		_receiver.text = string.Empty;
		_content.text = string.Empty;

		// Compared to exactly "Guest", case-sensitively; any other value gets the compose form.
		if (ServerManager.Instance.PlayerData.LoginType.Equals ("Guest")) 
		{
			_guestRoot.SetActive (true);
			_userRoot.SetActive (false);
		} 
		else 
		{
			_guestRoot.SetActive (false);
			_userRoot.SetActive (true);
		}
    }
	#endregion

	#region Event Handler

	public void OnSend()
	{
		if (_loadingCircle.activeInHierarchy) 
		{
			return;
		}

		SoundManager.instance.PlayButtonSound ();
		// Whitespace-only nicknames are rejected, but the untrimmed value is what gets sent.
		if (string.IsNullOrEmpty (mReceiver.Trim ())) {
			PopupManager.ShowNotificationPopup (StringDataManager.GetString ("NOTIFICATION", "MESSAGE_ENTER_NICKNAME"));
			return;
		}

		if (mContent.Length < MIN_CONTENT_LENGTH)
		{
			PopupManager.ShowNotificationPopup (StringDataManager.GetString ("NOTIFICATION", "MESSAGE_MINIMUM_CHAR"));
			return;
		}

		ServerManager serverManager = ServerManager.Instance;

		// The match ignores case, so "ABC" is refused when the player's own nickname is "abc".
		if (string.Compare(mReceiver, serverManager.PlayerData.Nickname, true) == 0)
		{
			// can't message to myself
			PopupManager.ShowNotificationPopup (StringDataManager.GetString ("NOTIFICATION", "CANT_SEND_TO_MYSELF"));
			return;
		}

		_loadingCircle.SetActive (true);
		// A new subscription is added for each send; the handler removes itself when the reply
		// arrives.
		serverManager.OnComposeMessageByNickname += HandleComposeMessage;
		serverManager.ComposeMessageByNickname (mReceiver, mContent);
	}

	// jsonData is Message object.
	private void HandleComposeMessage(string jsonData)
	{
		ServerManager.Instance.OnComposeMessageByNickname -= HandleComposeMessage;
		JObject jsonParsed = JObject.Parse (jsonData);
		// The key is read as spelled, IsSucess. On failure no message is shown and the popup still
		// hides.
		if ((bool)jsonParsed ["IsSucess"]) {
			// Formatted with the field's current text rather than the cached mReceiver.
			string content = string.Format(StringDataManager.GetString("NOTIFICATION", "MESSAGE_SENT"), this._receiver.text);
			PopupManager.ShowFadeMessagePopup (content, _successMessageTextColor);
		}
		Hide ();

	}
		
	public void OnEditRecChange(string value)
	{
		// A change that empties the field is ignored while editing is in progress and more than
		// one character is cached: with mReceiver "abc", a change to "" keeps "abc". A single
		// cached character can be cleared.
		if(_receiver.text.Length == 0 && mReceiver.Length > 1 && !mReceInputEnd)
		{
			return;
		}

		mReceInputEnd = false;
		mReceiver = _receiver.text;
	}

	public void OnEditRecEnd(string value)
	{
		mReceInputEnd = true;
		// Writes the cached value back, restoring text that an ignored change removed; the flag
		// lets the next change through even if it is empty.
		_receiver.text = mReceiver;
	}

	public void RemoveReturnCharacter(string value)
	{
		// Same rule as OnEditRecChange, applied to the content field and mContent.
		if(_content.text.Length == 0 && mContent.Length > 1 && !mContInputEnd)
		{
			return;
		}

		mContInputEnd = false;
		mContent = _content.text;
	}

	/// <summary>
	/// Ends content editing the way OnEditRecEnd does: sets the flag and restores mContent to the
	/// field.
	/// </summary>
	public void SelectMessageText(string value)
	{
		mContInputEnd = true;
		_content.text = mContent;
	}

	#endregion

	public void ShowLoadingCircle(bool show) {
		_loadingCircle.SetActive (show);
	}

	#region Getter / Setter

	/// <summary>
	/// Reads and writes the field directly; OnSend uses mReceiver, which follows the field only
	/// through OnEditRecChange.
	/// </summary>
	public string receiver
	{
		get
		{
			return _receiver.text;
		}
		set
		{
			_receiver.text = value;
		}
	}

	public string content
	{
		get
		{
			return _content.text;
		}
		set
		{
			_content.text = value;
		}
	}

	#endregion
}
