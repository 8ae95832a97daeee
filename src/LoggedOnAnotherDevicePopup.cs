/*
 * Counts down from _waitTimeSec in unscaled time, so the countdown ignores Time.timeScale, and
 * then quits the application. The message is rebuilt only when the remaining time drops below a
 * new whole second. If the text field is missing, the countdown does not run and the application
 * does not quit.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoggedOnAnotherDevicePopup : Popup
{
	[SerializeField]
	private Text _waitTimeText;

	private float _remainWaitTimeSec;
	private int _storedWaitTimeSec; // 残り待ち時間

	[SerializeField]
	private float _waitTimeSec = 5.0f;

	private void OnEnable()
	{
		if (_waitTimeText == null)
		{
			return;
		}

		_remainWaitTimeSec = _waitTimeSec;
		_storedWaitTimeSec = (int)_waitTimeSec;
		_waitTimeText.text = CreateMessage();
	}

	private void Update()
	{
		if (_waitTimeText == null)
		{
			return;
		}

		if (_remainWaitTimeSec > 0)
		{
			_remainWaitTimeSec -= Time.unscaledDeltaTime;
			if (_remainWaitTimeSec > 0)
			{
				// For example, starting from 5.0, after 0.3 s remain is 4.7, which truncates to 4.
				// Because 4 is less than 5, the text updates to 4.
				int remain = (int)_remainWaitTimeSec;
				if (remain < _storedWaitTimeSec)
				{
					_storedWaitTimeSec = remain;
					_waitTimeText.text = CreateMessage();
				}
			}
			else
			{
				this.OnQuit();
			}
		}
	}

	/// <summary>
	/// ゲーム終了
	/// </summary>
	public void OnQuit()
	{
		Application.Quit();
	}

	/// <summary>
	/// メッセージ作成
	/// </summary>
	private string CreateMessage()
	{
		return string.Format(StringDataManager.GetString("NOTIFICATION", "TIME_LEFT"), _storedWaitTimeSec);
	}
}
