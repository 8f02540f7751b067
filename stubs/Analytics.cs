// Stand-in for the analytics service: logs each event with Debug.Log.
using UnityEngine;

public static class Analytics {
	public static void SkinSelected(int character) { Debug.Log("Analytics: SkinSelected " + character); }
	public static void PresentCollected(int reward) { Debug.Log("Analytics: PresentCollected " + reward); }
	public static void AdvertisingEvent(string zone, string result) { Debug.Log("Analytics: AdvertisingEvent " + zone + " " + result); }
}
