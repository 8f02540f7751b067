using UnityEngine;

public class Spunge : MonoBehaviour
{
	public enum SpungeState
	{
		Float,
		Escape,
	}

	public SpungeState state;
	public Rigidbody2D rBody;
	public int capacity;
	public int points = 50;

	void Awake()
	{
		rBody = GetComponent<Rigidbody2D>();
	}

	/// <summary>
	/// A sponge is turned inside out by any hit.
	/// </summary>
	public void Damage()
	{
		GameData.AddKill(TrackedKillType.InsideOut);
		GameData.AddPoints(points);
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.SpungeDie, transform.position);
		gameObject.SetActive(false);
	}
}
