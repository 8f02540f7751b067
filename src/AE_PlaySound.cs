/*
 * Plays one configured sound effect, which AudioManager places at the world origin.
 */
using UnityEngine;

public class AE_PlaySound : MonoBehaviour {

	public AudioManager.SoundType sound;

	public void PlaySound()
	{
		AudioManager.instance.PlaySoundEffect(sound);
	}

}
