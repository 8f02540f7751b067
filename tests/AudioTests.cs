/*
 * Tests that the sound switch survives a full scene reload, which sound types PlaySoundEffect
 * accepts, and how AudioSourcePool hands out and pitches its sources.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using S = AudioManager.SoundType;

public class AudioTests
{
	/// <summary>
	/// Resets the engine, loads the main scene afresh and steps once, so the checks see freshly
	/// built managers.
	/// </summary>
	static void Restart()
	{
		Engine.Reset();
		SceneManager.LoadScene(MainScene.sceneName);
		Engine.Step();
	}

	[Fact]
	public void SoundOffIsKeptAcrossARestartAndOnAgainToo()
	{
		TestScene.Load();
		AudioManager.instance.EnableSound(false);
		Restart();
		Assert.False(AudioManager.instance.IsSoundEnabled());
		Assert.Equal(0f, AudioListener.volume);
		AudioManager.instance.EnableSound(true);
		Assert.Equal(1f, AudioListener.volume);
		Restart();
		Assert.True(AudioManager.instance.IsSoundEnabled());
	}

	[Fact]
	public void OnlyConfiguredTypesPlayFromEitherEndOfTheRange()
	{
		TestScene.Load();
		int playing = TestScene.Sounds.Count(s => s.isPlaying);
		foreach (var t in new[] { S.None, (S)30, (S)200 }) AudioManager.instance.PlaySoundEffect(t);
		Assert.Equal(playing, TestScene.Sounds.Count(s => s.isPlaying));
		AudioManager.instance.PlaySoundEffect(S.UI_Button_Forward);
		AudioManager.instance.PlaySoundEffect(S.SpungeDie);
		Assert.True(TestScene.Sound("UI_Button_Forward").isPlaying);
		Assert.True(TestScene.Sound("SpungeDie").isPlaying);
	}

	[Fact]
	public void PoolTakesSourcesInTurnAndPitchesWithSlowTimeAndTheWave()
	{
		TestScene.Load();
		var pool = AudioSourcePool.instance;
		TestScene.Step(7.5f);
		pool.Play(new AudioClip("w", 1), 1, 1, Vector3.zero, false, true, 0.5f, 1);
		Assert.Equal(0.875f, TestScene.Sound("w").pitch, 0.01f);
		// Eighteen plays leave no c0 and sixteen distinct names: sources are taken in turn, so c15
		// and c16 overwrite the sources of w and c0.
		for (int i = 0; i <= 16; i++) pool.Play(new AudioClip("c" + i, 1), 1, 1.2f, Vector3.zero, i < 16, false, 0.5f, 1);
		Assert.Null(TestScene.Sound("c0"));
		Assert.Equal(16, TestScene.Sounds.Select(s => s.clip.name).Distinct().Count());
		Assert.Equal(0f, TestScene.Sound("c2").spatialBlend);
		// Only c2, played with the fifth argument true, follows time scaling, going from 1.2 to
		// 0.6 after one step; c16, played with it false, keeps 1.2.
		TimeScaleController.instance.TimeScale();
		Engine.Step();
		Assert.Equal(0.6f, TestScene.Sound("c2").pitch, 0.001f);
		Assert.Equal(1.2f, TestScene.Sound("c16").pitch);
	}
}
