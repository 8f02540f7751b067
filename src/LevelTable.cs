public static class LevelTable
{
	/// <summary>
	/// Cumulative XP needed to leave each level; its length is the top level.
	/// </summary>
	public static int[] levelXP = { 100, 250, 500, 1000, 2000, 3500, 5500, 8000, 11000, 15000 };

	/// <summary>
	/// The level reached with this XP: the number of thresholds it meets, as AddPoints counts them.
	/// </summary>
	public static int GetLevelForXP(int xp)
	{
		int level = 0;
		while (level < levelXP.Length && xp >= levelXP[level]) {
			level++;
		}
		return level;
	}
}
