/*
 * Counts hits on a ship: every hit while it is alive plays the hit effect and sound at hitPoint,
 * and the hit that empties health records a Mother kill, adds points, explodes and deactivates it.
 */
using UnityEngine;

/// <summary>
/// The bomb-dropping mother ship; bombs leave through dropTubeAnimators in turn.
/// </summary>
public class SpungeShip : MonoBehaviour
{
	public int health = 20;
	public int points = 500;
	public int tubeIndex;
	public Animator[] dropTubeAnimators;
	bool dead;

	public void Damage(Vector3 hitPoint)
	{
		if (dead) {
			return;
		}
		FXManager.instance.CreateFX(FXManager.FXType.SuckerShipHit, hitPoint, Quaternion.identity);
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.SpungeArmorHit, hitPoint);
		// Health 20 means the twentieth hit kills.
		if (--health > 0) {
			return;
		}

		dead = true;
		GameData.AddKill(TrackedKillType.Mother);
		GameData.AddPoints(points);
		FXManager.instance.CreateFX(FXManager.FXType.Explosion, transform.position, Quaternion.identity);
		gameObject.SetActive(false);
	}
}
