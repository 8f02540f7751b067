/*
 * Forwards a named message to a target object, falling back to its own object when none is set.
 */
using UnityEngine;

public class AE_SendMessage : MonoBehaviour {

	public GameObject target;

	void Awake()
	{
		if (target == null) {
			target = gameObject;
		}
	}

	public void Message(string message)
	{
		target.SendMessage (message);
	}

}
