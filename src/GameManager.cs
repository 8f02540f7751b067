using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	public enum Weapon
	{
		Cannon,
		BeamLazer,
	}

	public static bool gameStarted;
	public static bool paused;
	public static bool gameOver;
	public static bool blockFireThisFrame;

	public Vector3 lastTouchPos;
	public float lastTouchTime;
	public Weapon currentWeapon;
	public PlayerLookAt playerLookat;
	public SuckerShip currentShip;
	public GameObject waterBombFX;

	public float fireRatePickupTime = 10f;

	/// <summary>
	/// Loads the save before any other Awake reads GameData, so the scene activates this first.
	/// Each loaded scene is a new game.
	/// </summary>
	void Awake()
	{
		instance = this;
		GameData.Load();

		gameStarted = true;
		paused = false;
		gameOver = false;
		blockFireThisFrame = false;
		Time.timeScale = 1f;
		GameData.ResetScore();
		GameData.LoseMultiplier();
	}

	void Update()
	{
		// The game ends when the tank runs dry.
		if (!gameOver && WaterVolume.waterEmpty) {
			gameOver = true;
		}
	}

	public void PauseGame()
	{
		paused = true;
	}

	public void Restart()
	{
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void ActivateFireRatePickup()
	{
		Armory.instance.ActivatePowerupTimer(Armory.PowerupType.FireRate, fireRatePickupTime);
	}
}
