/*
 * Builds every scene object from code and wires their references directly, so nothing is looked up
 * at load time except by the scripts themselves. Build creates the world objects, then BuildCanvas
 * adds the UI screens. The helpers Root, Child, Sprite, Target, Label, Image and Button compose
 * objects. Root records each top-level object in the shared roots list, which Build resets at its
 * start, so the helpers can only be used while Build runs. Templates sit under an inactive
 * "Prefabs" holder that is never a root, so they are copied by the spawners but never run
 * themselves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene in its plainest form: every object that the scripts find or reference, with
/// blank placeholder art and sound. Roots are built inactive, wired, then activated in order, the
/// GameManager first so that the save is loaded before any other Awake reads it.
/// </summary>
public static class MainScene
{
	/// <summary>
	/// The name Program registers this builder under and then loads.
	/// </summary>
	public const string sceneName = "Main";
	/// <summary>
	/// The beam hits what is on this layer: ships, sponges, the crate and the armory's slots.
	/// </summary>
	public const int targetLayer = 8;

	/// <summary>
	/// Top-level objects in creation order; Build's final loop activates them in this order, so
	/// moving a Root call changes when that object's components wake.
	/// </summary>
	static List<GameObject> roots;

	public static void Build()
	{
		roots = new List<GameObject>();
		// Not made through Root, so it never enters roots and stays inactive, keeping every
		// template beneath it dormant.
		var prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		var gameManager = Root("GameManager").AddComponent<GameManager>();

		var audio = Root("Audio");
		// The first enum value is skipped, so effects has one entry fewer than there are values:
		// value i lands in slot i - 1, each with a single clip named after the value.
		var types = (AudioManager.SoundType[])System.Enum.GetValues(typeof(AudioManager.SoundType));
		var effects = new SoundEffect[types.Length - 1];
		for (int i = 1; i < types.Length; i++) {
			effects[i - 1] = new SoundEffect { type = types[i], clips = new[] { Sound(types[i].ToString()) } };
		}
		audio.AddComponent<AudioManager>().soundEffects = effects;
		audio.AddComponent<AudioSourcePool>();

		var fxManager = Root("FXManager").AddComponent<FXManager>();
		// One slot per FXType; slot 0 (None) is left null, which CreateFX treats as no effect.
		fxManager.effects = new GameObject[4];
		for (int i = 1; i < fxManager.effects.Length; i++) {
			fxManager.effects[i] = Sprite(prefabs.transform, ((FXManager.FXType)i).ToString()).gameObject;
		}

		var pickup = Sprite(prefabs.transform, "Pickup").gameObject;
		pickup.AddComponent<Rigidbody2D>();
		// The collider lets GameManager's pointer overlap test find a dropped pickup and collect
		// it.
		pickup.AddComponent<BoxCollider2D>();
		pickup.AddComponent<Pickup>();
		Root("PickupSpawner").AddComponent<PickupSpawner>().pickup = pickup;
		Root("TimeScaleController").AddComponent<TimeScaleController>();
		Root("WaveManager").AddComponent<WaveManager>();

		var cam = Root("Main Camera");
		// The tag makes this Camera.main, which GameManager and Program use to convert between
		// screen and world points.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographic = true;
		cam.AddComponent<CameraManager>();

		var waterMesh = Child(prefabs.transform, "WaterMesh");
		waterMesh.AddComponent<MeshFilter>();
		waterMesh.AddComponent<MeshRenderer>();
		var water = Root("Water").AddComponent<Water>();
		water.mat = new Material();
		water.watermesh = waterMesh;
		// The surface spans x from -14 to 14 at y 0; the volume below uses the same 28 width as
		// its x scale.
		water.Left = -14;
		water.Width = 28;
		water.Top = 0;
		// The tank reaches down from the surface: Water takes its bottom from this y scale.
		var volume = Root("WaterVolume");
		volume.transform.localScale = new Vector3(28, -3.35f, 1);
		volume.AddComponent<WaterVolume>();
		volume.AddComponent<SpriteRenderer>().sprite = Art();
		volume.AddComponent<SpriteSceneColor>().colors = SceneColors();

		var player = Root("Player");
		player.transform.position = new Vector3(0, 1, 0);
		gameManager.playerLookat = player.AddComponent<PlayerLookAt>();
		player.AddComponent<FiringRecoil>();
		var selection = player.AddComponent<CharacterSelection>();
		// One character per TrackedCharacter value, each named by its product id and left
		// inactive, with a firing point one unit up in its own space.
		selection.chars = new CharacterInfo[(int)TrackedCharacter.Count];
		for (int i = 0; i < selection.chars.Length; i++) {
			var character = Sprite(player.transform, GameData.GetCharacterProductId(i)).gameObject;
			character.SetActive(false);
			var firingPoint = Child(character.transform, "FiringPoint").transform;
			firingPoint.localPosition = new Vector3(0, 1, 0);
			character.AddComponent<Player>().projectileFiringPoint = firingPoint;
			selection.chars[i] = new CharacterInfo { name = character.name, prefab = character, background = Art() };
		}
		var eyes = Sprite(player.transform, "Eyes");
		eyes.gameObject.AddComponent<EyeController>();
		var blink = eyes.gameObject.AddComponent<BlinkController>();
		blink.eyes = eyes;
		blink.spriteOpen = Art();
		blink.spriteClosed = Art();

		var background = Sprite(null, "Background");
		background.gameObject.AddComponent<BackgroundSelection>().bgRenderer = background;
		// Two layouts, one per aspect; only the 4:3 one sets a scale.
		background.gameObject.AddComponent<AspectTransformOffset>().settings = new[] {
			new AspectTransformSettings { aspect = CameraManager.Aspect.FourThree, offset = new Vector3(0, 3.5f, 10), scale = new Vector3(1.2f, 1.2f, 1) },
			new AspectTransformSettings { aspect = CameraManager.Aspect.SixteenNine, offset = new Vector3(0, 4.3f, 10) },
		};

		Root("BeamSmoke").AddComponent<ParticleSystem>();
		var beam = Root("BeamLazer");
		beam.AddComponent<AudioSource>();
		var beamLazer = beam.AddComponent<BeamLazer>();
		// With targetLayer 8 the mask is 256, so the beam's ray hits only objects that Target
		// placed on that layer.
		beamLazer.targetMask = 1 << targetLayer;
		beamLazer.attachment = Child(beam.transform, "Attachment");
		// The attachment and the beam line start hidden; the line has two vertices, its start and
		// its end.
		beamLazer.attachment.SetActive(false);
		beamLazer.beamRenderer = Child(beam.transform, "Beam").AddComponent<LineRenderer>();
		beamLazer.beamRenderer.SetVertexCount(2);
		beamLazer.beamRenderer.gameObject.SetActive(false);
		beamLazer.beamStartFX = Child(beam.transform, "BeamStart");
		beamLazer.beamEndFX = Child(beam.transform, "BeamEnd");
		beamLazer.startClip = Sound("BeamStart");
		beamLazer.loopClip = Sound("BeamLoop");
		beamLazer.endClip = Sound("BeamEnd");

		var noTarget = Root("NoTarget");
		noTarget.transform.position = new Vector3(0, 5, 0);
		Sprite(null, "AimTarget").gameObject.AddComponent<AimTarget>().noTarget = noTarget.transform;

		var waterBombFX = Root("WaterBombFX");
		waterBombFX.AddComponent<ParticleSystem>();
		waterBombFX.AddComponent<ParticleSceneColor>().colors = SceneColors();
		gameManager.waterBombFX = waterBombFX;

		var bombFade = Sprite(null, "BombFade").gameObject;
		bombFade.AddComponent<Animator>();
		bombFade.AddComponent<AudioSource>().clip = Sound("BombAlert");

		var bomb = Sprite(prefabs.transform, "Bomb");
		var bombScript = bomb.gameObject.AddComponent<Bomb>();
		bombScript.bombSprite = bomb;
		bombScript.lightSprite = Sprite(bomb.transform, "Light");
		bombScript.mySource = bomb.gameObject.AddComponent<AudioSource>();
		// Drag keeps a dropped bomb in view until it goes off just under the surface.
		bomb.gameObject.AddComponent<Rigidbody2D>().drag = 3;
		// An 0.8 square collider, which is what a press must land inside to grab the bomb.
		bomb.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
		bomb.gameObject.AddComponent<Animator>();
		Child(bomb.transform, "Trail").AddComponent<TrailRenderer>();

		var ship = Target(Sprite(null, "SpungeShip").gameObject, new Vector3(0, 9, 0), new Vector2(6, 1.5f));
		var spungeShip = ship.AddComponent<SpungeShip>();
		ship.AddComponent<Animator>();
		ship.AddComponent<AnimationTimeOffset>().stateName = "Hover";
		ship.AddComponent<AE_PlaySound>().sound = AudioManager.SoundType.BombBeep;
		spungeShip.dropTubeAnimators = new Animator[3];
		var spawnPoints = new Transform[3];
		// Three tubes at local x -2, 0 and 2 (2 * i - 2 for i = 0, 1, 2), one unit below the ship.
		// Animator i and spawn point i belong to the same tube, since SpawnImmediate picks the
		// point by tube index.
		for (int i = 0; i < spawnPoints.Length; i++) {
			spawnPoints[i] = Child(ship.transform, "DropTube" + i).transform;
			spawnPoints[i].localPosition = new Vector3(2 * i - 2, -1, 0);
			spungeShip.dropTubeAnimators[i] = spawnPoints[i].gameObject.AddComponent<Animator>();
		}
		// The spawner is a child of the ship, so its pooled bombs end up under the ship too, which
		// is where Program looks for an active bomb.
		var spawner = Child(ship.transform, "BombSpawner").AddComponent<ObjectSpawner>();
		spawner.prefab = bomb.gameObject;
		spawner.spawnPoints = spawnPoints;
		ship.AddComponent<AE_SpawnObject>().spawner = spawner;

		// Sits where Program holds the beam, at (-7, 6).
		var sucker = Target(Sprite(null, "SuckerShip").gameObject, new Vector3(-7, 6, 0), new Vector2(2, 1));
		sucker.AddComponent<SuckerShip>();
		var fx = sucker.AddComponent<AE_FX>();
		fx.fxType = FXManager.FXType.Explosion;
		fx.soundType = AudioManager.SoundType.SuckerShipBang;
		fx.fxPos = sucker.transform;
		sucker.AddComponent<AE_RewardPickup>().position = sucker.transform;

		var sponge = Target(Sprite(null, "Spunge").gameObject, new Vector3(6, 0, 0), Vector2.one);
		// Tagged as well as named, so it can be found either way.
		sponge.tag = "Spunge";
		sponge.AddComponent<Rigidbody2D>().drag = 2;
		sponge.AddComponent<Spunge>().capacity = 4;
		sponge.AddComponent<Bouyancy>().bouyancyRate = 20;
		var com = Child(sponge.transform, "CenterOfMass").transform;
		// A quarter unit below the middle, so the sponge floats bottom-heavy.
		com.localPosition = new Vector3(0, -0.25f, 0);
		sponge.AddComponent<CenterOfMass2D>().com = com;

		var crate = Target(Sprite(null, "Crate").gameObject, new Vector3(9, 7, 0), Vector2.one);
		crate.AddComponent<CratePickup>();
		crate.AddComponent<AE_SendMessage>();

		var brick = Sprite(prefabs.transform, "Brick").gameObject;
		brick.AddComponent<Rigidbody2D>();
		brick.AddComponent<BoxCollider2D>();
		Root("Clickspawn").AddComponent<Clickspawn>().Brick = brick;

		BuildCanvas();

		// Activation order follows roots; only now do the objects' Awake methods run.
		foreach (var root in roots) {
			root.SetActive(true);
		}
	}

	static void BuildCanvas()
	{
		var canvas = Root("Canvas");
		// Sized to the 1920 by 1080 resolution Program sets.
		canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
		var hud = canvas.AddComponent<HUDManager>();

		var game = Child(canvas.transform, "GameScreen");
		var gameScreen = game.AddComponent<GameScreen>();
		foreach (var tip in new[] { "PickupTip", "BombTip" }) {
			// Each tip gets a RectTransform root; Program only checks whether a tip object is
			// still found.
			Child(Child(game.transform, tip).transform, "Root").AddComponent<RectTransform>();
		}
		var token = Image(game.transform, "Token");
		token.sprite = Art();
		token.gameObject.AddComponent<RectTransform>();
		token.gameObject.AddComponent<ImageUseSpriteRectPivot>();
		Label(token.transform, "Text");
		Button(game.transform, "PauseButton");
		var waterAd = Child(game.transform, "WaterAd");
		Button(waterAd.transform, "Button");
		// Hidden until offered; Program taps its button the first time it finds it.
		waterAd.SetActive(false);
		gameScreen.scoreLabel = Label(game.transform, "Score");
		gameScreen.multiplierLabel = Label(game.transform, "Multiplier");
		gameScreen.waterLabel = Label(game.transform, "Water");
		gameScreen.pointsLabel = Label(game.transform, "Points");
		gameScreen.spungeScoreAnimator = Child(game.transform, "SpungeScore").AddComponent<Animator>();
		gameScreen.waterLevelImage = Image(game.transform, "WaterLevel");
		gameScreen.levelLabel = Label(game.transform, "Level");
		gameScreen.xpLabel = Label(game.transform, "XP");
		gameScreen.xpProgressbar = Image(game.transform, "XPBar");

		// The slots also stand in the world, at the bottom of the view, where a press on them
		// meets the beam's ray.
		var armory = Child(game.transform, "Armory");
		armory.AddComponent<Armory>();
		var glows = Child(armory.transform, "SlotGlows");
		// Slot i stands at x = 1.5 * i - 12 in the world, so -12, -10.5, -9 and -7.5, with its
		// timer and glow hidden and a count label.
		for (int i = 0; i < 4; i++) {
			var slot = Button(armory.transform, "Slot" + i).gameObject;
			Target(slot, new Vector3(1.5f * i - 12, -2.5f, 0), Vector2.one);
			Image(slot.transform, "Timer").gameObject.SetActive(false);
			Label(slot.transform, "Count");
			Child(glows.transform, "Glow" + i).SetActive(false);
		}

		var over = Child(canvas.transform, "GameOverScreen");
		over.AddComponent<Animator>();
		over.AddComponent<GameOverScreen>();
		var scoreRoot = Child(over.transform, "ScoreRoot").transform;
		// Two panels, score and wave, each with a value label, a best label and a NewBest marker.
		foreach (var bg in new[] { new[] { "ScoreBG", "Score", "TopScore" }, new[] { "WaveBG", "Text", "TopText" } }) {
			var bgRoot = Child(scoreRoot, bg[0]).transform;
			Label(bgRoot, bg[1]);
			Label(bgRoot, bg[2]);
			Child(bgRoot, "NewBest");
		}
		Label(Child(scoreRoot, "Token").transform, "Text");
		var present = Child(over.transform, "PresentDisplay");
		present.AddComponent<Animator>();
		Label(present.transform, "PresentTextReward");
		Button(over.transform, "RestartButton");
		Button(over.transform, "SettingsButton");
		var buttonBG = Child(over.transform, "ButtonBG").transform;
		// The Ad, Prize and Present roots share one layout: a glow, and a button carrying an image
		// and a text.
		foreach (var name in new[] { "Ad", "Prize", "Present" }) {
			var root = Child(buttonBG, name + "ButtonRoot").transform;
			Image(root, name + "ButtonGlow");
			var button = Button(root, name + "Button").transform;
			Image(button, "Image");
			Label(button, "Text");
		}
		Image(buttonBG.Find("PresentButtonRoot"), "Button2Border");
		var leaderboard = Button(over.transform, "LeaderboardButton").transform;
		Child(leaderboard, "GPGLeaderboard");
		Child(leaderboard, "GPGSignIn");
		Image(leaderboard, "Image");

		var characters = Child(canvas.transform, "CharacterScreen");
		characters.AddComponent<CharacterScreen>();
		var buttons = Child(characters.transform, "Buttons").transform;
		foreach (var name in new[] { "Next", "Prev", "Back", "Buy", "Use" }) {
			Button(buttons, name);
		}
		Label(buttons.Find("Buy"), "Price");
		Label(characters.transform, "Text");
		Label(Child(characters.transform, "TransactionStatus").transform, "Text");
		Child(characters.transform, "PurchaseNote");

		var credits = Child(canvas.transform, "CreditsScreen");
		credits.AddComponent<CreditsScreen>();
		Button(credits.transform, "Back");

		var start = Child(canvas.transform, "StartScreen");
		// Listeners are added here only for buttons whose target is known at build time; the
		// others are left for their screen scripts to handle.
		Button(start.transform, "Play").onClick.AddListener(() => GameManager.instance.StartGame());
		Button(start.transform, "Characters").onClick.AddListener(() => hud.GoToScreen(HUDManager.Screen.Character));

		var settings = Child(canvas.transform, "SettingsScreen");
		Button(settings.transform, "Sound").onClick.AddListener(() => AudioManager.instance.EnableSound(!AudioManager.instance.IsSoundEnabled()));
		Button(settings.transform, "Credits").onClick.AddListener(() => hud.GoToScreen(HUDManager.Screen.Credits));
		// Settings and prize screens always return to game over.
		Button(settings.transform, "Back").onClick.AddListener(() => hud.GoToScreen(HUDManager.Screen.GameOver));

		var prize = Child(canvas.transform, "PrizeScreen");
		prize.AddComponent<PrizeScreen>();
		Label(prize.transform, "Text");
		Button(prize.transform, "Back").onClick.AddListener(() => hud.GoToScreen(HUDManager.Screen.GameOver));

		var paused = Child(canvas.transform, "PausedScreen");
		Button(paused.transform, "Resume").onClick.AddListener(() => GameManager.instance.ResumeGame());

		// The order must match the Screen enum, because GoToScreen activates screens[i] by the
		// enum's integer value.
		hud.screens = new[] { start, game, over, settings, prize, paused, characters, credits };
		foreach (var screen in hud.screens) {
			// Only the start screen begins active, matching the default currentScreen of Start;
			// GoToScreen returns early for the current screen, so the matching state has to be set
			// here.
			screen.SetActive(screen == start);
		}
	}

	static GameObject Root(string name)
	{
		var go = new GameObject(name);
		// Inactive until Build's final loop, so no component wakes before wiring is done.
		go.SetActive(false);
		roots.Add(go);
		return go;
	}

	static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		// Children are not recorded in roots; they follow their parent's active state.
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// A sprite object; without a parent it is a new root.
	/// </summary>
	static SpriteRenderer Sprite(Transform parent, string name)
	{
		// A null parent makes the sprite a new root, which is why the world targets and
		// backgrounds are passed null.
		var sprite = (parent ? Child(parent, name) : Root(name)).AddComponent<SpriteRenderer>();
		sprite.sprite = Art();
		return sprite;
	}

	static GameObject Target(GameObject go, Vector3 position, Vector2 size)
	{
		// Puts the object on the beam's layer at a world position with a box collider of the given
		// size.
		go.layer = targetLayer;
		go.transform.position = position;
		go.AddComponent<BoxCollider2D>().size = size;
		return go;
	}

	static Text Label(Transform parent, string name)
	{
		return Child(parent, name).AddComponent<Text>();
	}

	static Image Image(Transform parent, string name)
	{
		return Child(parent, name).AddComponent<Image>();
	}

	static Button Button(Transform parent, string name)
	{
		var image = Image(parent, name);
		// The button sits on an Image object, so it has a graphic of its own.
		return image.gameObject.AddComponent<Button>();
	}

	static Color[] SceneColors()
	{
		var colors = new Color[(int)TrackedCharacter.Count];
		for (int i = 0; i < colors.Length; i++) {
			// With a count of 4, entry 0 is (0, 0.5, 1) and entry 3 is (0.75, 0.5, 0.25): red
			// rises and blue falls with the background index.
			colors[i] = new Color(i / (float)colors.Length, 0.5f, 1f - i / (float)colors.Length);
		}
		return colors;
	}

	/// <summary>
	/// Blank placeholder art.
	/// </summary>
	static Sprite Art()
	{
		return new Sprite(new Rect(0, 0, 64, 64), new Vector2(32, 32));
	}

	/// <summary>
	/// Blank placeholder sound.
	/// </summary>
	static AudioClip Sound(string name)
	{
		return new AudioClip(name, 0.5f);
	}
}
