using UnityEngine;

/// <summary>
/// Controller for bgm player.
/// </summary>
public class BGMPlayer : MonoBehaviour
{
	/// <summary>
	/// Starts looping this clip on the BGM channel as soon as the object starts.
	/// </summary>
	public AudioClip bgm;
	/// <summary>
	/// Start this instance and play bgm.
	/// </summary>
	void Start()
	{
		playBGM ();
	}
	
	/// <summary>
	/// Play bgm.
	/// </summary>
	public void playBGM()
	{
		SoundManager.instance.PlayLoop (SoundManager.Channel.BGM, bgm);
	}

	/// <summary>
	/// Stop bgm.
	/// </summary>
	public void stopBGM()
	{
		SoundManager.instance.Stop (SoundManager.Channel.BGM);
	}
}
