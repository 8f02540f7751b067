// Stand-in for the ad service (Unity Ads): no ad network; the host sets readiness and the result of each show.
namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public System.Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		/// What IsReady answers for every zone; set by the host.
		public static bool ready = true;
		/// The result the next Show reports; set by the host.
		public static ShowResult nextResult = ShowResult.Finished;
		/// The zone of the last Show, or null.
		public static string lastZoneShown;

		public static bool IsReady(string zoneId) => ready;

		public static void Show(string zoneId, ShowOptions options) {
			lastZoneShown = zoneId;
			options?.resultCallback?.Invoke(nextResult);
		}
	}
}
