/// <summary>
/// One entry per character, in GameData's product id order.
/// </summary>
public enum TrackedCharacter
{
	Beaver,
	Fairy,
	Spaceballer,
	Frankenstein,
	GrumpyCat,
	Hippie,
	Invader,
	Knight,
	Mexican,
	Monkey,
	Ninja,
	Skeleton,
	Unicorn,
	Viking,
	Count
}
