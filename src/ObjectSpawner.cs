using UnityEngine;

/// <summary>
/// Pool of objects kept as children; each is enabled once when made, so it initialises, then
/// waits disabled until spawned at a drop tube.
/// </summary>
public class ObjectSpawner : MonoBehaviour
{
	public GameObject prefab;
	public int poolSize = 5;
	/// <summary>
	/// One spawn point per drop tube.
	/// </summary>
	public Transform[] spawnPoints;
	public int activeObjects;
	GameObject[] pool;

	void Awake()
	{
		pool = new GameObject[poolSize];
		for (int i = 0; i < poolSize; i++) {
			pool[i] = Instantiate(prefab) as GameObject;
			pool[i].transform.parent = transform;
			pool[i].SetActive(false);
		}
	}

	public void SpawnImmediate(int tubeIndex)
	{
		foreach (var obj in pool) {
			if (!obj.activeSelf) {
				obj.transform.position = spawnPoints[tubeIndex].position;
				obj.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				obj.SetActive(true);
				activeObjects++;
				return;
			}
		}
	}
}
