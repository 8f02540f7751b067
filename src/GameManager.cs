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

	static bool restarting;
	Bomb heldBomb;
	Vector3 heldBombVelocity;

	/// <summary>
	/// Loads the save before any other Awake reads GameData, so the scene activates this first.
	/// Each loaded scene is a new game, which waits on the Start screen unless it is a restart.
	/// </summary>
	void Awake()
	{
		instance = this;
		GameData.Load();

		gameStarted = false;
		paused = false;
		gameOver = false;
		blockFireThisFrame = false;
		Time.timeScale = 1f;
		GameData.ResetScore();
		GameData.LoseMultiplier();
	}

	void Start()
	{
		if (restarting) {
			restarting = false;
			StartGame();
		}
	}

	void Update()
	{
		// The game ends when the tank runs dry.
		if (!gameOver && WaterVolume.waterEmpty) {
			gameOver = true;
		}
		UpdatePresses();
	}

	/// <summary>
	/// A press on a pickup collects it. A press on a live bomb grabs it; it follows the pointer
	/// and is thrown with the pointer's last velocity on release. The beam does not fire while a
	/// bomb is held.
	/// </summary>
	void UpdatePresses()
	{
		bool touching = Input.touchCount > 0;
		bool pressed = touching ? Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0);
		bool holding = touching ? Input.GetTouch(0).phase != TouchPhase.Ended : Input.GetMouseButton(0);
		Vector3 pointer = Camera.main.ScreenToWorldPoint(touching ? (Vector3)Input.GetTouch(0).position : Input.mousePosition);
		pointer.z = 0;

		if (pressed && !heldBomb) {
			foreach (Collider2D col in Physics2D.OverlapCircleAll(pointer, 0)) {
				Pickup pickup = col.GetComponent<Pickup>();
				if (pickup) {
					pickup.Collect();
					break;
				}
				Bomb bomb = col.GetComponent<Bomb>();
				if (bomb) {
					bomb.gameObject.SendMessage("OnGrabbed");
					// The bomb refuses the grab once the water has run out.
					if (bomb.held) {
						heldBomb = bomb;
					}
					break;
				}
			}
		}

		blockFireThisFrame = heldBomb;
		if (!heldBomb) {
			return;
		}

		if (holding) {
			heldBombVelocity = (pointer - heldBomb.xForm.position) / Time.deltaTime;
			heldBomb.xForm.position = pointer;
		} else {
			heldBomb.gameObject.SendMessage("OnReleased");
			heldBomb.rBody.velocity = heldBombVelocity;
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Flick, pointer);
			heldBomb = null;
		}
	}

	public void StartGame()
	{
		gameStarted = true;
		HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
	}

	public void PauseGame()
	{
		paused = true;
	}

	public void ResumeGame()
	{
		paused = false;
		HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
	}

	/// <summary>
	/// Reloads the scene; the new round begins straight away.
	/// </summary>
	public void Restart()
	{
		restarting = true;
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void ActivateFireRatePickup()
	{
		Armory.instance.ActivatePowerupTimer(Armory.PowerupType.FireRate, fireRatePickupTime);
	}
}
