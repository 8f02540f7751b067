/*
 * Runs the power-up slot bar. Awake wires each slot button to UseSlot with its own index, and
 * UseSlot spends one stored power-up and runs the matching action. Stock counts come from GameData
 * and are refreshed on each enable. ActivatePowerupTimer starts a timed slot, and Update then
 * counts it down in unscaled time while draining its fill image. When the time runs out, Update
 * hides the glow and timer and re-enables the button if stock remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class Armory : MonoBehaviour {

	public static Armory instance;
	/// <summary>
	/// Values 0 to 3 serve as slot indices, GameData power-up indices and positions in UseSlot's
	/// action table, while None and Count fall outside that range.
	/// </summary>
	public enum PowerupType {
		None = -1,
		LazerBeam = 0,
		FireRate = 1,
		TimeScale = 2,
		WaterDrop = 3,
		Count = 4
	}
	const float POWERUP_USE_TIME = 10f;
	const float POWERUP_RECHARGE_TIME = 15f;
	const int NUM_SLOTS = 4;

	Button[] slotButtons;
	GameObject[] slotGlows;
	Image[] icons;
	Image[] timers;
	Text[] countText;

	/// <summary>
	/// Default slot layout, copied on each enable so the working array can differ without touching
	/// this shared one.
	/// </summary>
	public static PowerupType[] powerupStore = {
		PowerupType.LazerBeam,
		PowerupType.FireRate,
		PowerupType.TimeScale,
		PowerupType.WaterDrop,
	};
	PowerupType[] powerups;
	bool[] powerupActive;
	float[] powerupTime;
	float[] powerupUseTime;

	void Awake()
	{
		instance = this;

		slotButtons = transform.GetComponentsInChildren<Button> (true);
		icons = new Image[slotButtons.Length];
		timers = new Image[slotButtons.Length];
		countText = new Text[slotButtons.Length];
		for (int i = 0; i < slotButtons.Length; i++) {
			// The loop variable is copied so that each listener captures its own slot index rather
			// than the final value of i.
			int slotIndex = i;
			slotButtons[i].onClick.AddListener(() => UseSlot(slotIndex));
			icons[i] = slotButtons[i].GetComponent<Image>();
			// Each button must have its timer image as child 0 and its count text as child 1.
			timers[i] = slotButtons[i].transform.GetChild(0).GetComponent<Image>();
			countText[i] = slotButtons[i].transform.GetChild(1).GetComponent<Text>();
		}

		// Glow objects are matched to slots by their child order under SlotGlows.
		Transform slotTransform = transform.FindChild ("SlotGlows");
		slotGlows = new GameObject[slotTransform.childCount];
		for (int i = 0; i < slotGlows.Length; i++) {
			slotGlows[i] = slotTransform.GetChild(i).gameObject;
		}

		// Timer state is sized by NUM_SLOTS, while the UI arrays follow the number of buttons
		// found, and both are indexed by slot.
		powerupActive = new bool[NUM_SLOTS];
		powerupTime = new float[NUM_SLOTS];
		powerupUseTime = new float[NUM_SLOTS];
	}

	void OnEnable()
	{
		powerups = (PowerupType[])powerupStore.Clone ();
		SetCounts ();
	}

	void SetCounts()
	{
		for (int i = 0; i < NUM_SLOTS; i++) {
			// The slot index is used as the power-up index, which agrees with UseSlot because the
			// default layout lists the types in enum order.
			int count = GameData.GetPowerupCount(i);
			countText[i].text = count.ToString ();
			countText[i].gameObject.SetActive(true);
			slotButtons[i].interactable = count > 0;
		}
	}

	void Update()
	{
		if (GameManager.paused) {
			return;
		}

		for (int i = 0; i < NUM_SLOTS; i++) {
			if(!powerupActive[i]) continue;
			// Unscaled time keeps the countdown independent of Time.timeScale.
			powerupTime[i] -= Time.unscaledDeltaTime;

			if(powerupTime[i] > 0)
			{
				// Example: a 1.5 second timer with 0.75 seconds left gives a fill of 0.5.
				timers[i].fillAmount = powerupTime[i] / powerupUseTime[i];
			}
			else
			{
				// The button stays disabled after expiry when no stock is left.
				if(GameData.GetPowerupCount(i) > 0)
				{
					slotButtons[i].interactable = true;
				}
				powerupActive[i] = false;
				slotGlows[i].SetActive(false);
				timers[i].gameObject.SetActive(false);
			}
		}
	}

	public void ActivatePowerupTimer(PowerupType type, float useTime)
	{
		// The type must be a real power-up (0 to 3) because its value indexes the slot arrays
		// directly.
		int index = (int)type;

		slotButtons [index].interactable = false;
		powerupActive [index] = true;
		// Remaining time and total time start out equal, so the fill begins at 1.
		powerupTime [index] = powerupUseTime [index] = useTime;
		slotGlows [index].SetActive (true);
		timers [index].gameObject.SetActive (true);
		timers [index].fillClockwise = false;
		timers [index].color = Color.white;
		timers [index].fillAmount = 1f;

	}

	public void UseSlot(int slotIndex)
	{
		// The slot maps to a type through the working layout, and the stock check and the chosen
		// action then use that type's index.
		PowerupType type = powerups [slotIndex];

		if(type == PowerupType.None) return;
		int count = GameData.GetPowerupCount((int)type);
		// Without stock nothing is spent and no action runs.
		if (count <= 0) return;

		// Stock is spent before the action runs, and the shown count is read back from GameData
		// afterward.
		GameData.ConsumePowerup ((int)type);

		countText [slotIndex].text = GameData.GetPowerupCount((int)type).ToString();

		// The order must match PowerupType values 0 to 3.
		System.Action[] storeActions = { UseLazer, UseFireRate, UseTimeScale, UseWaterPickup };
		storeActions[(int)type].Invoke();
	}

	public void UseTimeScale()
	{
		// Returns early while scaling is running, after UseSlot has already spent the stock.
		if (TimeScaleController.instance.timescaling) {
			return;
		}
		
		TimeScaleController.instance.TimeScale ();
	}

	public void UseFireRate()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.PickupWeapon);
		GameManager.instance.ActivateFireRatePickup ();
	}

	public void UseWaterPickup()
	{
		GameScreen.DisplayWaterChange("+" + 10);
		WaterVolume.instance.ReturnWater (POWERUP_USE_TIME, POWERUP_USE_TIME);
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.WaterPickup, Vector3.zero);
		FXManager.instance.CreateFX (FXManager.FXType.WaterPickup, Vector3.zero, Quaternion.identity);
		// Only the water drop starts a slot timer here, which keeps its button disabled for 1.5
		// seconds.
		ActivatePowerupTimer (PowerupType.WaterDrop,1.5f);
	}

	public void UseLazer()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.PickupWeapon);
		BeamLazer.instance.PickupBeamLazer ();
	}
}
