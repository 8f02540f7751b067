/*
 * Takes hits on a ship: each hit while it is alive plays the hit sound and effect, and the one
 * that empties health scores a Sucker kill and points, explodes, and destroys the ship after
 * wreckTime.
 */
using UnityEngine;

public class SuckerShip : MonoBehaviour
{
	public bool dead;
	public Transform xForm;
	public int health = 5;
	public int points = 100;
	public float wreckTime = 1f;

	void Awake()
	{
		xForm = transform;
	}

	/// <summary>
	/// At zero health the ship dies and its wreck is removed after wreckTime.
	/// </summary>
	public void Damage()
	{
		// Hits that land while the wreck lingers are ignored.
		if (dead) {
			return;
		}
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.SuckerShipHit, xForm.position);
		FXManager.instance.CreateFX(FXManager.FXType.SuckerShipHit, xForm.position, Quaternion.identity);
		if (--health > 0) {
			return;
		}

		dead = true;
		GameData.AddKill(TrackedKillType.Sucker);
		GameData.AddPoints(points);
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.SuckerShipBang, xForm.position);
		FXManager.instance.CreateFX(FXManager.FXType.Explosion, xForm.position, Quaternion.identity);
		Destroy(gameObject, wreckTime);
	}
}
