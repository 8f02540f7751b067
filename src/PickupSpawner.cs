using UnityEngine;

public class PickupSpawner : MonoBehaviour
{
	public static PickupSpawner instance;

	public GameObject pickup;
	public float launchSpeed = 5f;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// A launched pickup is thrown upward from the position.
	/// </summary>
	public void SpawnPickup(Vector3 position, bool launch)
	{
		GameObject go = Instantiate(pickup, position, Quaternion.identity) as GameObject;
		if (launch) {
			go.GetComponent<Rigidbody2D>().velocity = Vector2.up * launchSpeed;
		}
	}
}
