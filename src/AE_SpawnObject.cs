/*
 * Spawns through an object spawner at the root ship's current tube index, then advances that index
 * and wraps it to zero after the last drop tube animator.
 */
using UnityEngine;

public class AE_SpawnObject : MonoBehaviour {

	public ObjectSpawner spawner;

	SpungeShip myShip;

	void Start()
	{
		myShip = transform.root.GetComponent<SpungeShip> ();
	}

	public void Spawn()
	{
		spawner.SpawnImmediate (myShip.tubeIndex);
		myShip.tubeIndex++;
		if (myShip.tubeIndex == myShip.dropTubeAnimators.Length) {
			myShip.tubeIndex = 0;
		}
	}

}
