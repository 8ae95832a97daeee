/*
 * Settings dialog for volume, vibration, blocking room invitations, blocking friend requests and
 * language. Show records each current value so that CancelChange can restore it. Meanwhile, each
 * slider handler applies its change at once: volume goes to SoundManager, and the other values are
 * saved to PlayerPrefs as rounded integers. OnClose keeps the changes, and if the chosen language
 * differs from the active one, it stores the language and reloads the Splash scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : Popup
{
	private const string VIBRATION_PREFS_KEY = "GameVibration";
	private const string BLOCK_ROOM_INVITATION_PREFS_KEY = "BlockInvite";
	private const string BLOCK_FRIEND_REQUEST_PREFS_KEY = "BlockRequest";

	[SerializeField] private Slider _volumeSlider;
	[SerializeField] private Slider _vibrationSlider;
	[SerializeField] private Slider _blockRoomInvitationSlider;
	[SerializeField] private Slider _blockFriendRequest;
	[SerializeField] private GameObject[] _hideInStandaloneOptions;
	[SerializeField] private LanguageControl _languageOption;

	private float _initialVolume = 0.5f;
	private int _initialVibration;
	private int _initialBlockInvite = 1;
	private int _initialBlockRequest = 1;
	private int _initialLanguage = 0;

	public Text TitleText;
	public Text SoundText;
	public Text VibrationText;
	public Text BlockInviteText;
	public Text BlockRequestText;
	public Text LanguageText;
	public Text SaveText;

	private void SetupString()
	{
		TitleText.text = StringDataManager.GetString("POPUPS", "SETTINGS_TITLE");
		SoundText.text = StringDataManager.GetString("POPUPS", "SETTINGS_SOUND");
		VibrationText.text = StringDataManager.GetString("POPUPS", "SETTINGS_VIBRATION");
		BlockInviteText.text = StringDataManager.GetString("POPUPS", "SETTINGS_BLOCKINVITE");
		BlockRequestText.text = StringDataManager.GetString("POPUPS", "SETTINGS_BLOCKREQUEST");
		LanguageText.text = StringDataManager.GetString("POPUPS", "SETTINGS_LANGUAGE");
		SaveText.text = StringDataManager.GetString("POPUPS", "SETTINGS_SAVE");
	}

	/// <summary>
	/// Declared with new, so it hides the base Start and does nothing.
	/// </summary>
	public new void Start()
	{
	}

	public override void Show()
	{
		base.Show();

		SetupString();

		_initialVolume = SoundManager.instance.volume;
		_volumeSlider.value = _initialVolume;

		// With no stored value, vibration defaults to 0 and both block options default to 1.
		_initialVibration = PlayerPrefs.GetInt(VIBRATION_PREFS_KEY, 0);
		_vibrationSlider.value = _initialVibration;

		_initialBlockInvite = PlayerPrefs.GetInt(BLOCK_ROOM_INVITATION_PREFS_KEY, 1);
		_blockRoomInvitationSlider.value = _initialBlockInvite;

		_initialBlockRequest = PlayerPrefs.GetInt(BLOCK_FRIEND_REQUEST_PREFS_KEY, 1);
		_blockFriendRequest.value = _initialBlockRequest;

		_languageOption.Setup();
	}

	public void OnVolumeValueChange(float value)
	{
		SoundManager.instance.volume = value;
	}

	public void OnVibrationValueChange(float value)
	{
		// The float slider value is rounded, so 0.6 is stored as 1 and 0.4 as 0.
		PlayerPrefs.SetInt(VIBRATION_PREFS_KEY, Mathf.RoundToInt(value));
		PlayerPrefs.Save();
	}

	public void OnBlockRoomInvitationValueChange(float value)
	{
		PlayerPrefs.SetInt(BLOCK_ROOM_INVITATION_PREFS_KEY, Mathf.RoundToInt(value));
		PlayerPrefs.Save();
	}

	public void OnBlockFriendRequestValueChange(float value)
	{
		PlayerPrefs.SetInt(BLOCK_FRIEND_REQUEST_PREFS_KEY, Mathf.RoundToInt(value));
		PlayerPrefs.Save();
	}

	// ========================================================================
	public void PlayTestSound()
	{
		SoundManager.instance.PlayButtonSound();
	}

	/// <summary>
	/// Restores the values read in Show and saves them; the language choice is left alone because
	/// it is only written in OnClose.
	/// </summary>
	public void CancelChange()
	{
		SoundManager.instance.PlayButtonSound();

		// Discard recent change
		SoundManager.instance.volume = _initialVolume;
		PlayerPrefs.SetInt(VIBRATION_PREFS_KEY, _initialVibration);
		PlayerPrefs.SetInt(BLOCK_ROOM_INVITATION_PREFS_KEY, _initialBlockInvite);
		PlayerPrefs.SetInt(BLOCK_FRIEND_REQUEST_PREFS_KEY, _initialBlockRequest);
		PlayerPrefs.Save();

		Hide();
	}

	public void OnClose()
	{
		SoundManager.instance.PlayButtonSound();

		if (StringDataManager.ActiveLanguages != _languageOption.cachedOption)
		{
			// The new language is stored by its enum number, and then the Splash scene is loaded.
			PlayerPrefs.SetInt("GameLanguage", (int)_languageOption.cachedOption);
			PlayerPrefs.Save();

			PopupManager.HidePopups("SettingsPopup");
			Application.LoadLevel("Splash");
		}

		Hide();
	}
}
