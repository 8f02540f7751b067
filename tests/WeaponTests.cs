/*
 * Drives the armory slots, the beam weapon and the bomb through the scene that TestScene.Load
 * builds, using only button clicks, pointer or touch input and engine steps. The tests then read
 * counts, timers, time scale, water level, score and sound state back from the scene. Frames steps
 * an exact number of frames, while TestScene.Step turns seconds into 1/60 s frames, so Step(4) is
 * about 240 frames.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeaponTests
{
	/// <summary>
	/// Slot paths are built by appending the index, so A + 2 is "Canvas/GameScreen/Armory/Slot2"
	/// and its label is that path plus "/Count".
	/// </summary>
	const string A = "Canvas/GameScreen/Armory/Slot";

	static Button Slot(int i) => TestScene.Get<Button>(A + i);
	static string Count(int i) => TestScene.Get<Text>(A + i + "/Count").text;
	/// <summary>
	/// Unlike TestScene.Sound, which returns the first source holding the clip, this is true only
	/// when some pool source with that clip is playing right now.
	/// </summary>
	static bool Played(string clip) => TestScene.Sounds.Any(s => s.clip?.name == clip && s.isPlaying);
	static void Frames(int n) { for (; n > 0; n--) Engine.Step(); }
	/// <summary>
	/// Takes a world point and turns it into screen pixels through the main camera. The pointer
	/// stays pressed unless held is false.
	/// </summary>
	static void Mouse(Vector3 world, bool held = true) => Input.SetMouse(TestScene.ScreenPoint(world), held);

	[Fact]
	public void ArmoryTapsConsumeStockAndRunEachPowerup()
	{
		TestScene.Load();
		// Lowers the tank first, so the assert after four seconds can show the water rising back
		// to 60.
		WaterVolume.instance.LoseWater(50, 1000);
		TestScene.Step(0.1f);
		for (int i = 0; i < 4; i++) {
			// Each slot starts with a stock of 3. A tap takes one from the stock and locks the
			// slot until its powerup ends.
			Assert.Equal("3", Count(i));
			TestScene.Click(A + i);
			Assert.Equal("2", Count(i));
			Assert.False(Slot(i).interactable);
		}
		Assert.Equal(GameManager.Weapon.BeamLazer, GameManager.instance.currentWeapon);
		Assert.True(TestScene.Get<Image>(A + "1/Timer").gameObject.activeSelf);
		Assert.Equal(0.5f, Time.timeScale);
		// After four seconds slot 3 is usable again, so its powerup lasts less than four seconds.
		TestScene.Step(4);
		Assert.Equal(60f, WaterVolume.remainingWater);
		Assert.True(Slot(3).interactable);
	}

	[Fact]
	public void PowerupTimersRunInRealTimeAndFreeASlotOnlyWithStockLeft()
	{
		TestScene.Load();
		// Slot 2 is tapped first so that time is slowed while slot 1's timer runs, and the timer
		// is checked against real seconds.
		TestScene.Click(A + 2);
		TestScene.Click(A + 1);
		TestScene.Step(5);
		// Half the fill after 5 s means a timer of about 10 s. Step(4.9) then reaches 9.9 s with
		// the slot still locked, and Step(0.2) passes 10.1 s.
		Assert.Equal(0.5f, TestScene.Get<Image>(A + "1/Timer").fillAmount, 0.01f);
		TestScene.Step(4.9f);
		Assert.False(Slot(1).interactable);
		TestScene.Step(0.2f);
		Assert.True(Slot(1).interactable);
		Assert.False(TimeScaleController.instance.timescaling);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Played("TimeUp"));
		// Three taps use up the whole stock of 3. Each 1.6 s wait must outlast slot 3's timer, or
		// the next Click fails its interactable assert.
		for (int i = 0; i < 3; i++) {
			TestScene.Click(A + 3);
			TestScene.Step(1.6f);
		}
		Assert.Equal("0", Count(3));
		Assert.False(Slot(3).interactable);
		Assert.False(TestScene.Get<Image>(A + "3/Timer").gameObject.activeSelf);
	}

	[Fact]
	public void BeamFiresAtThePointerDamagesAndExpiresToTheCannon()
	{
		TestScene.Load();
		TestScene.Click(A + 0);
		var beam = BeamLazer.instance;
		var src = beam.GetComponent<AudioSource>();
		var ship = TestScene.Get<SuckerShip>("SuckerShip");
		var player = GameObject.Find("Player").transform;
		Mouse(ship.transform.position);
		// One frame with the pointer on the ship turns the beam on, puts its start on the ship and
		// takes the first point of damage at once.
		Engine.Step();
		Assert.True(beam.beamRenderer.gameObject.activeSelf);
		Assert.True(Vector3.Distance(ship.transform.position, beam.beamRenderer.GetPosition(0)) < 0.01f);
		Assert.Equal(4, ship.health);
		Assert.Equal("BeamStart", src.clip.name);
		Assert.True(TestScene.Get<Transform>("Player/Eyes").localPosition.x < 0);
		Assert.True((player.rotation * Vector3.up).x < 0);
		Assert.True(player.position.x > 0);
		// The next hit lands ten frames after the first: it has not landed after 8 frames and has
		// landed after 10.
		Frames(8);
		Assert.Equal(4, ship.health);
		Frames(2);
		Assert.Equal(3, ship.health);
		TestScene.Step(0.5f);
		Assert.Equal("BeamLoop", src.clip.name);
		// Dragging a pointer that is already held onto a slot keeps the beam firing. Only a fresh
		// press on a slot is ignored.
		Mouse(Slot(1).transform.position);
		Engine.Step();
		Assert.True(beam.beamRenderer.gameObject.activeSelf);
		Mouse(ship.transform.position, false);
		Engine.Step();
		Assert.False(beam.beamRenderer.gameObject.activeSelf);
		Assert.Equal("BeamEnd", src.clip.name);
		// Thirty seconds is long enough for the beam to run out, so the weapon goes back to the
		// cannon.
		TestScene.Step(30);
		Assert.Equal(GameManager.Weapon.Cannon, GameManager.instance.currentWeapon);
		Assert.False(beam.attachment.activeSelf);
	}

	[Fact]
	public void BeamTouchHitsEachTargetKindButAFreshPressOnASlotDoesNotFire()
	{
		TestScene.Load();
		TestScene.Click(A + 0);
		var beam = BeamLazer.instance;
		var ship = TestScene.Get<SpungeShip>("SpungeShip");
		var slot = TestScene.ScreenPoint(Slot(1).transform.position);
		// A mouse press on a slot, and later a touch beginning there, both leave the beam off. The
		// release frame in between keeps the two presses apart.
		Input.SetMouse(slot, true);
		Engine.Step();
		Assert.False(beam.beamRenderer.gameObject.activeSelf);
		Input.SetMouse(slot, false);
		Engine.Step();
		Input.SetTouches(new Touch { position = slot, phase = TouchPhase.Began });
		Engine.Step();
		Assert.False(beam.beamRenderer.gameObject.activeSelf);
		Input.SetTouches(new Touch { position = TestScene.ScreenPoint(ship.transform.position), phase = TouchPhase.Began });
		Engine.Step();
		Assert.Equal(19, ship.health);
		var player = GameObject.Find("Player").transform;
		Assert.NotEqual(1f, player.position.y);
		var sponge = GameObject.Find("Spunge");
		// A moving touch held on the sponge, and then on the crate, for ten frames takes each one
		// out. The crate leaves a pickup behind.
		Input.SetTouches(new Touch { position = TestScene.ScreenPoint(sponge.transform.position), phase = TouchPhase.Moved });
		Frames(10);
		Assert.False(sponge.activeSelf);
		var crate = GameObject.Find("Crate");
		Input.SetTouches(new Touch { position = TestScene.ScreenPoint(crate.transform.position), phase = TouchPhase.Moved });
		Frames(10);
		Assert.False(crate.activeSelf);
		Assert.NotNull(GameObject.Find("Pickup(Clone)"));
		Input.SetTouches(new Touch { position = TestScene.ScreenPoint(crate.transform.position), phase = TouchPhase.Ended });
		Engine.Step();
		Assert.False(beam.beamRenderer.gameObject.activeSelf);
	}

	/// <summary>
	/// Makes SpungeShip spawn a bomb and returns its last Bomb child, taken here as the bomb just
	/// dropped.
	/// </summary>
	static Bomb Drop()
	{
		var ship = GameObject.Find("SpungeShip");
		ship.GetComponent<AE_SpawnObject>().Spawn();
		return ship.GetComponentsInChildren<Bomb>().Last();
	}

	[Fact]
	public void BombDropsWarnsAndExplodesIntoTheTank()
	{
		TestScene.Load();
		var bomb = Drop();
		var fade = GameObject.Find("BombFade");
		Assert.Equal("Alert", fade.GetComponent<Animator>().trigger);
		Assert.True(fade.GetComponent<AudioSource>().isPlaying);
		Assert.True(TestScene.Get<Transform>("Canvas/GameScreen/BombTip").gameObject.activeSelf);
		Assert.Equal(0.5f, Time.timeScale);
		var sponge = TestScene.Get<Spunge>("Spunge");
		while (!bomb.dead) Engine.Step();
		// The step after the bomb dies is needed before the explosion results can be read.
		Engine.Step();
		Assert.True(bomb.transform.position.y < 0);
		// The explosion costs 25 points here, and after two seconds the tank is down from 100 to
		// 75.
		Assert.Equal("-25", TestScene.Get<Text>("Canvas/GameScreen/Points").text);
		Assert.Equal(1f, Time.timeScale);
		var fx = GameManager.instance.waterBombFX;
		Assert.Equal(75, fx.GetComponent<ParticleSystem>().maxParticles);
		Assert.Equal(bomb.transform.position.x, fx.transform.position.x);
		Assert.True(sponge.rBody.velocity.x > 1);
		Assert.Equal(5f, sponge.rBody.mass);
		TestScene.Step(2);
		Assert.Equal(75f, WaterVolume.remainingWater);
	}

	[Fact]
	public void BombsCycleTubesAndScoreWhenGoneUnexploded()
	{
		TestScene.Load();
		var spawner = GameObject.Find("SpungeShip").GetComponentInChildren<ObjectSpawner>();
		// Four drops land at x -2, 0, 2 and back at -2, so the tubes take turns and wrap after
		// three.
		var bombs = new[] { -2f, 0, 2, -2 }.Select(x => { var b = Drop(); Assert.Equal(x, b.transform.position.x); return b; }).ToArray();
		var away = new Vector3(30, 5, 0);
		// A point such as (30, 5) counts as out of view. The first bomb is moved a step before the
		// other three.
		bombs[0].transform.position = away;
		Engine.Step();
		foreach (var b in bombs.Skip(1)) b.transform.position = away;
		Engine.Step();
		// The three later bombs score 25 each, 75 in all, at once. The first is still counted
		// active until the three-second wait, which brings the score to 100.
		Assert.Equal(1, spawner.activeObjects);
		Assert.Equal(75, GameData.GetScore());
		Assert.Equal(1f, Time.timeScale);
		Assert.False(TestScene.Get<Transform>("Canvas/GameScreen/BombTip").gameObject.activeSelf);
		TestScene.Step(3);
		Assert.False(bombs[0].gameObject.activeSelf);
		Assert.Equal(0, spawner.activeObjects);
		Assert.Equal(100, GameData.GetScore());
	}

	[Fact]
	public void HeldBombStaysPutAndLosesWaterByHeight()
	{
		TestScene.Load();
		var bomb = Drop();
		bomb.gameObject.SendMessage("OnGrabbed");
		Assert.Equal(bomb.transform, EyeController.instance.target);
		// While held, the bomb stays at this height. It costs 12.5 water, half of the 25 that a
		// bomb exploding at the tank costs.
		bomb.transform.position = new Vector3(0, 6.5f, 0);
		TestScene.Step(6.1f);
		Assert.Equal(6.5f, bomb.transform.position.y);
		Assert.Equal("-12", TestScene.Get<Text>("Canvas/GameScreen/Points").text);
		TestScene.Step(1);
		Assert.Equal(87.5f, WaterVolume.remainingWater);
		// Once released, the bomb falls again, ending below y 6 within half a second.
		bomb.gameObject.SendMessage("OnReleased");
		TestScene.Step(0.5f);
		Assert.True(bomb.transform.position.y < 6);
	}

	[Fact]
	public void PressedBombIsDraggedAndFlickedOutOfViewForPointsWithoutFiringTheBeam()
	{
		TestScene.Load();
		TestScene.Click(A + 0);
		var bomb = Drop();
		Mouse(bomb.transform.position);
		Engine.Step();
		// Dragging from a press on the bomb holds it at the pointer and keeps the selected beam
		// off.
		Mouse(new Vector3(0, 4, 0));
		Engine.Step();
		Assert.True(bomb.held);
		Assert.False(BeamLazer.instance.beamOn);
		Assert.Equal(new Vector3(0, 4, 0), bomb.transform.position);
		Mouse(new Vector3(2, 4, 0));
		Engine.Step();
		// Moving two units in the frame before release flicks the bomb out of view. That is worth
		// 25 points and takes no water.
		Mouse(new Vector3(2, 4, 0), false);
		Engine.Step();
		Assert.False(bomb.held);
		Assert.True(Played("Flick"));
		TestScene.Step(0.5f);
		Assert.False(bomb.gameObject.activeSelf);
		Assert.Equal(25, GameData.GetScore());
		Assert.True(GameData.GetBombTipShown());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(100f, WaterVolume.remainingWater);

		// After LoseWater(100, 1000) a press no longer grabs the next bomb, and its body stays
		// non-kinematic.
		WaterVolume.instance.LoseWater(100, 1000);
		TestScene.Step(0.2f);
		bomb = Drop();
		Mouse(bomb.transform.position);
		Engine.Step();
		Assert.False(bomb.held);
		Assert.False(bomb.rBody.isKinematic);
	}
}
