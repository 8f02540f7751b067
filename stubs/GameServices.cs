// Stand-in for the game services (leaderboards, achievements): no online service; keeps what it is given.
using System;
using System.Collections.Generic;

public static class Leaderboards {
	/// The id of the last leaderboard shown, or null.
	public static string lastShown;
	/// Every score reported, in order.
	public static List<(string id, long score)> reported = new List<(string id, long score)>();

	public static void Show(string id) { lastShown = id; }

	public static void ReportScore(string id, long score, bool flag, Action<bool> callback) {
		reported.Add((id, score));
		callback?.Invoke(true);
	}
}

public static class Achievements {
	/// The last progress set per id.
	public static Dictionary<AchievmentId, int> progress = new Dictionary<AchievmentId, int>();
	/// How many times ReportAll was called.
	public static int reportCount;

	public static void SetProgress(AchievmentId id, int value, int target) { progress[id] = value; }

	public static void ReportAll() { reportCount++; }
}
