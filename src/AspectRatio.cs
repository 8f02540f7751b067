/*
 * Reduces a width and height to a ratio W:n, where n is the smallest whole count for which the
 * ratio times n, rounded to two decimals, equals an integer. Example: 1920x1080 gives 1.777…, and
 * multiples 1 to 8 are not whole while 9 gives 16, so the result is (16, 9). All four overloads
 * run the same search, and the debug ones also log the result.
 */
using UnityEngine;

public static class AspectRatio {

	public static Vector2 GetCurrentAspectRatio()
	{
		return GetAspectRatio(Screen.width, Screen.height);
	}

	public static Vector2 GetAspectRatio(int x, int y)
	{	
		float res = (float)x /  y;
		int i = 0;
		// The search has no upper bound and ends only when some multiple lands on an integer
		// within two-decimal rounding.
		while (true) {
			i++;
			if(System.Math.Round(res*i, 2) == Mathf.RoundToInt(res*i)) {
				break;
			}
		}
		return new Vector2((float)System.Math.Round(res*i,2),i);
	}

	public static Vector2 GetAspectRatio(Vector2 xy)
	{	
		float res = xy.x /  xy.y;
		int i = 0;
		while (true) {
			i++;
			if(System.Math.Round(res*i, 2) == Mathf.RoundToInt(res*i)) {
				break;
			}
		}
		return new Vector2((float)System.Math.Round(res*i,2),i);
	}
	
	public static Vector2 GetAspectRatio(int x, int y, bool debug)
	{	
		float res = (float)x /  y;
		int i = 0;
		while (true) {
			i++;
			if(System.Math.Round(res*i, 2) == Mathf.RoundToInt(res*i)) {
				break;
			}
		}
		if (debug) {
			// The log prints the unrounded product, while the returned value is rounded to two
			// decimals.
			Debug.Log("Aspect ratio is " + res*i + ":" + i + " (Resolution: " + x + "x" + y + ")");
		}
		return new Vector2((float)System.Math.Round(res*i,2),i);
	}
	
	public static Vector2 GetAspectRatio(Vector2 xy, bool debug)
	{	
		float res = xy.x /  xy.y;
		int i = 0;
		while (true) {
			i++;
			if(System.Math.Round(res*i, 2) == Mathf.RoundToInt(res*i)) {
				break;
			}
		}
		if (debug) {
			Debug.Log("Aspect ratio is " + res*i + ":" + i + " (Resolution: " + xy.x + "x" + xy.y + ")");
		}
		return new Vector2((float)System.Math.Round(res*i,2),i);
	}
}
