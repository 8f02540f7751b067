/*
 * Drives a pooled bomb. Each re-enable after the first arms it through Reset, which starts the
 * explosion countdown and the alert and, until the bomb tip is marked shown, shows the tip at
 * half-speed time. Update either explodes the bomb when the countdown passes or removes it through
 * Deactivate when it falls or leaves the screen. Explode pushes spunges and drains water according
 * to height, and Deactivate hides the bomb, decrements the spawner's count and may award points.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
	public AudioSource mySource;

	public Transform xForm;

	public SpriteRenderer bombSprite;

	public SpriteRenderer lightSprite;

	public TrailRenderer trail;

	public Animator animator;

	public bool held;

	public Rigidbody2D rBody;

	public Collider2D myCollider;

	public bool dead;

	public Animator bombAlertEffect;
	public AudioSource alertSound;

	public float explodeDelay = 3.0f;
	public float disableDelay = 2.0f;
	public int waterLoss = 25;
	public float bombForce = 1000.0f;

	bool initialised;

	public bool deActivated = true;
	bool becameVisible;
	float visibleTimeCheckDelay = 3.0f;
	float visibleTimeCheck;

	bool exploding;
	float timeToExplode;

	public ObjectSpawner mySpawner;

	void Awake()
	{
		xForm = transform;
		rBody = GetComponent<Rigidbody2D>();
		myCollider = GetComponent<Collider2D>();
		animator = GetComponent<Animator>();

		trail = GetComponentInChildren<TrailRenderer>();

		bombAlertEffect = GameObject.Find("BombFade").GetComponent<Animator>();
		alertSound = GameObject.Find("BombFade").GetComponent<AudioSource>();
	}

	void OnEnable()
	{

		mySpawner = GetComponentInParent<ObjectSpawner>();

		// The first enable only marks the bomb as initialised, so the pool's initial activation
		// does not arm it.
		if (!initialised)
		{
			initialised = true;
		}
		else
		{
			Reset();
		}
	}

	bool reset;
	void Reset()
	{
		reset = false;

		if (!GameData.GetBombTipShown())
		{
			if (!TimeScaleController.instance.timescaling)
			{
				// Slow motion is left alone while TimeScaleController is already scaling time.
				Time.timeScale = 0.5f;
			}
			GameScreen.ShowBombTip(true);
		}

		GameScreen.SetBombTipPosition(xForm.position);

		visibleTimeCheck = Time.time + visibleTimeCheckDelay;
		becameVisible = false;

		dead = false;
		deActivated = false;

		myCollider.enabled = true;

		bombSprite.enabled = true;
		lightSprite.enabled = true;
		trail.enabled = true;

		bombAlertEffect.enabled = true;
		bombAlertEffect.SetTrigger("Alert");
		alertSound.Play();

		exploding = true;
		timeToExplode = Time.time + explodeDelay;
		
	}

	
	public static void AddExplosionForce(Rigidbody2D body, float explosionForce, Vector3 explosionPosition, float explosionRadius, float upWardsModifier = 0.0f)
	{
		Vector3 explosionVector = new Vector3(0, 1, 0);
		explosionVector.y = upWardsModifier;

		if (body != null)
		{
			// Example: body at (3,4), explosion at the origin, modifier 0.5 and force 1000 give
			// (0.6,0.8) plus (0,0.5), a force of (600,1300).
			Vector3 dir = (body.transform.position - explosionPosition);

			body.AddForce((dir.normalized + explosionVector) * explosionForce);
		}
		else
		{
			Debug.Log("No RBody");
		}
	}
	

	public void CreateExplosionForces()
	{
		Collider2D[] cols = Physics2D.OverlapCircleAll(new Vector2(0, 0), 10);

		if (cols.Length > 0)
		{
			foreach (Collider2D col in cols)
			{
				if (col.tag == "Spunge")
				{
					var sponge = col.gameObject.GetComponent<Spunge>();

					if (sponge != null)
					{
						if (sponge.state != Spunge.SpungeState.Escape)
						{
							// Spunges that are not escaping get a mass of 1 plus their capacity,
							// so fuller ones are pushed less.
							sponge.rBody.mass = 1 + sponge.capacity;

							sponge.rBody.drag = 2;
							sponge.rBody.angularDrag = 3;
						}

						AddExplosionForce(sponge.rBody, bombForce, xForm.position, 30, 0.5f);
					}
				}
			}
		}
	}

	void Explode()
	{
		if (!dead)
		{
			dead = true;
			GameData.scoreMultiplier = 1.0f;
			myCollider.enabled = false;
			trail.enabled = false;

			bombAlertEffect.enabled = false;
			bombAlertEffect.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			GameScreen.ShowBombTip(false);
			if (!TimeScaleController.instance.timescaling)
			{
				Time.timeScale = 1.0f;
			}

			FXManager.instance.CreateFX(FXManager.FXType.SuckerShipHit, xForm.position, Quaternion.identity);
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Explosion, xForm.position);
			FXManager.instance.CreateFX(FXManager.FXType.Explosion, xForm.position, xForm.rotation);

			bombSprite.enabled = false;
			lightSprite.enabled = false;


			CreateExplosionForces();

			float waterLost = waterLoss;

			// Water lost falls linearly with height: the full waterLoss below y 0 and none at 13
			// or above. At y 6.5 with a waterLoss of 25, the loss is 12.5, shown as "-12", with 37
			// particles.
			if (xForm.position.y < 0)
			{
				waterLost = waterLoss;
			}
			else if (xForm.position.y >= 13.0f)
			{
				waterLost = 0;
			}
			else
			{
				waterLost = (1.0f - xForm.position.y / 13.0f) * waterLoss;
			}

			Transform fxXForm = GameManager.instance.waterBombFX.transform;
			fxXForm.position = new Vector3(xForm.position.x, fxXForm.position.y, fxXForm.position.z);

			ParticleSystem fxParticles = GameManager.instance.waterBombFX.GetComponent<ParticleSystem>();
			fxParticles.maxParticles = (int)(waterLost * 3.0f);
			GameManager.instance.waterBombFX.SetActive(true);
			fxParticles.Play();

			if (waterLost > 0)
			{
				GameScreen.DisplayWaterChange("-" + ((int)waterLost).ToString());
				WaterVolume.instance.LoseWater(waterLost, waterLoss);
			}

			exploding = false;
		}

	}

	public void Deactivate(bool awardPoints = false)
	{
		// The deActivated guard keeps activeObjects from being decremented twice for one bomb.
		if (deActivated == false)
		{
			mySpawner.activeObjects--;
			if (awardPoints)
			{
				GameData.AddPoints(25);

				if (!GameData.GetBombTipShown())
				{
					GameData.SetBombTipShown();
					if (!TimeScaleController.instance.timescaling)
					{
						Time.timeScale = 1.0f;
					}
				}
			}


			deActivated = true;

			myCollider.enabled = false;
			bombSprite.enabled = false;
			lightSprite.enabled = false;
			
			bombAlertEffect.enabled = false;
			bombAlertEffect.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			GameScreen.ShowBombTip(false);
			gameObject.SetActive(false);
		}
	}
	public void OnReleased()
	{
		held = false;
		rBody.isKinematic = false;
		myCollider.enabled = true;
	}

	public void OnGrabbed()
	{
		// Grabbing does nothing once the water is empty.
		if (WaterVolume.waterEmpty)
			return;

		if (EyeController.instance)
		{
			EyeController.instance.target = xForm;
			EyeController.instance.Update();
		}

		held = true;
		rBody.isKinematic = true;
		myCollider.enabled = false;
	}

	void Update()
	{
		if (reset)
		{
			Reset();
		}

		GameScreen.SetBombTipPosition(xForm.position);

		if (dead)
		{
			myCollider.enabled = false;
		}

		if (xForm.position.y < -20)
		{
			Deactivate(false);
		}

		if (exploding)
		{
			if (Time.time > timeToExplode)
			{
				Explode();
			}
		}

		// A bomb not seen on screen within 3 seconds of arming is removed and awards points.
		if (Time.time > visibleTimeCheck && becameVisible == false)
		{
			Deactivate(true);
		}

		// After the bomb has been seen, leaving the screen before it explodes also removes it and
		// awards points.
		if((becameVisible == false) && bombSprite.isVisible)
		{
			becameVisible = true;
		}
		else if ((becameVisible == true) && (bombSprite.isVisible == false) && (dead == false))
		{
			Deactivate(true);
		}
	}
}
