/*
 * Tests the main path of play: a loaded scene starting a game, a dry tank ending it, a restart,
 * save and load with the backup file, and AudioManager playing through the pool's first source.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class GameFlowTests
{
	[Fact]
	public void LoadedSceneStartsANewGameOnTheGameScreen()
	{
		TestScene.Load();
		Assert.True(GameManager.gameStarted);
		Assert.False(GameManager.gameOver);
		Assert.Equal(0, GameData.GetScore());
		Assert.Equal(100f, WaterVolume.remainingWater);
		Assert.Equal(HUDManager.Screen.Game, HUDManager.instance.currentScreen);
		Assert.Equal("0", TestScene.Get<UnityEngine.UI.Text>("Canvas/GameScreen/Score").text);
	}

	[Fact]
	public void DryTankEndsTheGameAndRestartShowsTheNewGamesOwnScores()
	{
		TestScene.Load();
		GameData.AddPoints(40);
		WaterVolume.instance.LoseWater(100, 1000);
		TestScene.Step(0.3f);
		Assert.True(GameManager.gameOver);
		Assert.Equal(HUDManager.Screen.GameOver, HUDManager.instance.currentScreen);
		Assert.Equal("Score - 40", TestScene.Get<UnityEngine.UI.Text>("Canvas/GameOverScreen/ScoreRoot/ScoreBG/Score").text);

		// The 40 scored in this game becomes the top score shown after the next game ends on 15.
		TestScene.Click("Canvas/GameOverScreen/RestartButton");
		Engine.Step();
		Assert.False(GameManager.gameOver);
		Assert.Equal(100f, WaterVolume.remainingWater);
		GameData.AddPoints(15);
		WaterVolume.instance.LoseWater(100, 1000);
		TestScene.Step(0.3f);
		Assert.Equal("Score - 15", TestScene.Get<UnityEngine.UI.Text>("Canvas/GameOverScreen/ScoreRoot/ScoreBG/Score").text);
		Assert.Equal("Top - 40", TestScene.Get<UnityEngine.UI.Text>("Canvas/GameOverScreen/ScoreRoot/ScoreBG/TopScore").text);
	}

	[Fact]
	public void SaveAndLoadGoThroughTheDeviceFolderAndFallBackToTheBackup()
	{
		TestScene.Load();
		GameData.AddTokens(30);
		Assert.True(GameData.Save());
		// A second save keeps the previous save as savegame.old, the fallback used below.
		GameData.AddTokens(12);
		Assert.True(GameData.Save());
		string path = Application.persistentDataPath + "/savegame";
		Assert.True(File.Exists(path + ".old"));

		// Load replaces the unsaved extra 1000 tokens with the last saved 42.
		GameData.AddTokens(1000);
		Assert.True(GameData.Load());
		Assert.Equal(42, GameData.playerTokens);

		// A three-byte file cannot load, so the backup's 30 tokens from the first save come back.
		File.WriteAllBytes(path + ".dat", new byte[] { 1, 2, 3 });
		Assert.True(GameData.Load());
		Assert.Equal(30, GameData.playerTokens);
	}

	[Fact]
	public void AudioManagerPlaysTheConfiguredSoundThroughThePool()
	{
		TestScene.Load();
		// A sound played at a position is fully spatial and placed at that position.
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.CrateBreak, new Vector3(2, 3, 0));
		var source = GameObject.Find("Audio").transform.GetChild(0).GetComponent<AudioSource>();
		Assert.Equal("CrateBreak", source.clip.name);
		Assert.True(source.isPlaying);
		Assert.Equal(1f, source.spatialBlend);
		Assert.Equal(new Vector3(2, 3, 0), source.transform.position);
	}
}
