/// <summary>
/// Kill counters kept by GameData for the achievements.
/// </summary>
public enum TrackedKillType
{
	InsideOut,
	Armored,
	Sucker,
	Mother,
	Air,
	Count
}
