/*
 * Counts waves in scaled game time while a game runs, unpaused and not over: every waveDuration
 * seconds the timer restarts, and the wave number rises and is recorded in GameData.
 */
using UnityEngine;

public class WaveManager : MonoBehaviour
{
	public static WaveManager instance;

	public float waveDuration = 30f;
	/// <summary>
	/// Progress through the current wave, 0 to 1.
	/// </summary>
	public float waveTimeNormalized;
	int wave;
	float waveTime;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (!GameManager.gameStarted || GameManager.paused || GameManager.gameOver) {
			return;
		}

		waveTime += Time.deltaTime;
		if (waveTime >= waveDuration) {
			// Any overshoot past waveDuration is dropped.
			waveTime = 0;
			wave++;
			GameData.AddWave();
			GameData.SetWaveReached(wave);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.WaveComplete);
		}
		waveTimeNormalized = waveTime / waveDuration;
	}
}
