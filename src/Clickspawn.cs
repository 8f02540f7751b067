/*
 * On each left click, spawns a brick at the cursor ten units in front of the main camera, gives it
 * a random width and a mass proportional to its scaled area, and destroys it after 1.4 seconds.
 */
using UnityEngine;

public class Clickspawn : MonoBehaviour {

	public GameObject Brick;

	void Update ()
	{
		if(Input.GetMouseButtonDown(0))	{
			GameObject go = Instantiate(Brick, Camera.main.ScreenToWorldPoint( Input.mousePosition + new Vector3(0,0,10) ), Brick.transform.rotation) as GameObject;
			go.transform.Rotate(0,0,Random.Range(0, 0));
			go.transform.localScale = new Vector3(Random.Range(1.0f, 2.0f), 0.6f, 1.0f) * 0.4f;
			// Example: a random factor of 1.5 gives scale 0.6 by 0.24, for a mass of 0.72.
			go.GetComponent<Rigidbody2D>().mass = go.transform.localScale.x * go.transform.localScale.y * 5.0f;
			Destroy(go, 1.4f);
		}
	}
}
