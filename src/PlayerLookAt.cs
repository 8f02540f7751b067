using UnityEngine;

/// <summary>
/// Turns the player toward the aim point.
/// </summary>
public class PlayerLookAt : MonoBehaviour
{
	Transform xForm;

	void Awake()
	{
		xForm = transform;
	}

	public void Update()
	{
		Vector3 dir = GameManager.instance.lastTouchPos - xForm.position;
		xForm.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f);
	}
}
