/*
 * Pushes the body upward with a constant force on every physics step while its position is below
 * the water surface height at its x.
 */
using UnityEngine;

public class Bouyancy : MonoBehaviour {

	Rigidbody2D rBody;
	Transform xForm;

	public float bouyancyRate = 1.0f;

	public float maxYHeight = 1.0f;

	void Awake()
	{
		xForm = transform;
		rBody = GetComponent<Rigidbody2D>();
	}

	void FixedUpdate()
	{
		Vector2 info = Water.instance.GetYInfo(xForm.position);

		float waterheight = info.x;

		if (xForm.position.y < waterheight)
		{
			rBody.AddForce(Vector2.up * bouyancyRate, ForceMode2D.Force);
		}
	}

}
