using UnityEngine;

public class FXManager : MonoBehaviour
{
	public static FXManager instance;

	public enum FXType
	{
		None,
		WaterPickup,
		SuckerShipHit,
		Explosion,
	}

	/// <summary>
	/// One effect prefab per FXType value, in enum order; a copy lives for fxLifetime seconds.
	/// </summary>
	public GameObject[] effects;
	public float fxLifetime = 2f;

	void Awake()
	{
		instance = this;
	}

	public void CreateFX(FXType type, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = effects[(int)type];
		if (prefab != null) {
			Destroy(Instantiate(prefab, position, rotation), fxLifetime);
		}
	}
}
