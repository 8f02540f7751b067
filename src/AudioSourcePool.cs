/*
 * Keeps a fixed ring of AudioSource children for one-shot sounds: Awake builds numSources child
 * GameObjects, Play configures and starts the next one in turn, and Update recomputes pitch for
 * sources flagged to follow time scaling or wave progress. Other code reaches the pool through the
 * static instance, which is set at the end of Awake and cleared in OnDestroy only if it still
 * points here.
 */
using UnityEngine;

public class AudioSourcePool : MonoBehaviour
{
	public static AudioSourcePool instance;

	AudioSourcePoolObject[] sources;

	/// <summary>
	/// Slot the next Play call will use. It wraps modulo numSources, so once every slot has been
	/// used the oldest source is restarted, even if it is still playing.
	/// </summary>
	int nextIndex;

	public int numSources = 16;
	// Use this for initialization
	void Awake()
	{
		sources = new AudioSourcePoolObject[numSources];

		for (int i = 0; i < numSources; i++)
		{
			sources[i] = new AudioSourcePoolObject();

			var obj = new GameObject();
			obj.name = "Source_" + i.ToString();
			obj.transform.parent = this.transform;

			sources[i].source = obj.AddComponent<AudioSource>();
		}

		instance = this;
	}

	void Update()
	{
		if (TimeScaleController.instance.timescaling)
		{
			for (int i = 0; i < sources.Length; i++)
			{

				if (sources[i].waveScale)
				{
					// Lerp runs from end pitch to start pitch. For example, start 1.2, end 0.8 and
					// waveTimeNormalized 0.5 give 1.0.
					sources[i].source.pitch = Mathf.Lerp(sources[i].waveScaleEndPitch, sources[i].waveScaleStartPitch, WaveManager.instance.waveTimeNormalized);
				}

				// Checked after waveScale, so a source with both flags ends up with the
				// time-scaled pitch.
				if (sources[i].timeScale)
				{
					sources[i].source.pitch = sources[i].pitch * Time.timeScale;
				}
			}
		}
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	public void Play(AudioClip clip, float _volume, float _pitch, Vector3 position, bool _timeScale, bool _waveScale, float _waveScaleStartPitch, float _waveScaleEndPitch)
	{
		// A position of exactly Vector3.zero means a non-spatial (2D) sound.
		if (position != Vector3.zero)
		{
			sources[nextIndex].source.spatialBlend = 1;
			sources[nextIndex].source.minDistance = 15;
			sources[nextIndex].source.transform.position = position;
		}
		else
		{
			sources[nextIndex].source.spatialBlend = 0;
			sources[nextIndex].source.minDistance = 15;
			sources[nextIndex].source.transform.position = Vector3.zero;
		}
		
		sources[nextIndex].source.clip = clip;
		sources[nextIndex].source.volume = _volume;

		sources[nextIndex].timeScale = _timeScale;
		sources[nextIndex].waveScale = _waveScale;

		sources[nextIndex].waveScaleStartPitch = _waveScaleStartPitch;
		sources[nextIndex].waveScaleEndPitch = _waveScaleEndPitch;

		sources[nextIndex].pitch = _pitch;

		if (sources[nextIndex].waveScale)
		{
			sources[nextIndex].source.pitch = Mathf.Lerp(sources[nextIndex].waveScaleEndPitch, sources[nextIndex].waveScaleStartPitch, WaveManager.instance.waveTimeNormalized);
		}

		if (sources[nextIndex].timeScale)
		{
			sources[nextIndex].source.pitch = _pitch * Time.timeScale;
		}
		else
		{
			if (!sources[nextIndex].waveScale)
				sources[nextIndex].source.pitch = _pitch;
		}
		sources[nextIndex].source.Play();
		nextIndex = (nextIndex + 1) % numSources;
	}
}
