/*
 * Drives the game-over screen. It shows score and wave results, reports the score to a
 * leaderboard, and hands out tokens through a timed present and a rewarded video ad. It also
 * offers a prize screen once enough tokens are saved. OnEnable calls Setup and then Refresh. Setup
 * does its one-time work only on the first enable; later enables, such as returning from Settings
 * or Prize, just jump the animator to its end frame. Refresh runs on every enable and after each
 * token change, so the token count and prize button always match GameData.playerTokens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameOverScreen : MonoBehaviour
{
	const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";
	const string kRewardedVideoZoneId = "rewardedVideoZone";

	/// <summary>
	/// A half-transparent black tint used on button images to show them as unavailable.
	/// </summary>
	Color disabledImageColor;

	Animator animator;

	GameObject topScoreObj;
	GameObject scoreNewBest;

	GameObject presentDisplay;
	Animator presentDisplayAnimator;
	Button collectButton;
	Text presentTextReward;

	Text topScoreLabel;
	Text scoreLabel;
	Text waveLabel;
	Text topWaveLabel;
	GameObject waveNewBest;
	Text tokensLabel;
	GameObject gpgLeaderboardImage;
	GameObject gpgSignInImage;
	/// <summary>
	/// Keeps the score from being reported twice when sign-in completes after Setup has already
	/// reported it.
	/// </summary>
	bool scoreReported;

	Button adButton;
	Image adButtonImage;
	Image adButtonGlow;

	Button prizeButton;
	Text prizeText;
	Image prizeButtonImage;
	Image prizeButtonGlow;

	Button presentButton;
	Image presentButtonBorder;
	Image presentButtonImage;
	Image presentButtonGlow;
	Text presentText;

	Button leaderboardButton;

	/// <summary>
	/// Set by the first Setup call. It makes every later enable skip the intro animation, the save,
	/// the achievements and the leaderboard report.
	/// </summary>
	bool hasBeenEnabled;

	void Awake ()
	{
		disabledImageColor = new Color(0, 0, 0, 0.5f);
		animator = GetComponent<Animator>();
		var scoreRoot = transform.Find("ScoreRoot");
		var scoreBg = scoreRoot.Find("ScoreBG");
		scoreLabel = scoreBg.Find("Score").GetComponent<Text>();
		topScoreObj = scoreBg.Find("TopScore").gameObject;
		topScoreLabel = topScoreObj.GetComponent<Text>();
		scoreNewBest = scoreBg.Find("NewBest").gameObject;
		presentDisplay = transform.Find("PresentDisplay").gameObject;
		presentDisplayAnimator = presentDisplay.GetComponent<Animator>();
		presentTextReward = presentDisplay.transform.Find("PresentTextReward").GetComponent<Text>();
		var waveBg = scoreRoot.Find("WaveBG");
		waveLabel = waveBg.Find("Text").GetComponent<Text>();
		topWaveLabel = waveBg.Find("TopText").GetComponent<Text>();
		waveNewBest = waveBg.Find("NewBest").gameObject;
		tokensLabel = scoreRoot.Find("Token/Text").GetComponent<Text>();
		transform.Find("RestartButton").GetComponent<Button>().onClick.AddListener(() => {
			GameManager.instance.Restart();
		});
		transform.Find("SettingsButton").GetComponent<Button>().onClick.AddListener(() => {
			HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Click);
		});
		var buttonBGRoot = transform.Find("ButtonBG");

		adButtonGlow = buttonBGRoot.Find("AdButtonRoot/AdButtonGlow").GetComponent<Image>();
		prizeButtonGlow = buttonBGRoot.Find("PrizeButtonRoot/PrizeButtonGlow").GetComponent<Image>();
		presentButtonGlow = buttonBGRoot.Find("PresentButtonRoot/PresentButtonGlow").GetComponent<Image>();
		presentButtonBorder = buttonBGRoot.Find("PresentButtonRoot/Button2Border").GetComponent<Image>();

		adButton = buttonBGRoot.Find("AdButtonRoot/AdButton").GetComponent<Button>();
		// Takes the second Image found. The search starts at the button object itself, so this
		// skips the button's own Image and reaches its icon. The same pattern is used for the
		// prize and present buttons.
		adButtonImage = adButton.GetComponentsInChildren<Image>()[1];

		var prizeRoot = buttonBGRoot.Find("PrizeButtonRoot/PrizeButton");
		prizeButton = prizeRoot.GetComponent<Button>();
		prizeText = prizeRoot.GetComponentInChildren<Text>();
		prizeButtonImage = prizeRoot.GetComponentsInChildren<Image>()[1];

		var presentRoot = buttonBGRoot.Find("PresentButtonRoot/PresentButton");
		presentButton = presentRoot.GetComponent<Button>();
		presentText = presentRoot.GetComponentInChildren<Text>();
		presentButtonImage = presentRoot.GetComponentsInChildren<Image>()[1];
		adButton.onClick.AddListener(() => {
			// The button is disabled before the ad is shown so it cannot be pressed twice. If no
			// ad is ready it stays disabled.
			adButton.interactable = false;
			adButtonImage.color = disabledImageColor;
			adButtonGlow.enabled = false;
			if(Advertisement.IsReady(kRewardedVideoZoneId))
			{
				var options = new ShowOptions { resultCallback = OnAdShowResult };
				Advertisement.Show(kRewardedVideoZoneId, options);
			}
			
		});

		prizeButton.onClick.AddListener(() => {
			HUDManager.instance.GoToScreen(HUDManager.Screen.Prize);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Click);
		});
		presentButton.onClick.AddListener(() => {
			CollectPresent();
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Click);
		});
		
		leaderboardButton = transform.Find("LeaderboardButton").GetComponent<Button>();
		gpgLeaderboardImage = leaderboardButton.transform.Find("GPGLeaderboard").gameObject;
		gpgSignInImage = leaderboardButton.transform.Find("GPGSignIn").gameObject;

		leaderboardButton.transform.Find("Image").gameObject.SetActive(false);
		gpgLeaderboardImage.SetActive(true);

		leaderboardButton.onClick.AddListener(() => {
			if (!Global.UserSignedIn) {
				// While signed out, a click starts sign-in only when UserSignInComplete is true;
				// otherwise the click does nothing.
				if (Global.UserSignInComplete){
					Global.SignIn();
				}
				return;
			}
			Leaderboards.Show(LEADERBOARD_ID);
		});
	}

	void OnDestroy()
	{
		// Unsubscribes the handler that Setup adds once.
		Global.SignedInEvent -= OnUserSignedIn;
	}

	void CollectPresent()
	{
		int reward;

		// The first present always gives 100. After that, r splits into 25 (48%), 50 (24%), 75
		// (16%) and 100 (12%); for example, r = 0.8 falls in the 0.72–0.88 band and gives 75.
		if (GameData.GetPresentsCollected() == 0) {
			reward = 100;
		} else {
			var r = UnityEngine.Random.value;
			if (r < 0.48f) {
				reward = 25;
			} else if (r < 0.72f) {
				reward = 50;
			} else if (r < 0.88f) {
				reward = 75;
			} else {
				reward = 100;
			}
		}

		// Only 75 and 100 play the large coin sound.
		if (reward > 50) {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.CoinLarge);
		} else {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.TokenPickup);
		}

		presentTextReward.text = "You got " + reward;
		presentDisplay.SetActive(true);
		presentDisplayAnimator.Play("PresentPopUp", 0, 0.0f);

		presentButtonGlow.enabled = false;
		presentButtonBorder.enabled = false;
		// Hiding the button stops a second collection on this screen until Setup runs its timer
		// check again.
		presentButton.gameObject.SetActive(false);

		GameData.AddTokens(reward);
		// Presumably records the collection time that TimeToNextPresent counts from. The save then
		// persists both the tokens and that time.
		GameData.SetPresentCollected();
		GameData.Save();
		Refresh();

		Analytics.PresentCollected(reward);
	}

	void OnAdShowResult(ShowResult result)
	{
		// A finished ad grants 20 tokens and leaves the button disabled. Any other result
		// re-enables it only if another ad is ready.
		if(result == ShowResult.Finished)
		{
			GameData.AddTokens(20);
			GameData.Save();
			Refresh();
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.TokenPickup);
		}
		else
		{
			adButton.interactable = Advertisement.IsReady(kRewardedVideoZoneId);
			adButtonImage.color = adButton.interactable ? Color.white : disabledImageColor;
			adButtonGlow.enabled = adButton.interactable;
		}

		// Every result is logged, including skipped and failed ones.
		Analytics.AdvertisingEvent(kRewardedVideoZoneId, result.ToString());
	}

	void OnUserSignedIn(bool signedIn)
	{
		if (signedIn && !scoreReported) {
			Leaderboards.ReportScore(LEADERBOARD_ID, GameData.GetScore(), true, null);
			scoreReported = true;
		}

		gpgLeaderboardImage.SetActive(signedIn);
		gpgSignInImage.SetActive(!signedIn);
	}

	void Setup()
	{
		if (hasBeenEnabled) {
			animator.Play("GameOverEndFrame", 0, 0);
			return;
		}

		hasBeenEnabled = true;

		animator.Play("GameOverIn", 0, 0);
		// Saves the finished run's results before achievements and the leaderboard use them.
		GameData.Save();

		GameData.ApplyAchievements();

		// Subscribed only once, because Setup's full path runs once per instance.
		Global.SignedInEvent += OnUserSignedIn;

		if (Global.UserSignedIn) {
			Leaderboards.ReportScore(LEADERBOARD_ID, GameData.GetScore(), true, null);
			scoreReported = true;
		} else {
			gpgLeaderboardImage.SetActive(false);
			gpgSignInImage.SetActive(true);
		}
		
		adButton.interactable = Advertisement.IsReady(kRewardedVideoZoneId);
		
		if(adButton.interactable)
		{
			adButtonImage.color = Color.white;
			adButtonGlow.enabled = true;
		}
		else
		{
			adButtonImage.color = disabledImageColor;
			adButtonGlow.enabled = false;
		}


		presentDisplay.SetActive(false);

		var timeToNextPresent = GameData.TimeToNextPresent();
		// A pending timer disables the button and shows the time left; for example, 1 hour 5
		// minutes becomes "1h 05m".
		if (timeToNextPresent > TimeSpan.Zero) {
			presentButton.interactable = false;
			presentText.text = string.Format("{0}h {1:D2}m", timeToNextPresent.Hours, timeToNextPresent.Minutes);
			presentButtonImage.color = disabledImageColor;
			presentButtonGlow.enabled = false;
		} else {
			presentButton.interactable = true;
			presentButtonImage.color = Color.white;
			presentButtonGlow.enabled = true;
		}

		scoreLabel.text = "Score - " + GameData.GetScore ().ToString ();
		scoreNewBest.SetActive(GameData.highScoreBeat);

		// The top score line is hidden until some high score exists.
		if (GameData.highScore > 0) {
			topScoreLabel.text = "Top - " + GameData.highScore.ToString ();
			topScoreObj.SetActive(GameData.highScore > 0);
		} else {
			topScoreObj.SetActive (false);
		}

		waveLabel.text = "Wave - " + GameData.waveReached.ToString ();
		topWaveLabel.text = "Top - " + GameData.topWave.ToString ();
		waveNewBest.SetActive(GameData.topWaveBeat);
	}

	void Refresh()
	{
		tokensLabel.text = GameData.playerTokens.ToString ();

		// 100 tokens unlock the prize button. Below that it shows the shortfall; for example, 60
		// tokens gives "40 to go".
		if (GameData.playerTokens >= 100) {
			prizeButton.interactable = true;
			prizeText.text = "Win a prize";
			prizeButtonImage.color = Color.white;
			prizeButtonGlow.enabled = true;
		} else {
			prizeButton.interactable = false;
			prizeText.text = (100 - GameData.playerTokens).ToString() + " to go";
			prizeButtonImage.color = disabledImageColor;
			prizeButtonGlow.enabled = false;

		}
	}

	void OnEnable ()
	{
		Setup ();
		Refresh ();
	}
}
