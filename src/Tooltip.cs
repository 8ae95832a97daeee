/*
 * Shows or hides a tooltip object and remembers the player's opt-out in PlayerPrefs under a
 * serialized key; with an empty key the opt-out lasts only while this object lives. Start loads
 * the saved choice and hides the tooltip.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour
{
	[SerializeField]
	private GameObject _tooltip;

	[SerializeField]
	private string _dontShowAgainSaveKey;

	private bool _dontShowAgain;

	public bool dontShowAgain
	{
		get
		{
			return _dontShowAgain;
		}

		set
		{
			_dontShowAgain = value;

			if (!string.IsNullOrEmpty(_dontShowAgainSaveKey))
			{
				PlayerPrefs.SetInt(_dontShowAgainSaveKey, _dontShowAgain? 1 : 0);
			}

			ShowTooltip(!_dontShowAgain);
		}
	}

	private void Start ()
	{
		if (!string.IsNullOrEmpty(_dontShowAgainSaveKey))
		{
			_dontShowAgain = PlayerPrefs.GetInt(_dontShowAgainSaveKey, 0) == 1;
		}

		ShowTooltip(false);
	}

	public void ShowTooltip (bool show)
	{
		if (_tooltip == null || (show && _dontShowAgain))
		{
			return;
		}

		_tooltip.SetActive(show);
	}
}
