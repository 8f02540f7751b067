/*
 * Moves the Rigidbody2D centre of mass to the com child's local position.
 */
using UnityEngine;

public class CenterOfMass2D : MonoBehaviour 
{
	public Transform com;

	void Awake ()
	{
		GetComponent<Rigidbody2D>().centerOfMass = com.localPosition;
	}
}
