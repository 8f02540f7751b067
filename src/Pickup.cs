using UnityEngine;

/// <summary>
/// A token thrown out of a crate or a ship. The pickup tip follows it while it is up; a press
/// collects it, and one that falls out of view is lost.
/// </summary>
public class Pickup : MonoBehaviour
{
	public Transform xForm;
	public SpriteRenderer sprite;

	bool becameVisible;

	void Awake()
	{
		xForm = transform;
		sprite = GetComponent<SpriteRenderer>();
	}

	void OnEnable()
	{
		GameScreen.ShowPickupTip(true);
	}

	void OnDisable()
	{
		GameScreen.ShowPickupTip(false);
	}

	public void Collect()
	{
		GameData.AddToken();
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.TokenPickup, xForm.position);
		Destroy(gameObject);
	}

	void Update()
	{
		GameScreen.SetPickupTipPosition(xForm.position);

		if (sprite.isVisible) {
			becameVisible = true;
		} else if (becameVisible) {
			Destroy(gameObject);
		}
	}
}
