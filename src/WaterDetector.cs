/*
 * Forwards each rigidbody entering this trigger strip to its water as a splash at the strip's x,
 * with an impulse of vertical velocity × mass / 150, so falling at -3 with mass 1.5 gives -0.03.
 */
using UnityEngine;

public class WaterDetector : MonoBehaviour {

	public Water parentWater;
	public Transform xForm;

	void Awake()
	{
		xForm = transform;
	}

	void OnTriggerEnter2D(Collider2D Hit)
	{
		Rigidbody2D rigidBody = Hit.GetComponent<Rigidbody2D>();
		if (rigidBody != null) {
			parentWater.Splash (xForm.position.x,rigidBody.velocity.y*rigidBody.mass/150f);
		}
	}
}
