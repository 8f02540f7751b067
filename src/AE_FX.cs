/*
 * Spawns a visual effect and plays a sound at the pose of a chosen transform. Either one is
 * skipped when its type is None, and a missing transform only logs a warning.
 */
using UnityEngine;

public class AE_FX : MonoBehaviour {

	public FXManager.FXType fxType;
	public AudioManager.SoundType soundType;
	public Transform fxPos;

	public void PlayFX()
	{
		if (fxPos == null) {
			Debug.LogWarning("No FX Transform");
			return;
		}

		if (fxType != FXManager.FXType.None) {
			FXManager.instance.CreateFX(fxType,fxPos.position,fxPos.rotation);
		}

		if(soundType != AudioManager.SoundType.None)
		{
			AudioManager.instance.PlaySoundEffect(soundType, fxPos.position);
		}
	}
}
