using UnityEngine;

public class CratePickup : MonoBehaviour
{
	bool broken;

	/// <summary>
	/// Breaks once, dropping a pickup where the crate was.
	/// </summary>
	public void BreakOpen()
	{
		if (broken) {
			return;
		}
		broken = true;
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.CrateBreak, transform.position);
		PickupSpawner.instance.SpawnPickup(transform.position, true);
		gameObject.SetActive(false);
	}
}
