using UnityEngine;

/// <summary>
/// Controller for SoundEffects player.
/// </summary>
public class SoundEffectsPlayer : MonoBehaviour
{
    public AudioClip sfx;

    /// <summary>
    /// Play Sound effects.
    /// </summary>
    public void playSFX()
    {
		// stopPrev is false, so overlapping effects on the SFX channel play together.
		SoundManager.instance.Play (SoundManager.Channel.SFX, sfx, false);
    }

    public void playSoundEffect()
    {
        playSFX();
    }
}
