using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the unread-message and friend-request badges in step with the server counts, and routes
/// navigation buttons to scene changes or popups.
/// </summary>
public class NavigationControl : MonoBehaviour
{
	// Others
	[SerializeField] private GameObject _messageCountBackground;
	[SerializeField] private Text _messageCountText;
	[SerializeField] private GameObject _friendRequestCountBackground;
	[SerializeField] private Text _friendRequestCountText;
	[SerializeField] private Image _targetScreenModeIconImage;
	[SerializeField] private Sprite _fullscreenIconSprite;
	[SerializeField] private Sprite _windowedIconSprite;

	// Privates
	private int _storedMessageCount = -1;
	private int _storedFriendRequestCount = -1;

	/// <summary>
	/// Polled every frame. The cached count keeps the badge from being rewritten unless the shown
	/// value changes.
	/// </summary>
	void Update()
	{
		UpdateMessageCount();
		UpdateFriendRequestCount();
	}

	/// <summary>
	/// Refreshes at once so a re-enabled bar doesn't show stale badges until the next frame.
	/// </summary>
	void OnEnable()
	{
		UpdateMessageCount();
		UpdateFriendRequestCount();
	}

	private void UpdateMessageCount()
	{
		if( _messageCountBackground == null || _messageCountText == null )
		{
			return;
		}

		// Capped at 99 so the badge stays two digits, e.g. 150 unread shows 99. Changes above 99
		// then cause no rewrite.
		int displayedMessageCount = Mathf.Min( ServerManager.Instance.UnreadMessage, 99 );
		if( _storedMessageCount == displayedMessageCount )
		{
			return;
		}
		_storedMessageCount = displayedMessageCount;

		_messageCountBackground.SetActive( _storedMessageCount > 0 );

		// Text is only written while the badge is shown. A zero count just hides it.
		if ( _messageCountBackground.activeInHierarchy )
		{
			_messageCountText.text = _storedMessageCount.ToString();
		}
	}

	private void UpdateFriendRequestCount()
	{
		if( _friendRequestCountBackground == null || _friendRequestCountText == null )
		{
			return;
		}

		int displayedFriendRequestCount = Mathf.Min( ServerManager.Instance.FriendRequest, 99 );
		if( _storedFriendRequestCount == displayedFriendRequestCount )
		{
			return;
		}
		_storedFriendRequestCount = displayedFriendRequestCount;

		_friendRequestCountBackground.SetActive( _storedFriendRequestCount > 0 );

		if ( _friendRequestCountBackground.activeInHierarchy )
		{
			_friendRequestCountText.text = _storedFriendRequestCount.ToString();
		}
	}

	/// <summary>
	/// Returns false and plays no sound when the target is already the current scene.
	/// </summary>
	private bool ChangeScene( string sceneName )
	{
		if( SceneManager.CurrentSceneName == sceneName )
		{
			return false;
		}

		SoundManager.instance.PlayButtonSound();
		SceneManager.LoadScene( sceneName );
		return true;
	}

	public void OnOpenMainMenu()
	{
		ChangeScene( "MainMenuScene" );
	}

	/// <summary>
	/// Popups open over the current scene, so these always play the sound.
	/// </summary>
	public void OnOpenNEWS()
	{
		SoundManager.instance.PlayButtonSound();
		PopupManager.ShowPopup( "WebViewPopup" );
	}

	public void OnOpenMessages()
	{
		SoundManager.instance.PlayButtonSound();
		PopupManager.ShowPopup( "MessagePopup" );
	}

	public void OnOpenFriends()
	{
		ChangeScene( "FriendsScene" );
	}

	public void OnOpenStore()
	{
		ChangeScene( "StoreScene" );
	}

	public void OnOpenSettings()
	{
		SoundManager.instance.PlayButtonSound();
		PopupManager.ShowPopup( "SettingsPopup" );
	}

	public void OnExit()
	{
		SoundManager.instance.PlayButtonSound();
		PopupManager.ShowPopup( "ExitPopup" );
	}

	public void OnToggleScreenMode()
	{
	}
}
