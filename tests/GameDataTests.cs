/*
 * Tests GameData's scoring, levels, best wave, locked character and background choices, present
 * timer, purchases and save files. The save tests cover the fallback to the backup, the full reset
 * when no file loads, and the one-off import of old PlayerPrefs keys. Each test starts from
 * TestScene.Load and reads state back through GameData or the scene.
 */
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;
using S = Global.SKPaymentTransactionState;

public class GameDataTests
{
	static string Dir => Application.persistentDataPath;

	static void Restart()
	{
		GameManager.instance.Restart();
		Engine.Step();
	}

	[Fact]
	public void KillsAndWavesScoreAndReachTheAchievementsAtGameOver()
	{
		TestScene.Load();
		Achievements.progress.Clear();
		int reports = Achievements.reportCount;
		GameData.scoreMultiplier = 1.5f;
		TestScene.Get<Spunge>("Spunge").Damage();
		var sucker = TestScene.Get<SuckerShip>("SuckerShip");
		for (int i = 0; i < 5; i++) sucker.Damage();
		Assert.Equal(225, GameData.GetScore());
		Assert.Equal(1, GameData.playerLevel);
		WaveManager.instance.waveDuration = 1;
		TestScene.Step(1.05f);
		Assert.Equal(1, GameData.topWave);
		// Draining the tank ends the game, and the single achievement report made then holds the
		// spunge and sucker kills and the reached wave, with nothing for the mother.
		WaterVolume.instance.LoseWater(100, 1000);
		TestScene.Step(0.3f);
		Assert.Equal(1, Achievements.progress[AchievmentId.spungebronze]);
		Assert.Equal(1, Achievements.progress[AchievmentId.suckergold]);
		Assert.Equal(1, Achievements.progress[AchievmentId.wavebronze]);
		Assert.Equal(0, Achievements.progress[AchievmentId.mothergold]);
		Assert.Equal(reports + 1, Achievements.reportCount);
	}

	[Fact]
	public void PointsLevelsWavesCharactersAndPresentsFollowTheRules()
	{
		TestScene.Load();
		GameData.scoreMultiplier = 1.5f;
		GameData.AddPoints(7);
		Assert.Equal(10, GameData.GetScore());
		// At the 1.5 multiplier, 7 points come to 10.5, kept as a score of 10.
		GameData.AddPoints(1000);
		Assert.Equal(1, GameData.playerLevel);
		for (int i = 0; i < 12; i++) GameData.AddPoints(20000);
		Assert.Equal(LevelTable.levelXP.Length, GameData.playerLevel);
		Assert.Equal(GameData.playerLevel, LevelTable.GetLevelForXP(GameData.playerXP));

		// The top wave keeps the highest reached across a score reset, and reaching 2 afterwards
		// does not count as beating it.
		GameData.SetWaveReached(4);
		GameData.ResetScore();
		GameData.SetWaveReached(2);
		Assert.Equal(4, GameData.topWave);
		Assert.False(GameData.topWaveBeat);

		// Choices made while character 5 is locked read back as 0 but are kept, and they return
		// once it is unlocked.
		GameData.SetCharacter(5);
		GameData.SetBackground(3);
		Assert.Equal(0, GameData.GetCharacter());
		Assert.Equal(0, GameData.GetBackground());
		GameData.SetCharacterUnlocked(5);
		Assert.Equal(5, GameData.GetCharacter());
		Assert.Equal(3, GameData.GetBackground());

		Assert.Equal(TimeSpan.Zero, GameData.TimeToNextPresent());
		GameData.SetPresentCollected();
		Assert.InRange(GameData.TimeToNextPresent().TotalHours, 5.99, 6);
	}

	[Fact]
	public void PurchasesAddPowerupsLogTheReceiptsSaveAndUnlockCharacters()
	{
		TestScene.Load();
		GameData.ApplyPurchase(new IAP.InAppPurchaseReceipt { product_id = "laserboost" });
		Global.SetTestTransactionState("megapack", S.Purchased);
		// The receipt log holds comma-separated JSON objects, so adding brackets turns it into an
		// array; entry 1 is the second purchase.
		var log = JsonDocument.Parse("[" + File.ReadAllText(Dir + "/consumables.json") + "]").RootElement;
		Assert.Equal("megapack", log[1].GetProperty("product_id").GetString());
		GameData.ConsumePowerup(0);
		// The powerup counts after Load show that the consumed powerup and both purchases reached
		// the save file.
		Assert.True(GameData.Load());
		Assert.Equal(153, GameData.GetPowerupCount(0));
		Assert.Equal(103, GameData.GetPowerupCount(3));

		GameData.SetCharacter(12);
		Global.SetTestTransactionState("unicorn", S.Purchased);
		Assert.Equal(12, GameData.GetCharacter());
		Assert.True(TestScene.Get<Transform>("Player/unicorn").gameObject.activeSelf);
	}

	[Fact]
	public void LoadRejectsANewerVersionBadMagicOrMisalignedFileForTheBackup()
	{
		TestScene.Load();
		var p = Dir + "/savegame";
		// After two saves, the backup holds the first save with 5 tokens and the main file the
		// second with 10.
		GameData.AddTokens(5);
		GameData.Save();
		GameData.AddTokens(5);
		GameData.Save();
		var good = File.ReadAllBytes(p + ".dat");
		// Each altered copy of the good file is rejected, and Load falls back to the backup's 5
		// tokens.
		foreach (var (i, v) in new[] { (6, 5), (0, 0), (6, 2) }) {
			var b = (byte[])good.Clone();
			b[i] = (byte)v;
			File.WriteAllBytes(p + ".dat", b);
			GameData.playerTokens = 0;
			Assert.True(GameData.Load());
			Assert.Equal(5, GameData.playerTokens);
		}
		// With no backup and the last altered file still in place, Load fails and resets tokens,
		// top wave and character to their defaults.
		File.Delete(p + ".old");
		GameData.SetWaveReached(3);
		GameData.SetCharacter(0);
		Assert.False(GameData.Load());
		Assert.Equal(0, GameData.playerTokens);
		Assert.Equal(0, GameData.topWave);
		Assert.Equal(GameData.DEFAULT_CHARACTER, GameData.GetCharacter());
	}

	[Fact]
	public void LegacyPrefsAreImportedWhenNoSaveLoadsThenWrittenOnce()
	{
		TestScene.Load();
		// Old keys are imported on a restart with no save to load: 70 tokens, XP 300 giving level
		// 2 and high score 900, while CharacterIndex 4 still leaves character 0.
		PlayerPrefs.SetInt("Player_Tokens", 70);
		PlayerPrefs.SetInt("Player_XP", 300);
		PlayerPrefs.SetInt("Player_HighScore", 900);
		PlayerPrefs.SetInt("CharacterIndex", 4);
		Restart();
		Assert.Equal("70", TestScene.Get<UnityEngine.UI.Text>("Canvas/GameScreen/Token/Text").text);
		Assert.Equal(2, GameData.playerLevel);
		Assert.Equal(900, GameData.highScore);
		Assert.Equal(0, TestScene.Get<CharacterSelection>("Player").GetCurrent());
		Assert.True(File.Exists(Dir + "/savegame.dat"));
		// The second restart loads the save written by the first, so the changed key and the
		// zeroed XP and level have no effect.
		PlayerPrefs.SetInt("Player_Tokens", 1);
		GameData.playerXP = GameData.playerLevel = 0;
		Restart();
		Assert.Equal(70, GameData.playerTokens);
		Assert.Equal(300, GameData.playerXP);
		Assert.Equal(2, GameData.playerLevel);
	}
}
