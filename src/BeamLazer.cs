/*
 * Runs a timed beam weapon. PickupBeamLazer switches GameManager to the beam and starts the timer,
 * Update counts unscaled time until beamUseDuration is reached and then reverts to the cannon, and
 * UpdateInput turns touch or mouse input into a line from the firing point to the pointer. While
 * firing, a point raycast at the pointer feeds ProcessAttack, which damages ships, spunges and
 * crates no more often than once per beamDamageRate. UpdateSound plays a start clip, a loop clip
 * and an end clip as beamOn changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeamLazer : MonoBehaviour
{
	public static BeamLazer instance;

	public float beamUseDuration = 30;
	public float beamDamageRate = 0.15f;
	public LayerMask targetMask;
	public GameObject attachment;

	public LineRenderer beamRenderer;
	public GameObject beamStartFX;
	public GameObject beamEndFX;

	private Transform beamSmokeXForm;
	private ParticleSystem beamSmoke;

	public SuckerShip currentShip;

	public AudioClip startClip;
	public AudioClip loopClip;
	public AudioClip endClip;

	AudioSource source;
	bool playing;
	bool looping;
	float loopStartTime;

	public float currentBeamTime;
	public bool beamEnabled;
	public bool beamOn;
	float nextBeamDamage;

	public RaycastHit2D lastHitInfo;

	void Awake()
	{
		instance = this;
		source = GetComponent<AudioSource>();

		beamSmokeXForm = GameObject.Find("BeamSmoke").transform;
		// Detaching the smoke from its parent lets it be placed in world space at the beam end
		// without following its old parent.
		beamSmokeXForm.parent = null;

		beamSmoke = beamSmokeXForm.GetComponent<ParticleSystem>();
	}

	void Start()
	{
		transform.parent = GameObject.Find("FiringPoint").transform;
		transform.localPosition = Vector3.zero;
	}

	public void ChangeParent(Transform parent)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
	}

	void Update()
	{
		if (GameManager.gameOver)
		{
			if (beamEnabled)
			{
				beamEnabled = false;
				beamRenderer.gameObject.SetActive(false);
				attachment.SetActive(false);
				beamOn = false;
				UpdateSound();
			}
		}
		else
		{
			if (beamEnabled)
			{
				// Returning here also skips UpdateSound, so sound pitch is not updated while the
				// game is paused.
				if (GameManager.paused)
					return;

				// Unscaled time keeps the duration fixed in real seconds while Time.timeScale is
				// slowed.
				currentBeamTime += Time.unscaledDeltaTime;

				if (currentBeamTime >= beamUseDuration)
				{
					beamEnabled = false;

					beamRenderer.gameObject.SetActive(false);
					attachment.SetActive(false);
					beamOn = false;
					beamSmoke.Stop();
					GameManager.instance.currentWeapon = GameManager.Weapon.Cannon;
				}

				if (beamEnabled == true)
				{
					if (!GameManager.blockFireThisFrame)
					{
						UpdateInput();
					}
				}
			}

			UpdateSound();
		}
	}

	public void PickupBeamLazer()
	{
		GameManager.instance.currentWeapon = GameManager.Weapon.BeamLazer;
		beamRenderer.sortingLayerName = "Last";
		beamRenderer.sortingOrder = -1;

		beamEnabled = true;
		currentBeamTime = 0;
		
		Armory.instance.ActivatePowerupTimer(Armory.PowerupType.LazerBeam, beamUseDuration);

		attachment.SetActive(true);
	}

	void UpdateSound()
	{
		if (playing)
		{
			// Sound pitch follows Time.timeScale, so 0.5 slow motion halves the pitch.
			source.pitch = Time.timeScale;
		}

		if (beamOn && !playing)
		{
			source.clip = startClip;
			source.time = 0;
			source.loop = false;
			source.Play();
			playing = true;
			// The loop starts once the start clip has played its full length. If beamOn goes false
			// before then, the loop clip still starts, and the end clip follows on the next frame.
			loopStartTime = Time.time + startClip.length;
		}
		else if (playing && !looping && Time.time > loopStartTime)
		{
			source.clip = loopClip;
			source.time = 0;
			source.loop = true;
			source.Play();
			looping = true;
		}
		else if (!beamOn && playing && looping)
		{
			source.clip = endClip;
			source.time = 0;
			source.loop = false;
			source.Play();
			looping = false;

			playing = false;
		}
	}

	void UpdateBeamLazer()
	{
		GameManager.instance.playerLookat.Update();
		
		if (!beamOn)
		{
			beamRenderer.gameObject.SetActive(true);
			beamOn = true;
		}
		
		// Index 0 is the pointer's world position and index 1 is the renderer's own position, so
		// the beam is drawn from the pointer back to the firing point.
		beamRenderer.SetPosition(0, GameManager.instance.lastTouchPos);
		beamRenderer.SetPosition(1, beamRenderer.transform.position);
		beamEndFX.transform.position = GameManager.instance.lastTouchPos;

		beamSmokeXForm.position = GameManager.instance.lastTouchPos;
	}

	void UpdateInput()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			// Recoil is checked before ProcessAttack moves nextBeamDamage forward, so it pulses at
			// the damage rate.
			if (nextBeamDamage < Time.unscaledTime)
			{
				FiringRecoil.instance.AddForce();
			}
			if (touch.phase == TouchPhase.Began)
			{
				GameManager.instance.lastTouchTime = Time.time;
				GameManager.instance.lastTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				GameManager.instance.lastTouchPos.z = 0;

				// A zero direction makes this a point test at the touch position against
				// targetMask.
				RaycastHit2D hitInf = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position), Vector2.zero, 50.0f, targetMask);

				if (hitInf)
				{
					Button button = hitInf.transform.GetComponent<Button>();

					if (button != null)
					{
						// A touch that begins on a Button does not start the beam.
						return;
					}
				}

				beamOn = true;
				beamRenderer.gameObject.SetActive(true);
				UpdateBeamLazer();

				ProcessAttack(hitInf);
				
				beamSmoke.Play();
			}
			else if(beamOn == true && touch.phase != TouchPhase.Ended)
			{
				GameManager.instance.lastTouchTime = Time.time;
				GameManager.instance.lastTouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
				GameManager.instance.lastTouchPos.z = 0;

				UpdateBeamLazer();

				RaycastHit2D hitInf = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position), Vector2.zero, 50.0f, targetMask);
				ProcessAttack(hitInf);
			}
			else if (Input.GetTouch(0).phase == TouchPhase.Ended && beamOn == true)
			{

				beamSmoke.Stop();
				beamRenderer.gameObject.SetActive(false);
				beamOn = false;
			}
		}

		if (Input.GetMouseButton(0))
		{
			Vector2 mouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

			GameManager.instance.lastTouchTime = Time.time;
			GameManager.instance.lastTouchPos = Camera.main.ScreenToWorldPoint(mouse);
			GameManager.instance.lastTouchPos.z = 0;

			RaycastHit2D hitInf = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mouse), Vector2.zero, 50.0f, targetMask);
			if (hitInf)
			{
				Button button = hitInf.transform.GetComponent<Button>();

				if (button != null)
				{
					// While the beam is already on, dragging over a Button keeps firing; only a
					// fresh press on a Button is ignored.
					if (beamOn == false)
					{
						return;
					}
				}
			}

			UpdateBeamLazer();

			if (nextBeamDamage < Time.unscaledTime)
			{
				FiringRecoil.instance.AddForce();
			}

			ProcessAttack(hitInf);

			if (Input.GetMouseButtonDown(0))
			{
				beamSmoke.Play();
			}
		}
		else if (Input.GetMouseButtonUp(0) && beamOn == true)
		{
			beamRenderer.gameObject.SetActive(false);
			beamOn = false;
			beamSmoke.Stop();
		}
	}

	void ProcessAttack(RaycastHit2D hitInfo)
	{
		if (hitInfo)
		{
			// Assigned even when the hit has no SuckerShip, which sets GameManager.currentShip to
			// null.
			currentShip = hitInfo.transform.GetComponent<SuckerShip>();

			GameManager.instance.currentShip = currentShip;


			if (currentShip)
			{
				if (!currentShip.dead)
				{
					if (EyeController.instance)
					{
						EyeController.instance.target = currentShip.xForm;
						EyeController.instance.Update();
					}

					if (nextBeamDamage < Time.unscaledTime)
					{
						currentShip.Damage();
						// Moving nextBeamDamage forward here makes the check below fail in the
						// same call, so a call that damages a ship does not also damage a spunge
						// or crate.
						nextBeamDamage = Time.unscaledTime + beamDamageRate;
					}

					lastHitInfo = hitInfo;
				}
				else
				{
					if (EyeController.instance)
					{
						EyeController.instance.target = null;
						EyeController.instance.Update();
					}
				}
			}

			if (nextBeamDamage < Time.unscaledTime)
			{
				SpungeShip spungeShip = hitInfo.transform.root.GetComponent<SpungeShip>();

				if (spungeShip)
				{
					spungeShip.Damage(GameManager.instance.lastTouchPos);
				}

				Spunge spunge = hitInfo.transform.GetComponent<Spunge>();

				if (spunge)
				{
					spunge.Damage();
				}

				CratePickup crate = hitInfo.transform.root.GetComponentInChildren<CratePickup>();

				if (crate)
				{
					crate.BreakOpen();
				}

				// With beamDamageRate at 0.15, this allows about 6.7 hits per second of real time.
				nextBeamDamage = Time.unscaledTime + beamDamageRate;
			}
		}
	}
}
