using UnityEngine;

/// <summary>
/// Kicks the player back along its facing; it settles to rest again at settleRate.
/// </summary>
public class FiringRecoil : MonoBehaviour
{
	public static FiringRecoil instance;

	public float kickDistance = 0.1f;
	public float settleRate = 10f;
	Transform xForm;
	Vector3 restPosition;

	void Awake()
	{
		instance = this;
		xForm = transform;
		restPosition = xForm.localPosition;
	}

	public void AddForce()
	{
		xForm.localPosition = restPosition - xForm.rotation * Vector3.up * kickDistance;
	}

	void Update()
	{
		xForm.localPosition = Vector3.Lerp(xForm.localPosition, restPosition, Time.deltaTime * settleRate);
	}
}
