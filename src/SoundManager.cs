using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// SoundManager.
/// </summary>
public class SoundManager : MonoBehaviour
{
    // Channel.
    public enum Channel
    {
        BGM,
        SFX,
        SFX2,
        VOICE
    }

    // Constant.
    private const float DEFAULT_VOLUME = 0.5f;
    /// <summary>
    /// The PlayerPrefs key that keeps the volume across sessions. When it is missing, 0.5 is used.
    /// </summary>
    private const string VOLUME_KEY = "GameVolume";

    // Instance.
    private static SoundManager _instance;
    public static SoundManager instance
    {
        get
        {
            if (_instance == null)
            {
                // Prefers an instance already in the scene. Such an instance gets no channel
                // sources from this getter, so indexing a channel throws.
                _instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;

                if (_instance == null)
                {
                    GameObject go = new GameObject("SoundManager");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<SoundManager>();

                    // A created instance gets one AudioSource per enum value, so every Channel has
                    // a source.
                    foreach (Channel value in Enum.GetValues(typeof(Channel)))
                    {
                        _instance._channels.Add(value, go.AddComponent<AudioSource>());
                    }

                    _instance._volume = PlayerPrefs.GetFloat(VOLUME_KEY, DEFAULT_VOLUME);
                }
            }

            return _instance;
        }
    }

    // Channels.
    private Dictionary<Channel, AudioSource> _channels = new Dictionary<Channel, AudioSource>();

    /// <summary>
    /// Play the specified channel, audioClip and stopPrev.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="audioClip">Audio clip.</param>
    /// <param name="stopPrev">If set to <c>true</c> stop previous.</param>
    public void Play(Channel channel, AudioClip audioClip, bool stopPrev)
    {
        if (audioClip == null)
        {
            return;
        }

        if (stopPrev)
        {
            _channels[channel].Stop();
        }

        // PlayOneShot takes a volume scale, so later volume changes do not affect clips already
        // playing.
        _channels[channel].PlayOneShot(audioClip, _volume);
    }

    /// <summary>
    /// Play the specified channel and filename.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="filename">Filename.</param>
    public void Play(Channel channel, string filename)
    {
        if (string.IsNullOrEmpty(filename))
        {
            return;
        }

        // Loads from Resources/Sounds/<channel name>/<filename>, for example
        // Sounds/SFX/Common_Menu_Button. A missing clip loads as null and plays nothing.
        Play(channel, Resources.Load<AudioClip>("Sounds/" + channel + "/" + filename), true);
    }

    /// <summary>
    /// Plaies the loop.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="audioClip">Audio clip.</param>
    public void PlayLoop(Channel channel, AudioClip audioClip)
    {
        if (audioClip == null)
        {
            return;
        }

        AudioSource audioSource = _channels[channel];
        audioSource.playOnAwake = true;
        audioSource.loop = true;
        audioSource.clip = audioClip;
        audioSource.volume = _volume;
        audioSource.Play();
    }

    /// <summary>
    /// Plaies the loop.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="filename">Filename.</param>
    public void PlayLoop(Channel channel, string filename)
    {
        // If the channel is already playing, the call returns early, so the same channel is never
        // restarted.
        if (IsPlaying(channel))
        {
            // Already playing.
            return;
        }

        PlayLoop(channel, Resources.Load<AudioClip>("Sounds/" + channel + "/" + filename));
    }

    /// <summary>
    /// Stop the specified channel.
    /// </summary>
    /// <param name="channel">Channel.</param>
    public void Stop(Channel channel)
    {
        _channels[channel].Stop();
    }

    /// <summary>
    /// Mute the specified channel and mute.
    /// </summary>
    /// <param name="channel">Channel.</param>
    /// <param name="mute">If set to <c>true</c> mute.</param>
    public void Mute(Channel channel, bool mute)
    {
        _channels[channel].mute = mute;
    }

    /// <summary>
    /// Determines whether this instance is playing the specified channel.
    /// </summary>
    /// <returns><c>true</c> if this instance is playing the specified channel; otherwise, <c>false</c>.</returns>
    /// <param name="channel">Channel.</param>
    public bool IsPlaying(Channel channel)
    {
        return _channels[channel].isPlaying;
    }

    // Volume.
    private float _volume = DEFAULT_VOLUME;
    public float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            // The setter saves at once and applies the value to every channel, including ones that
            // are currently playing.
            _volume = value;
            PlayerPrefs.SetFloat(VOLUME_KEY, _volume);
            PlayerPrefs.Save();

            // Reflect.
            foreach (Channel channel in Enum.GetValues(typeof(Channel)))
            {
                _channels[channel].volume = _volume;
            }
        }
    }

    /* Play SFX */


    public void PlayButtonSound()
    {
        Play(Channel.SFX, "Common_Menu_Button");
    }

}
