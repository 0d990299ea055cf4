/*
 * Plays the theme-clear effect sound whenever PlaySound is invoked.
 */
using UnityEngine;

public class PlaySoundAnimation : MonoBehaviour
{
	public PlaySoundAnimation ()
	{
	}

	public void PlaySound()
	{
		SoundManager.Instance.PlayEffectSound (SoundManager.SOUND_EFFECT_TYPE.THEME_CLEAR);
	}
}
