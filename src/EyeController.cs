using UnityEngine;

/// <summary>
/// Moves the eyes lookDistance from rest toward the target, back to rest without one.
/// </summary>
public class EyeController : MonoBehaviour
{
	public static EyeController instance;

	public Transform target;
	public float lookDistance = 0.1f;
	Transform xForm;
	Vector3 restPosition;

	void Awake()
	{
		instance = this;
		xForm = transform;
		restPosition = xForm.localPosition;
	}

	public void Update()
	{
		Vector3 look = Vector3.zero;
		if (target) {
			look = target.position - xForm.position;
			look.z = 0;
			look = look.normalized * lookDistance;
		}
		xForm.localPosition = restPosition + look;
	}
}
