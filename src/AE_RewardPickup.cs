/*
 * Asks the pickup spawner to drop a pickup at a chosen transform's position.
 */
using UnityEngine;

public class AE_RewardPickup : MonoBehaviour {

	public Transform position;

	public void DropReward()
	{
		PickupSpawner.instance.SpawnPickup (position.position, true);
	}
}
