/*
 * Drives the HUD by clicking buttons and pressing Escape, then checks which screen shows and what
 * the texts, images and buttons display. The tests cover the start and pause flow, HUD counters,
 * the bomb tip and water ad, game-over scores and saving, presents and prizes, ads, leaderboards
 * and the character shop. The helpers read UI state by scene path. Over drains the tank and steps
 * long enough for the game-over screen to appear, and Go jumps straight to a screen.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using H = HUDManager.Screen;

public class ScreenTests
{
	const string G = "Canvas/GameScreen/", O = "Canvas/GameOverScreen/", B = O + "ButtonBG/", C = "Canvas/CharacterScreen/", S = "Canvas/StartScreen/";

	static string T(string path) => TestScene.Get<Text>(path).text;
	static bool On(string path) => TestScene.Get<Transform>(path).gameObject.activeSelf;
	static Button Btn(string path) => TestScene.Get<Button>(path);
	static H Shown => HUDManager.instance.currentScreen;
	static int Unlocked() => Enumerable.Range(0, CharacterSelection.instance.GetCharacterCount()).Count(GameData.GetCharacterUnlocked);

	static void Over()
	{
		WaterVolume.instance.LoseWater(100, 1000);
		TestScene.Step(0.3f);
	}

	static void Go(H screen) => HUDManager.instance.GoToScreen(screen);

	[Fact]
	public void ScreenButtonsLeadFromStartThroughPauseToSettingsCreditsAndPrize()
	{
		// Loading without starting leaves the start screen up and the wave clock at 0.
		TestScene.Load(false);
		TestScene.Step(0.5f);
		Assert.False(GameManager.gameStarted);
		Assert.Equal(0f, WaveManager.instance.waveTimeNormalized);
		TestScene.Click(S + "Characters");
		Assert.Equal(H.Character, Shown);
		TestScene.Click(C + "Buttons/Back");
		TestScene.Click(S + "Play");
		Assert.True(GameManager.gameStarted);
		Assert.Equal(H.Game, Shown);

		// Slot 2 starts time scaling; 12 paused seconds run down neither it nor the wave clock,
		// and 10 s of play after Resume end it and move the wave on.
		TestScene.Click("Canvas/GameScreen/Armory/Slot2");
		TestScene.Click(G + "PauseButton");
		Engine.Step();
		Assert.Equal(H.Paused, Shown);
		var wave = WaveManager.instance.waveTimeNormalized;
		TestScene.Step(12);
		Assert.True(TimeScaleController.instance.timescaling);
		TestScene.Click("Canvas/PausedScreen/Resume");
		Assert.False(GameManager.paused);
		Assert.Equal(H.Game, Shown);
		Assert.Equal(wave, WaveManager.instance.waveTimeNormalized);
		TestScene.Step(10);
		Assert.True(WaveManager.instance.waveTimeNormalized > wave);
		Assert.False(TimeScaleController.instance.timescaling);

		GameData.AddTokens(100);
		Over();
		// The Sound switch in settings turns sound off, and it stays off through the restart at
		// the end.
		TestScene.Click(O + "SettingsButton");
		TestScene.Click("Canvas/SettingsScreen/Sound");
		Assert.False(AudioManager.instance.IsSoundEnabled());
		// Back from Credits returns to Settings, and the Prize screen's Back returns to the
		// game-over screen.
		TestScene.Click("Canvas/SettingsScreen/Credits");
		TestScene.Click("Canvas/CreditsScreen/Back");
		Assert.Equal(H.Settings, Shown);
		TestScene.Click("Canvas/SettingsScreen/Back");
		TestScene.Click(B + "PrizeButtonRoot/PrizeButton");
		Assert.Equal(H.Prize, Shown);
		TestScene.Click("Canvas/PrizeScreen/Back");
		Assert.Equal(H.GameOver, Shown);
		TestScene.Click(O + "RestartButton");
		Engine.Step();
		Assert.Equal(H.Game, Shown);
		Assert.True(GameManager.gameStarted);
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void HudShowsScoreTokensWaterAndLevelProgress()
	{
		TestScene.Load();
		TestScene.Get<Spunge>("Spunge").Damage();
		GameData.AddTokens(7);
		WaterVolume.instance.LoseWater(30, 1000);
		TestScene.Step(0.2f);
		Assert.Equal("50", T(G + "Score"));
		Assert.Equal("7", T(G + "Token/Text"));
		Assert.Equal("70%", T(G + "Water"));
		Assert.Equal(0.7f, TestScene.Get<Image>(G + "WaterLevel").fillAmount, 3);
		Assert.Equal("rank - 1", T(G + "Level"));
		Assert.Equal("50 / 100", T(G + "XP"));

		// 180 XP in all gives rank 2, shown as 80 / 150 with the bar filled to the same fraction.
		GameData.AddPoints(130);
		Engine.Step();
		Assert.Equal("rank - 2", T(G + "Level"));
		Assert.Equal("80 / 150", T(G + "XP"));
		Assert.Equal(80f / 150, TestScene.Get<Image>(G + "XPBar").fillAmount, 3);
		// 200,000 more points reach rank 11, where the XP text stops counting.
		for (int i = 0; i < 10; i++) GameData.AddPoints(20000);
		Engine.Step();
		Assert.Equal("rank - 11", T(G + "Level"));
		Assert.Equal("MAX XP!", T(G + "XP"));
	}

	[Fact]
	public void BombTipFollowsTheBombAndItsWaterLossOffersTheWaterAd()
	{
		TestScene.Load();
		WaterVolume.instance.LoseWater(30, 1000);
		TestScene.Get<AE_SpawnObject>("SpungeShip").Spawn();
		TestScene.Step(0.5f);
		Assert.True(On(G + "BombTip"));
		var bomb = Array.Find(TestScene.Get<ObjectSpawner>("SpungeShip/BombSpawner").GetComponentsInChildren<Bomb>(), b => b.gameObject.activeSelf);
		var vp = Camera.main.WorldToViewportPoint(bomb.transform.position);
		var ap = TestScene.Get<RectTransform>(G + "BombTip/Root").anchoredPosition;
		// The tip sits at the bomb's viewport offset from the centre, scaled by 1920 across and
		// 1080 up.
		Assert.Equal((vp.x - 0.5f) * 1920, ap.x, 2);
		Assert.Equal((vp.y - 0.5f) * 1080, ap.y, 2);
		Assert.False(On(G + "WaterAd"));

		// Six seconds on, the tip has gone and the water ad is up.
		TestScene.Step(6);
		Assert.False(On(G + "BombTip"));
		Assert.True(On(G + "WaterAd"));
		// Watching the ad hides the offer, shows +50 and starts the slot 3 timer, and a second
		// later the tank is back at 95.
		TestScene.Click(G + "WaterAd/Button");
		Assert.False(On(G + "WaterAd"));
		Assert.Equal("+50", T(G + "Points"));
		Assert.True(On(G + "Armory/Slot3/Timer"));
		TestScene.Step(1);
		Assert.Equal(95, WaterVolume.remainingWater, 2);

		Advertisement.ready = false;
		WaterVolume.instance.LoseWater(80, 1000);
		Assert.False(On(G + "WaterAd"));
	}

	[Fact]
	public void GameOverShowsScoresWavesAndNewBestAndSavesOnTheFirstShowOnly()
	{
		TestScene.Load();
		// With one-second waves, 1.05 s reaches wave 1 as the first top wave, so both the score
		// and the wave show a new best.
		WaveManager.instance.waveDuration = 1;
		TestScene.Step(1.05f);
		GameData.AddPoints(30);
		Over();
		Assert.Equal("Score - 30", T(O + "ScoreRoot/ScoreBG/Score"));
		Assert.Equal("Top - 30", T(O + "ScoreRoot/ScoreBG/TopScore"));
		Assert.True(On(O + "ScoreRoot/ScoreBG/NewBest"));
		Assert.Equal("Wave - 1", T(O + "ScoreRoot/WaveBG/Text"));
		Assert.Equal("Top - 1", T(O + "ScoreRoot/WaveBG/TopText"));
		Assert.True(On(O + "ScoreRoot/WaveBG/NewBest"));
		var save = Application.persistentDataPath + "/savegame";
		Assert.True(File.Exists(save + ".dat"));

		// Coming back from Settings shows the last frame of the game-over animation and does not
		// save again, since a second save would leave savegame.old as two saves do in
		// GameFlowTests.
		TestScene.Click(O + "SettingsButton");
		Assert.Equal(H.Settings, Shown);
		Go(H.GameOver);
		Assert.False(File.Exists(save + ".old"));
		Assert.Equal("GameOverEndFrame", TestScene.Get<Animator>("Canvas/GameOverScreen").state);
	}

	[Fact]
	public void FirstPresentGives100ThatWinALockedCharacterThenThePresentWaitsSixHours()
	{
		TestScene.Load();
		Achievements.progress.Clear();
		Over();
		// The first present pays 100 tokens and hides its button, and 100 tokens are enough for a
		// prize.
		TestScene.Click(B + "PresentButtonRoot/PresentButton");
		Assert.Equal("You got 100", T(O + "PresentDisplay/PresentTextReward"));
		Assert.Equal("100", T(O + "ScoreRoot/Token/Text"));
		Assert.False(On(B + "PresentButtonRoot/PresentButton"));
		Assert.Equal("Win a prize", T(B + "PrizeButtonRoot/PrizeButton/Text"));
		int unlocked = Unlocked();
		// The prize unlocks a locked character, counts toward unlockbronze and spends the 100
		// tokens, leaving 100 to go.
		TestScene.Click(B + "PrizeButtonRoot/PrizeButton");
		Assert.Equal(H.Prize, Shown);
		Assert.StartsWith("You won ", T("Canvas/PrizeScreen/Text"));
		Assert.Equal(1, Achievements.progress[AchievmentId.unlockbronze]);
		TestScene.Click("Canvas/PrizeScreen/Back");
		Assert.Equal("100 to go", T(B + "PrizeButtonRoot/PrizeButton/Text"));

		// The unlock survives the restart, and the present now waits 6 hours less the time gone,
		// shown as 5h 59m.
		GameManager.instance.Restart();
		Engine.Step();
		Assert.Equal(0, GameData.playerTokens);
		Assert.Equal(unlocked + 1, Unlocked());
		Over();
		Assert.False(Btn(B + "PresentButtonRoot/PresentButton").interactable);
		Assert.Equal("5h 59m", T(B + "PresentButtonRoot/PresentButton/Text"));

		// Once every character is unlocked, the prize screen has nothing to give and the tokens
		// are kept.
		for (int i = 0; i < CharacterSelection.instance.GetCharacterCount(); i++) {
			GameData.SetCharacterUnlocked(i);
		}
		GameData.AddTokens(100);
		Go(H.Prize);
		Assert.Equal("No prize left: every character is unlocked", T("Canvas/PrizeScreen/Text"));
		Assert.Equal(100, GameData.playerTokens);
	}

	[Fact]
	public void AdRewardPays20OnceAndASkippedAdLeavesTheButtonReady()
	{
		TestScene.Load();
		// A skipped ad pays nothing and leaves its button usable; a finished one shows the
		// rewarded zone, pays 20 with 80 still to go, and disables both the ad button and the
		// prize button.
		Advertisement.nextResult = ShowResult.Skipped;
		Over();
		var ad = B + "AdButtonRoot/AdButton";
		TestScene.Click(ad);
		Assert.True(Btn(ad).interactable);
		Assert.Equal("100 to go", T(B + "PrizeButtonRoot/PrizeButton/Text"));
		Advertisement.nextResult = ShowResult.Finished;
		TestScene.Click(ad);
		Assert.Equal("rewardedVideoZone", Advertisement.lastZoneShown);
		Assert.Equal("20", T(O + "ScoreRoot/Token/Text"));
		Assert.Equal("80 to go", T(B + "PrizeButtonRoot/PrizeButton/Text"));
		Assert.False(Btn(B + "PrizeButtonRoot/PrizeButton").interactable);
		Assert.False(Btn(ad).interactable);
	}

	[Fact]
	public void LeaderboardSignsInWhenSignedOutAndReportsOnceThenShowsWhenSignedIn()
	{
		TestScene.Load();
		Leaderboards.reported.Clear();
		Leaderboards.lastShown = null;
		int signIns = 0;
		// Counts sign-in events: a signed-out click starts one sign-in, and a second click after
		// UserSignInComplete is cleared adds none and shows no leaderboard.
		Action<bool> count = s => signIns++;
		Global.SignedInEvent += count;
		Over();
		var lb = O + "LeaderboardButton";
		TestScene.Click(lb);
		Global.UserSignInComplete = false;
		TestScene.Click(lb);
		Global.SignedInEvent -= count;
		Assert.Equal(1, signIns);
		Assert.True(On(lb + "/GPGSignIn"));
		Assert.Null(Leaderboards.lastShown);

		GameManager.instance.Restart();
		Engine.Step();
		// Once signed in, the 60 points are reported once, even after leaving the game-over screen
		// and coming back, and the button then opens the leaderboard.
		Global.UserSignedIn = true;
		GameData.AddPoints(60);
		Over();
		Go(H.Settings);
		Go(H.GameOver);
		Assert.Equal(new[] { ("YOUR_LEADERBOARD_ID", 60L) }, Leaderboards.reported);
		TestScene.Click(lb);
		Assert.Equal("YOUR_LEADERBOARD_ID", Leaderboards.lastShown);
	}

	[Fact]
	public void CharacterScreenPagesWithWrapAndBackOrEscapeReselectTheSaved()
	{
		TestScene.Load(false);
		TestScene.Click(S + "Characters");
		// The starting character, monkey, is owned, so Use shows; ninja is not, so Buy shows with
		// its price.
		Assert.Equal("monkey", T(C + "Text"));
		Assert.True(On(C + "Buttons/Use"));
		TestScene.Click(C + "Buttons/Next");
		Assert.Equal("ninja", T(C + "Text"));
		Assert.True(On(C + "Buttons/Buy"));
		Assert.False(On(C + "Buttons/Use"));
		Assert.Equal("$0.99", T(C + "Buttons/Buy/Price"));
		// Four Nexts from ninja reach beaver, and Prev gives viking at index 9; Back then reports
		// 9 as current, yet the viking model stays hidden.
		for (int i = 0; i < 4; i++) TestScene.Click(C + "Buttons/Next");
		Assert.Equal("beaver", T(C + "Text"));
		TestScene.Click(C + "Buttons/Prev");
		Assert.Equal("viking", T(C + "Text"));
		TestScene.Click(C + "Buttons/Back");
		Assert.Equal(H.Start, Shown);
		Assert.Equal(9, CharacterSelection.instance.GetCurrent());
		Assert.False(On("Player/viking"));

		TestScene.Click(S + "Characters");
		TestScene.Click(C + "Buttons/Next");
		// Escape leaves the shop like Back and brings back the saved monkey.
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(H.Start, Shown);
		Assert.True(On("Player/monkey"));
	}

	[Fact]
	public void CharacterPurchaseFailsDefersOrSucceedsAndUseSavesTheChoice()
	{
		TestScene.Load(false);
		TestScene.Click(S + "Characters");
		TestScene.Click(C + "Buttons/Next");
		var seen = "";
		// Records the status text and whether Back works at each transaction update: Back is off
		// only while purchasing, and this purchase ends in failure.
		Action<string, Global.SKPaymentTransactionState> watch = (p, s) => seen += T(C + "TransactionStatus/Text") + Btn(C + "Buttons/Back").interactable + ";";
		Global.TransactionUpdateEvent += watch;
		TestScene.Click(C + "Buttons/Buy");
		Global.TransactionUpdateEvent -= watch;
		Assert.Equal("Purchasing...False;Purchase FailedTrue;", seen);
		Assert.True(On(C + "TransactionStatus"));

		// The deferred ninja, which is the character shown, sets the status and hides Buy; the
		// viking failure that follows leaves the text alone.
		Global.SetTestTransactionState("ninja", Global.SKPaymentTransactionState.Deferred);
		Global.SetTestTransactionState("viking", Global.SKPaymentTransactionState.Failed);
		Assert.Equal("Transaction Deferred", T(C + "TransactionStatus/Text"));
		Assert.False(On(C + "Buttons/Buy"));

		TestScene.Click(C + "Buttons/Next");
		// The skeleton purchase reports success, and Use saves 11 as both character and
		// background, as the load after zeroing the character shows.
		Global.SetTestTransactionState("skeleton", Global.SKPaymentTransactionState.Purchased);
		Assert.Equal("Purchase Successful", T(C + "TransactionStatus/Text"));
		Assert.False(On(C + "PurchaseNote"));
		TestScene.Click(C + "Buttons/Use");
		Assert.Equal(H.Start, Shown);
		GameData.SetCharacter(0);
		Assert.True(GameData.Load());
		Assert.Equal(11, GameData.GetCharacter());
		Assert.Equal(11, GameData.GetBackground());
	}

	[Fact]
	public void CreditsBackAndEscapeReturnToTheOpeningScreen()
	{
		TestScene.Load();
		// Credits returns to whichever screen opened it: Back returns to Start here, and Escape
		// returns to Settings below.
		Go(H.Start);
		Go(H.Credits);
		TestScene.Click("Canvas/CreditsScreen/Back");
		Assert.Equal(H.Start, Shown);
		Go(H.Settings);
		Go(H.Credits);
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(H.Settings, Shown);
	}
}
