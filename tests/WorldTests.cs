/*
 * Checks the world's physics and presentation on the scene that TestScene.Load builds: water
 * surface splashes, buoyancy, bricks, camera and background fitting, the aim target, blinking,
 * animation events, pickups and character selection. SurfaceAt samples the water height through
 * Water.GetYInfo. Near compares vectors axis by axis to two decimal places.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
	static void Near(Vector3 e, Vector3 a)
	{
		Assert.Equal(e.x, a.x, 2);
		Assert.Equal(e.y, a.y, 2);
		Assert.Equal(e.z, a.z, 2);
	}

	static float SurfaceAt(float x) => Water.instance.GetYInfo(new Vector3(x, 0, 0)).x;

	static Transform Find(string name) => GameObject.Find(name).transform;

	[Fact]
	public void WaterSplashDipsTheNodeThenSpreadsAndSettles()
	{
		TestScene.Load();
		// GetYInfo reads the first node within 0.5, so -5.6 reads the node at -6.
		Water.instance.Splash(-6, -1);
		// One step after the splash the node under it is well down. A sample further along has
		// also dipped, showing the splash spreading.
		Engine.Step();
		Assert.True(SurfaceAt(-5.6f) < -0.5f);
		Assert.True(SurfaceAt(-4.9f) < -0.01f);
		TestScene.Step(10);
		Assert.Equal(0, SurfaceAt(-5.6f), 2);
	}

	[Fact]
	public void WaterSplashRules()
	{
		TestScene.Load();
		var w = Water.instance;
		// Past the right end (14): ignored, the end node keeps still.
		w.Splash(14.2f, -1);
		Assert.Equal(0, w.GetYInfo(new Vector3(14.4f, 0, 0)).y, 3);
		// A half tank gives half the impulse.
		WaterVolume.instance.LoseWater(50, 1000);
		TestScene.Step(0.1f);
		w.Splash(-6, -1);
		var info = w.GetYInfo(new Vector3(-5.6f, 0, 0));
		// The impulse is scaled by how full the tank is: -1 × 50/100 gives -0.5.
		Assert.Equal(-0.5f, info.y, 2);
		// Outside the surface the last answer comes back; paused water keeps still.
		Assert.Equal(info, w.GetYInfo(new Vector3(50, 0, 0)));
		TestScene.Click("Canvas/GameScreen/PauseButton");
		TestScene.Step(0.5f);
		Assert.Equal(info, w.GetYInfo(new Vector3(-5.6f, 0, 0)));
	}

	[Fact]
	public void FallingSpungeSplashesTheSurface()
	{
		TestScene.Load();
		Find("Spunge").position = new Vector3(-6, 3, 0);
		float low = 0;
		// Ninety frames (1.5 s) is long enough for the spunge to fall from y 3 and reach the
		// water. The lowest sample is kept, because the dip passes.
		for (int i = 0; i < 90; i++) {
			Engine.Step();
			low = System.Math.Min(low, SurfaceAt(-5.6f));
		}
		Assert.True(low < -0.02f, "lowest " + low);
	}

	[Fact]
	public void SpungeUnderTheSurfaceIsPushedUpAndFallsFromAbove()
	{
		TestScene.Load();
		var s = Find("Spunge");
		s.position = new Vector3(6, -2.5f, 0);
		TestScene.Step(1.5f);
		// Starting 2.5 under the surface, the spunge is pushed up to within 0.6 of the resting
		// level within 1.5 s.
		Assert.InRange(s.position.y, -0.6f, 0.6f);
		s.position = new Vector3(6, 3, 0);
		TestScene.Step(0.5f);
		Assert.True(s.position.y < 2.5f);
	}

	[Fact]
	public void SpungeCentreOfMassIsItsComChild()
	{
		TestScene.Load();
		Assert.Equal(new Vector2(0, -0.25f), TestScene.Get<Rigidbody2D>("Spunge").centerOfMass);
	}

	[Fact]
	public void ClickDropsABrickThatSplashesAndIsGoneAfter1_4s()
	{
		TestScene.Load();
		var at = TestScene.ScreenPoint(new Vector3(-5, 4, 0));
		Input.SetMouse(at, true);
		// One pressed frame drops a brick at the pointer. Its mass is five times its scaled area
		// x·y.
		Engine.Step();
		Input.SetMouse(at, false);
		var brick = GameObject.Find("Brick(Clone)");
		Near(new Vector3(-5, 4, 0), brick.transform.position);
		var s = brick.transform.localScale;
		Assert.Equal(s.x * s.y * 5, brick.GetComponent<Rigidbody2D>().mass, 4);
		float low = 0;
		// 75 frames is 1.25 s. The brick still exists then, and 0.2 s later it is gone, which
		// brackets a 1.4 s lifetime.
		for (int i = 0; i < 75; i++) {
			Engine.Step();
			low = System.Math.Min(low, SurfaceAt(-4.6f));
		}
		Assert.True(low < -0.02f, "lowest " + low);
		// These use Unity's object-to-bool conversion, which turns false once the object is
		// destroyed.
		Assert.True(brick);
		TestScene.Step(0.2f);
		Assert.False(brick);
	}

	[Fact]
	public void CameraFitsTheAspectAndTellsOfAScreenChange()
	{
		TestScene.Load();
		var cam = Camera.main;
		// Size and height change by the same 2.553, so the bottom edge stays at -3.35. The width
		// also stays the same: 2 × 7.661 × 16/9 and 2 × 10.214 × 4/3 are both about 27.24.
		Assert.Equal(7.661f, cam.orthographicSize, 3);
		Assert.Equal(4.311f, cam.transform.position.y, 3);
		float seen = 0;
		CameraManager.instance.onAspectRatioChanged += a => seen = a;
		Engine.Step();
		// A step with no resolution change raises no event.
		Assert.Equal(0, seen);
		Screen.SetResolution(1440, 1080, true);
		Engine.Step();
		Assert.Equal(4 / 3f, seen, 4);
		Assert.Equal(10.214f, cam.orthographicSize, 3);
		Assert.Equal(6.864f, cam.transform.position.y, 3);
	}

	[Fact]
	public void BackgroundTakesThe16By9And4By3Settings()
	{
		TestScene.Load();
		var bg = Find("Background");
		Near(new Vector3(0, 4.3f, 10), bg.position);
		Near(Vector3.one, bg.localScale);
		Screen.SetResolution(1440, 1080, true);
		Engine.Step();
		// At 4:3 the background moves down to y 3.5 and is scaled by 1.2.
		Near(new Vector3(0, 3.5f, 10), bg.position);
		Near(new Vector3(1.2f, 1.2f, 1), bg.localScale);
	}

	[Fact]
	public void AspectRatioOf1920x1080Is16By9()
	{
		TestScene.Load();
		Assert.Equal(new Vector2(16, 9), AspectRatio.GetCurrentAspectRatio());
	}

	[Fact]
	public void AimTargetSnapsToTheBeamThenDriftsBack()
	{
		TestScene.Load();
		var aim = Find("AimTarget");
		// Selects the beam directly, with no armory tap.
		BeamLazer.instance.PickupBeamLazer();
		var at = TestScene.ScreenPoint(new Vector3(3, 6, 0));
		Input.SetMouse(at, true);
		Engine.Step();
		Input.SetMouse(at, false);
		// The aim target stays where the beam pointed for 1.4 s, then drifts back, with its x
		// between 0.5 and 2.9 by 1.8 s.
		TestScene.Step(1.4f);
		Near(new Vector3(3, 6, 0), aim.position);
		TestScene.Step(0.4f);
		Assert.InRange(aim.position.x, 0.5f, 2.9f);
	}

	[Fact]
	public void EyesBlinkAndReopenAgainAndAgain()
	{
		TestScene.Load();
		var b = TestScene.Get<BlinkController>("Player/Eyes");
		for (int k = 0; k < 2; k++) {
			// Waits up to 200 frames for a blink, then checks the eyes reopen within 0.3 s. The
			// second pass shows the blinks keep coming.
			for (int n = 0; b.eyes.sprite != b.spriteClosed; n++) {
				Assert.True(n < 200);
				Engine.Step();
			}
			TestScene.Step(0.3f);
			Assert.Same(b.spriteOpen, b.eyes.sprite);
		}
	}

	[Fact]
	public void SpungeShipHoversFromARandomTimeKeptOnReenable()
	{
		TestScene.Load();
		var ship = GameObject.Find("SpungeShip");
		var anim = ship.GetComponent<Animator>();
		var t = anim.normalizedTime;
		Assert.Equal("Hover", anim.state);
		// A nonzero start time shows the hover began at a random point. Turning the ship off and
		// on keeps that point.
		Assert.NotEqual(0, t);
		ship.SetActive(false);
		ship.SetActive(true);
		Assert.Equal(t, anim.normalizedTime);
	}

	[Fact]
	public void TokenImageTakesItsSpritesPivot()
	{
		TestScene.Load();
		var token = TestScene.Get<Image>("Canvas/GameScreen/Token");
		// The pivot is given in pixels. 16/64 and 16/32 give the normalized (0.25, 0.5) checked on
		// a copy made after the sprite is set.
		token.sprite = new Sprite(new Rect(0, 0, 64, 32), new Vector2(16, 16));
		var copy = Object.Instantiate(token.gameObject);
		Assert.Equal(new Vector2(0.25f, 0.5f), copy.GetComponent<RectTransform>().pivot);
	}

	[Fact]
	public void SuckerShipFXEventMakesTheExplosionAndItsSound()
	{
		TestScene.Load();
		TestScene.Get<AE_FX>("SuckerShip").PlayFX();
		Near(new Vector3(-7, 6, 0), Find("Explosion(Clone)").position);
		var bang = TestScene.Sound("SuckerShipBang");
		Assert.True(bang.isPlaying);
		Near(new Vector3(-7, 6, 0), bang.transform.position);
	}

	[Fact]
	public void SpungeShipSoundEventBeepsWithoutPosition()
	{
		TestScene.Load();
		TestScene.Get<AE_PlaySound>("SpungeShip").PlaySound();
		var beep = TestScene.Sound("BombBeep");
		Assert.True(beep.isPlaying);
		// A spatial blend of 0 makes the beep fully 2D, ignoring where its source is.
		Assert.Equal(0, beep.spatialBlend);
	}

	[Fact]
	public void SuckerShipRewardEventLaunchesAPickup()
	{
		TestScene.Load();
		TestScene.Get<AE_RewardPickup>("SuckerShip").DropReward();
		var pickup = Find("Pickup(Clone)");
		Near(new Vector3(-7, 6, 0), pickup.position);
		Assert.Equal(5, pickup.GetComponent<Rigidbody2D>().velocity.y);
		Assert.True(GameObject.Find("PickupTip"));
		// Left alone, it falls out of view and is lost with its tip.
		TestScene.Step(3);
		Assert.False(GameObject.Find("Pickup(Clone)"));
		Assert.False(GameObject.Find("PickupTip"));
		Assert.Equal(0, GameData.playerTokens);
	}

	[Fact]
	public void CrateMessageEventBreaksItOpen()
	{
		TestScene.Load();
		var crate = GameObject.Find("Crate");
		crate.GetComponent<AE_SendMessage>().Message("BreakOpen");
		Assert.False(crate.activeSelf);
		Assert.True(TestScene.Sound("CrateBreak").isPlaying);
		Near(new Vector3(9, 7, 0), Find("Pickup(Clone)").position);
	}

	[Fact]
	public void PressedPickupGivesATokenAndAPressBesideItNothing()
	{
		TestScene.Load();
		GameObject.Find("Crate").GetComponent<AE_SendMessage>().Message("BreakOpen");
		Engine.Step();
		var pickup = Find("Pickup(Clone)");
		// A press two units beside the pickup gives nothing. A release frame follows, so the press
		// on the pickup starts fresh.
		Input.SetMouse(TestScene.ScreenPoint(pickup.position + new Vector3(2, 0, 0)), true);
		Engine.Step();
		Assert.True(pickup.gameObject);
		Assert.Equal(0, GameData.playerTokens);
		Input.SetMouse(Vector3.zero, false);
		Engine.Step();
		Input.SetMouse(TestScene.ScreenPoint(pickup.position), true);
		Engine.Step();
		Assert.False(pickup.gameObject);
		Assert.False(GameObject.Find("PickupTip"));
		Assert.True(TestScene.Sound("TokenPickup").isPlaying);
		Assert.Equal("1", TestScene.Get<Text>("Canvas/GameScreen/Token/Text").text);
	}

	[Fact]
	public void FXEventWithoutAPlaceDoesNothing()
	{
		TestScene.Load();
		var fx = TestScene.Get<AE_FX>("SuckerShip");
		fx.fxPos = null;
		fx.PlayFX();
		Assert.Null(GameObject.Find("Explosion(Clone)"));
	}

	[Fact]
	public void SelectingACharacterMovesTheBeamAndUsingItRecoloursTheScene()
	{
		TestScene.Load();
		var sel = CharacterSelection.instance;
		var colors = TestScene.Get<SpriteSceneColor>("WaterVolume").colors;
		GameData.SetCharacterUnlocked(10);
		HUDManager.instance.GoToScreen(HUDManager.Screen.Character);
		TestScene.Click("Canvas/CharacterScreen/Buttons/Next");
		// The selection starts at character 9, so one Next shows 10. That moves the beam's parent
		// and the background sprite right away.
		var c = sel.chars[10];
		Assert.True(c.prefab.activeSelf);
		Assert.False(sel.chars[9].prefab.activeSelf);
		Assert.Same(c.prefab.transform.Find("FiringPoint"), BeamLazer.instance.transform.parent);
		Assert.Same(c.background, TestScene.Get<SpriteRenderer>("Background").sprite);
		// Colours follow the stored background index, which only Use changes.
		Assert.Equal(colors[9], TestScene.Get<SpriteRenderer>("WaterVolume").color);
		TestScene.Click("Canvas/CharacterScreen/Buttons/Use");
		// The colours change only after Use followed by a restart. The selection is read again
		// from the instance afterwards and still holds character 10.
		GameManager.instance.Restart();
		Engine.Step();
		Assert.Equal(colors[10], TestScene.Get<SpriteRenderer>("WaterVolume").color);
		Assert.Equal(colors[10], TestScene.Get<ParticleSystem>("WaterBombFX").startColor);
		c = CharacterSelection.instance.chars[10];
		Assert.Same(c.background, TestScene.Get<SpriteRenderer>("Background").sprite);
		Assert.Same(c.prefab.transform.Find("FiringPoint"), BeamLazer.instance.transform.parent);
	}

	[Fact]
	public void CharacterPagingWrapsBothWaysAndReselectingKeepsTheCharacter()
	{
		TestScene.Load();
		var sel = CharacterSelection.instance;
		var hud = HUDManager.instance;
		hud.GoToScreen(HUDManager.Screen.Character);
		// Back leaves the character screen with character 9 kept.
		TestScene.Click("Canvas/CharacterScreen/Buttons/Back");
		Assert.True(sel.chars[9].prefab.activeSelf);
		hud.GoToScreen(HUDManager.Screen.Character);
		// With 14 characters, five Next clicks from 9 go 10, 11, 12, 13 and wrap to 0, even though
		// only 10 was unlocked. Prev from 0 wraps to 13.
		for (int i = 0; i < 5; i++) {
			TestScene.Click("Canvas/CharacterScreen/Buttons/Next");
		}
		Assert.True(sel.chars[0].prefab.activeSelf);
		TestScene.Click("Canvas/CharacterScreen/Buttons/Prev");
		Assert.True(sel.chars[13].prefab.activeSelf);
		Assert.False(sel.chars[0].prefab.activeSelf);
	}
}
