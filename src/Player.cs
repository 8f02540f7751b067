/*
 * Holds one public Transform, projectileFiringPoint, and has no behaviour of its own.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
	public Transform projectileFiringPoint;
}
