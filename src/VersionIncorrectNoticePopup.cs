/*
 * Update notice popup whose update button opens URL and whose skip button hides it, then calls
 * onSkip if one is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VersionIncorrectNoticePopup : Popup
{
	[SerializeField]
	private GameObject _forecdUpdateRoot;
	[SerializeField]
	private GameObject _updateRoot;

	[HideInInspector]
	public Action onSkip;

	[HideInInspector]
	public string URL;

	public void OnUpdate()
	{
		Application.OpenURL (URL);
	}

	public void OnSkip()
	{
		Hide ();

		if( onSkip != null )
			onSkip();
	}

	public bool isforcedUpdate
	{
		// Reads activeInHierarchy, so the value is false while any parent is inactive, even after
		// it was set to true.
		get{ return _forecdUpdateRoot.activeInHierarchy; }
		set
		{
			_forecdUpdateRoot.SetActive( value );
			_updateRoot.SetActive( !value );		
		}
	}
}
