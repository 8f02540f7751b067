/*
 * Runs a slow-motion power-up: TimeScale sets Time.timeScale to slowTimeScale and starts a
 * countdown of slowDuration, and Update spends it in unscaled time, skipping paused frames, then
 * restores scale 1.
 */
using UnityEngine;

/// <summary>
/// Slow motion for slowDuration seconds of real time; paused time does not count.
/// </summary>
public class TimeScaleController : MonoBehaviour
{
	public static TimeScaleController instance;

	public bool timescaling;
	public float slowTimeScale = 0.5f;
	public float slowDuration = 10f;
	float timeLeft;

	void Awake()
	{
		instance = this;
	}

	public void TimeScale()
	{
		timescaling = true;
		Time.timeScale = slowTimeScale;
		timeLeft = slowDuration;
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.TimeDown);
		Armory.instance.ActivatePowerupTimer(Armory.PowerupType.TimeScale, slowDuration);
	}

	void Update()
	{
		if (!timescaling || GameManager.paused) {
			return;
		}
		// Unscaled, so at scale 0.5 ten seconds still last ten real seconds.
		timeLeft -= Time.unscaledDeltaTime;
		if (timeLeft <= 0) {
			timescaling = false;
			Time.timeScale = 1f;
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.TimeUp);
		}
	}
}
