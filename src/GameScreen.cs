/*
 * Runs the in-game HUD. Every frame it polls water, score, tokens and the game state, and it
 * switches to the game-over or pause screen when GameManager flags them. A static instance, set in
 * Awake and cleared in OnDestroy, lets gameplay code call the static methods to flash water
 * changes and to show or position bomb and pickup tips over world objects. It also offers a
 * rewarded water ad once ShowWaterAdButton is called and an ad is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameScreen : MonoBehaviour
{
	const string kWaterVideoZoneId = "waterVideoZone";
	
	/// <summary>
	/// Static methods go through this reference, so they only work while a GameScreen exists.
	/// </summary>
	static GameScreen instance;

	public Text scoreLabel;
	public Text multiplierLabel;
	Text tokensLabel;
	public Text waterLabel;
	public Text pointsLabel;

	public Animator spungeScoreAnimator;
	public Image waterLevelImage;
	GameObject waterAdRoot;
	Button waterAdButton;

	public Text levelLabel;
	public Text xpLabel;
	public Image xpProgressbar;

	GameObject pickupTip;
	RectTransform pickupTipRootXform;

	GameObject bombTip;
	RectTransform bombTipRootXform;

	RectTransform canvasRect;

	// -1 so the first Update fills in the score and level labels.
	int lastScore = -1;

	void Awake ()
	{
		// The last GameScreen to wake takes over the static reference. OnDestroy clears it only if
		// it still points to this one.
		instance = this;

		var pickRoot = transform.Find("PickupTip");
		pickupTip = pickRoot.gameObject;
		pickupTipRootXform = pickRoot.Find("Root").GetComponent<RectTransform>();
		pickupTip.SetActive(false);

		var bombRoot = transform.Find("BombTip");
		bombTip = bombRoot.gameObject;
		bombTipRootXform = bombRoot.Find("Root").GetComponent<RectTransform>();
		bombTip.SetActive(false);

		canvasRect = transform.parent.GetComponent<RectTransform>();

		tokensLabel = transform.Find("Token/Text").GetComponent<Text> ();

		transform.Find("PauseButton").GetComponent<Button>().onClick.AddListener(() => {
			GameManager.instance.PauseGame();
		});

		var waterRoot = transform.Find("WaterAd");
		waterAdRoot = waterRoot.gameObject;
		waterAdButton = waterRoot.GetChild(0).GetComponent<Button>();
		waterAdButton.onClick.AddListener(OnWaterAdButtonClicked);
	}

	void OnDestroy ()
	{
		if (instance == this) {
			instance = null;
		}
	}

	public void UpdateLevelInfo(bool levelUp = false)
	{
		// playerLevel is zero-based, so the rank shown is one higher.
		levelLabel.text = "rank - " + (GameData.playerLevel + 1);

		if (GameData.playerLevel >= LevelTable.levelXP.Length) {
			xpLabel.text = "MAX XP!";
			xpProgressbar.fillAmount = 1;
		} else {
			// XP is shown relative to the current level; for example, with levelXP[1] = 300,
			// levelXP[2] = 700, level 2 and 450 XP, the label reads "150 / 400" and the bar is
			// 0.375 full.
			int prev = GameData.playerLevel <=0 ? 0 : LevelTable.levelXP[GameData.playerLevel - 1];
			int curXP = GameData.playerXP - prev;
			int max = LevelTable.levelXP[GameData.playerLevel] - prev;

			xpLabel.text = curXP.ToString () + " / " + max.ToString ();
			xpProgressbar.fillAmount = (float)curXP/max;
		}
	}

	public static void DisplayWaterChange(string amount)
	{
		// The popup is skipped while its object is inactive in the hierarchy.
		if (instance.spungeScoreAnimator.gameObject.activeInHierarchy) {
			instance.pointsLabel.text = amount;
			instance.spungeScoreAnimator.SetTrigger ("Show");
		}
	}

	public static void ShowWaterAdButton()
	{
		// The button appears only if an ad is ready; otherwise the request is just logged.
		if(!Advertisement.IsReady(kWaterVideoZoneId))
		{
			Debug.Log("Unable to server Ad for " + kWaterVideoZoneId + "!");
			return;
		}
		
		instance.waterAdButton.interactable = true;
		instance.waterAdRoot.SetActive(true);
	}

	void OnWaterAdButtonClicked()
	{
		// Hiding and disabling before Show keeps the ad from being started twice.
		instance.waterAdRoot.SetActive(false);
		waterAdButton.interactable = false;
		var options = new ShowOptions { resultCallback = OnAdShowResult }; 
		Advertisement.Show(kWaterVideoZoneId, options);
	}

	void OnAdShowResult(ShowResult result)
	{
		if(result == ShowResult.Finished)
		{
			// Only a finished ad restores water, with the popup, sound, effect and powerup all
			// fired at the world origin. Every result is logged to analytics.
			DisplayWaterChange("+" + 50);
			WaterVolume.instance.ReturnWater(50, 50);
			
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.WaterPickup, Vector3.zero);
			
			FXManager.instance.CreateFX(FXManager.FXType.WaterPickup, Vector3.zero, Quaternion.identity);
			
			Armory.instance.ActivatePowerupTimer(Armory.PowerupType.WaterDrop, 1.5f);
		}

		Analytics.AdvertisingEvent(kWaterVideoZoneId, result.ToString());
	}

	public static void ShowBombTip(bool show)
	{
		instance.bombTip.SetActive(show);
	}

	internal void SetBombTipPositionInternal(Vector3 worldPos)
	{
		// Position updates are ignored while the tip is hidden.
		if (!bombTip.activeSelf) {
			return;
		}

		bombTipRootXform.anchoredPosition = GetObjectScreenPosition(worldPos);
	}

	public static void SetBombTipPosition(Vector3 worldPos)
	{
		instance.SetBombTipPositionInternal(worldPos);
	}

	public static void ShowPickupTip(bool show)
	{
		if(instance)
			instance.pickupTip.SetActive(show);
	}

	internal void SetPickupTipPositionInternal(Vector3 worldPos)
	{
		if (!pickupTip.activeSelf) {
			return;
		}
		pickupTipRootXform.anchoredPosition = GetObjectScreenPosition(worldPos);
	}

	public static void SetPickupTipPosition(Vector3 worldPos)
	{
		instance.SetPickupTipPositionInternal(worldPos);
	}

	Vector2 GetObjectScreenPosition(Vector3 worldPos)
	{
		var viewportPos = (Vector2)Camera.main.WorldToViewportPoint(worldPos);
		// Maps the 0–1 viewport point to an offset from the canvas centre; for example, viewport
		// (0.75, 0.5) on an 800×600 canvas gives (200, 0).
		var screenPosition = new Vector2(viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
		return screenPosition;
	}

	void Update ()
	{
		waterLabel.text = (WaterVolume.remainingWater).ToString("f0") + "%";
		// remainingWater is treated as a percentage, with 100 filling the image completely.
		waterLevelImage.fillAmount = WaterVolume.remainingWater / 100;

		var score = GameData.GetScore ();
		// Level info is rebuilt only when the score changes, not every frame.
		if (lastScore != score) {
			scoreLabel.text = score.ToString ();
			lastScore = score;
			UpdateLevelInfo ();
		}
		tokensLabel.text = GameData.playerTokens.ToString ();

		// Game over takes precedence over pause when both are set.
		if (GameManager.gameOver) {
			HUDManager.instance.GoToScreen (HUDManager.Screen.GameOver);
		} else if (GameManager.paused) {
			HUDManager.instance.GoToScreen (HUDManager.Screen.Paused);
		}
	}
}
