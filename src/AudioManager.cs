/*
 * Plays sound effects by type through a shared audio source pool and keeps a global mute setting.
 * Awake builds a lookup array indexed by sound type minus the smallest configured type, so
 * PlaySoundEffect finds an effect by a single index and ignores types outside that span or without
 * an entry. Each effect picks a random clip while avoiding an immediate repeat, and passes its
 * volume, pitch and pitch-scaling options to the pool. Muting sets the listener volume to zero and
 * is saved in PlayerPrefs.
 */
using UnityEngine;

[System.Serializable]
public class SoundEffect
{
	public AudioManager.SoundType type;
	public float volume = 1f;
	public float pitch = 1f;
	public bool timeScalePitch = true;
	public bool waveTimeScalePitch;
	public float waveScaleStartPitch = 0.5f;
	public float waveScaleEndPitch = 1f;
	public AudioClip[] clips;
	int lastIndex;

	/// <summary>
	/// A single clip is returned as is. With several clips, a roll that matches the last pick moves
	/// to the next index and wraps at the end, so three clips with last 2 and a roll of 2 give 0.
	/// An empty array returns null.
	/// </summary>
	public AudioClip GetRandomClip()
	{
		if (clips.Length == 1) {
			return clips[0];
		} else if (clips.Length > 1) {
			int i = Random.Range(0, clips.Length);
			if(i == lastIndex) {
				i++;
				if(i == clips.Length) {
					i = 0;
				}
			}
			lastIndex = i;
			return clips[lastIndex];
		}
		return null;
	}
}

public class AudioManager : MonoBehaviour {

	public enum SoundType : byte {
		None,
		UI_Button_Forward,
		UI_Button_Back,
		UI_Error,
		UI_Click,
		UI_Select,
		UI_WooshIn,
		UI_WooshOut,
		UI_ToggleOn,
		UI_ToggleOff,
		/// <summary>
		/// UI sounds use 0 to 9 and game sounds start at 64, so a lookup that spans both kinds
		/// leaves null slots between them.
		/// </summary>
		SuckerShipHit = 64,
		SuckerShipBang,
		Lazer,
		WaterShipReady,
		BombBeep,
		Flick,
		Woosh,
		Explosion,
		Point,
		SpungeArmorHit,
		TimeDown,
		TimeUp,
		WaterPickup,
		TokenPickup,
		TurretFire,
		WaveReward,
		CoinSmall,
		CoinLarge,
		LevelUp,
		WaveComplete,
		WaveTimerFinished,
		CrateBreak,
		PickupWeapon,
		SpungeDie,
	}
	public static AudioManager instance;

	int effectMin;
	int effectMax;
	public SoundEffect[] soundEffects;
	SoundEffect[] sortedEffects;

	bool soundEnabled = true;

	void Awake()
	{
		instance = this;

		effectMin = int.MaxValue;
		effectMax = 0;
		for (int i = 0; i < soundEffects.Length; i++) {
			effectMin = Mathf.Min(effectMin, (byte)(soundEffects[i].type));
			effectMax = Mathf.Max(effectMax, (byte)(soundEffects[i].type));
		}
		// Example: configured types 64 to 69 give a length of 6, and type 66 goes in slot 2.
		int length = effectMax + 1 - effectMin;
		sortedEffects = new SoundEffect[length];
		foreach (var eff in soundEffects) {
			// When a type is listed twice, the later entry is kept.
			sortedEffects[(byte)(eff.type) - effectMin] = eff;
		}

		// The key exists only while sound is muted, so a missing key means sound is on.
		soundEnabled = PlayerPrefs.GetInt ("sound_off", 0) == 0;
		AudioListener.volume = soundEnabled ? 1 : 0;
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	public void PlaySoundEffect (SoundType type)
	{
		PlaySoundEffect (type, Vector3.zero);
	}

	public void PlaySoundEffect (SoundType type, Vector3 position)
	{
		// Types outside the configured span return here instead of indexing past the array.
		if ((byte)(type) < effectMin || (byte)(type) > effectMax) return;
		var eff = sortedEffects [(byte)(type) - effectMin];

		if (eff != null) {
			AudioSourcePool.instance.Play(eff.GetRandomClip(), eff.volume, eff.pitch, position, eff.timeScalePitch, eff.waveTimeScalePitch, eff.waveScaleStartPitch, eff.waveScaleEndPitch);
		}
	}

	public bool IsSoundEnabled()
	{
		return soundEnabled;
	}

	public void EnableSound(bool enable)
	{
		// A request for the current state skips the PlayerPrefs write.
		if (soundEnabled == enable) return;

		if (enable) {
			PlayerPrefs.DeleteKey ("sound_off");
		} else {
			PlayerPrefs.SetInt ("sound_off", 1);
		}
		PlayerPrefs.Save ();

		soundEnabled = enable;
		AudioListener.volume = enable ? 1 : 0;
	}
	
}
