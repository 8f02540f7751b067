/*
 * Holds a pooled audio source together with its volume, pitch and pitch-scaling settings,
 * serializable for the inspector.
 */
using UnityEngine;

[System.Serializable]
public class AudioSourcePoolObject
{
	public AudioSource source;
	public bool timeScale = true;
	public bool waveScale = true;
	public float volume = 1f;
	public float pitch = 1f;
	public float waveScaleStartPitch = 0.5f;
	public float waveScaleEndPitch = 1f;
}
