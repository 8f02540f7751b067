/*
 * Blinks a character's eyes at random intervals by swapping between open and closed sprites. It
 * uses the SpriteRenderer, or the UI Image when no renderer is assigned, and setting dead keeps
 * the eyes closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkController : MonoBehaviour {

	public Image UIeyes;
	public SpriteRenderer eyes;
	public Sprite spriteOpen;
	public Sprite spriteClosed;
	public float nextBlinktime;
	public float finishBlinkTime;
	bool blinking;

	public bool dead;

	public float minBlinkDelay = 0.25f;
	public float maxBlinkDelay = 3.0f;

	public float minBlinkDuration = 0.15f;
	public float maxBlinkDuration = 0.25f;

	void Start ()
	{
		// With the default ranges, the first blink comes 0.25 to 3 seconds after start.
		// finishBlinkTime is set again when the blink begins.
		nextBlinktime = Time.time + Random.Range(minBlinkDelay, maxBlinkDelay);
		finishBlinkTime = Time.time + Random.Range(minBlinkDuration, maxBlinkDuration);
	}

	/// <summary>
	/// Applies the current blinking state at once without touching the timers.
	/// </summary>
	public void UpdateEyes()
	{
		if (blinking)
		{
			if (eyes)
			{
				eyes.sprite = spriteClosed;
			}
			else if (UIeyes)
			{
				UIeyes.sprite = spriteClosed;
			}
		}
		else
		{
			if (eyes)
			{
				eyes.sprite = spriteOpen;
			}
			else if (UIeyes)
			{
				UIeyes.sprite = spriteOpen;
			}
		}
	}
	// Update is called once per frame
	void Update ()
	{
		if (dead)
		{
			if (eyes)
			{
				eyes.sprite = spriteClosed;
			}
			else if (UIeyes)
			{
				UIeyes.sprite = spriteClosed;
			}

			return;
		}

		// The closed duration is drawn when a blink starts and the open delay when it ends, so
		// each cycle gets new random lengths.
		if (Time.time > nextBlinktime && !blinking)
		{
			if (eyes)
			{
				eyes.sprite = spriteClosed;
			}
			else if (UIeyes)
			{
				UIeyes.sprite = spriteClosed;
			}

			finishBlinkTime = Time.time + Random.Range(minBlinkDuration, maxBlinkDuration);
			blinking = true;
		}
		else if (blinking && Time.time > finishBlinkTime)
		{
			if (eyes)
			{
				eyes.sprite = spriteOpen;
			}
			else if (UIeyes)
			{
				UIeyes.sprite = spriteOpen;
			}

			nextBlinktime = Time.time + Random.Range(minBlinkDelay, maxBlinkDelay);
			blinking = false;
		}

	}
}
