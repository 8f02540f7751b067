using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part and no more. It loads the game's scene on the engine
/// stand-in, steps frames with a little scripted input and prints what happens: each screen as it
/// is shown, each tap, and the score, water and wave each second of the round.
/// </summary>
static class Program
{
	const int FPS = 60;
	const string Start = "Canvas/StartScreen/", Characters = "Canvas/CharacterScreen/", Settings = "Canvas/SettingsScreen/";
	const string Over = "Canvas/GameOverScreen/ButtonBG/";
	static int frame;
	static HUDManager.Screen shown;
	static bool adTaken;
	static Bomb grabbed;

	static void Main()
	{
		// A new device folder each run, so every run starts as a first game with full power-up stock.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("water-tank-").FullName;
		Screen.SetResolution(1920, 1080, true);
		SceneManager.RegisterScene(MainScene.sceneName, MainScene.Build);
		SceneManager.LoadScene(MainScene.sceneName);
		shown = HUDManager.instance.currentScreen;
		Console.WriteLine("screen " + shown);

		// Before the round: the characters, a purchase that the store refuses, and back to Play.
		Taps(Start + "Characters", Characters + "Buttons/Next", Characters + "Buttons/Buy");
		Console.WriteLine("  store: " + Text(Characters + "TransactionStatus/Text"));
		Taps(Characters + "Buttons/Prev", Characters + "Buttons/Use", Start + "Play");

		int round = frame;
		while (frame - round < FPS * 90 && !(GameManager.gameOver && shown == HUDManager.Screen.GameOver)) {
			Play(frame - round);
			Step();
			if ((frame - round) % FPS == 0) {
				Print(frame - round);
			}
		}
		Print(frame - round);
		Console.WriteLine(GameManager.gameOver ? "Game over." : "Frame limit reached.");

		// After the round: the first present's 100 tokens win a prize; then the settings, the sound
		// turned off, the credits and back.
		Taps(Over + "PresentButtonRoot/PresentButton");
		Console.WriteLine("  tokens " + GameData.playerTokens + ", prize button: " + Text(Over + "PrizeButtonRoot/PrizeButton/Text"));
		Taps(Over + "PrizeButtonRoot/PrizeButton");
		Console.WriteLine("  " + Text("Canvas/PrizeScreen/Text") + ", tokens " + GameData.playerTokens);
		Taps("Canvas/PrizeScreen/Back");
		Console.WriteLine("  prize button: " + Text(Over + "PrizeButtonRoot/PrizeButton/Text"));
		Taps("Canvas/GameOverScreen/SettingsButton", Settings + "Sound");
		Console.WriteLine("  sound on: " + AudioManager.instance.IsSoundEnabled());
		Taps(Settings + "Credits", "Canvas/CreditsScreen/Back", Settings + "Back");
		Directory.Delete(Application.persistentDataPath, true);
	}

	/// <summary>
	/// The scripted player, by frame of the round: a click that drops a brick into the water, a tap
	/// on the beam's slot, the beam held on the sucker ship, on the sponge and on the crate, a press
	/// on the pickup that it drops, a pause and a resume, a bomb dropped through the ship's
	/// animation event every four seconds, the first grabbed and flicked out of view, and the water
	/// ad taken the first time it is offered.
	/// </summary>
	static void Play(int t)
	{
		Input.SetMouse(Vector3.zero, false);
		if (t == FPS) {
			Input.SetMouse(ScreenPoint(new Vector3(3, 4, 0)), true);
		} else if (t == 2 * FPS) {
			Tap("Canvas/GameScreen/Armory/Slot0");
		} else if (t > 2 * FPS && t < 4 * FPS) {
			Input.SetMouse(ScreenPoint(new Vector3(-7, 6, 0)), true);
		} else if (t >= 4 * FPS && t < 5 * FPS && GameObject.Find("Spunge")) {
			Input.SetMouse(ScreenPoint(GameObject.Find("Spunge").transform.position), true);
		} else if (t >= 5 * FPS && t < 5 * FPS + 20 && GameObject.Find("Crate")) {
			Input.SetMouse(ScreenPoint(GameObject.Find("Crate").transform.position), true);
		} else if (t == 5 * FPS + 40 && GameObject.Find("Pickup(Clone)")) {
			Console.WriteLine("  crate broken, pickup tip " + (GameObject.Find("PickupTip") ? "shown" : "gone") + ": press the pickup, tokens " + GameData.playerTokens);
			Input.SetMouse(ScreenPoint(GameObject.Find("Pickup(Clone)").transform.position), true);
		} else if (t == 5 * FPS + 41) {
			Console.WriteLine("  pickup " + (GameObject.Find("Pickup(Clone)") ? "still here" : "gone") + ", pickup tip " + (GameObject.Find("PickupTip") ? "shown" : "gone") + ", tokens " + GameData.playerTokens);
		} else if (t == 6 * FPS) {
			Tap("Canvas/GameScreen/PauseButton");
		} else if (t == 7 * FPS) {
			Tap("Canvas/PausedScreen/Resume");
		}

		if (t >= 8 * FPS && t % (4 * FPS) == 0) {
			GameObject.Find("SpungeShip").GetComponent<AE_SpawnObject>().Spawn();
		}
		if (t == 8 * FPS + 15) {
			grabbed = GameObject.Find("SpungeShip").GetComponentsInChildren<Bomb>().First(b => b.gameObject.activeSelf);
			Console.WriteLine("  grab the bomb and flick it out of view");
			Input.SetMouse(ScreenPoint(grabbed.transform.position), true);
		} else if (t > 8 * FPS + 15 && t <= 8 * FPS + 25) {
			// Dragged to the right, half a unit a frame, then let go.
			Input.SetMouse(ScreenPoint(grabbed.transform.position + new Vector3(0.5f, 0, 0)), t < 8 * FPS + 25);
		} else if (t == 9 * FPS) {
			Console.WriteLine("  bomb " + (grabbed.gameObject.activeSelf ? "still here" : "gone") + ", bomb tip " + (GameObject.Find("BombTip") ? "shown" : "gone") + ", time scale " + Time.timeScale);
		}
		if (!adTaken && GameObject.Find("WaterAd")) {
			adTaken = true;
			Tap("Canvas/GameScreen/WaterAd/Button");
		}
	}

	static void Step()
	{
		Engine.Step(1f / FPS);
		frame++;
		if (shown != HUDManager.instance.currentScreen) {
			shown = HUDManager.instance.currentScreen;
			Console.WriteLine("screen " + shown);
		}
	}

	/// <summary>
	/// Each button tapped in turn, half a second apart.
	/// </summary>
	static void Taps(params string[] paths)
	{
		foreach (var path in paths) {
			Tap(path);
			for (int i = 0; i < FPS / 2; i++) {
				Step();
			}
		}
	}

	static void Tap(string path)
	{
		var button = Find(path).GetComponent<Button>();
		if (button.interactable) {
			Console.WriteLine("  tap " + path.Substring(path.IndexOf('/') + 1));
			button.onClick.Invoke();
		}
	}

	static string Text(string path)
	{
		return Find(path).GetComponent<Text>().text;
	}

	static Transform Find(string path)
	{
		var slash = path.IndexOf('/');
		var root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash)).transform;
		return slash < 0 ? root : root.Find(path.Substring(slash + 1));
	}

	static Vector3 ScreenPoint(Vector3 world)
	{
		var viewport = Camera.main.WorldToViewportPoint(world);
		return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0);
	}

	static void Print(int t)
	{
		Console.WriteLine(string.Format("{0,3:0}s  score {1,5}  water {2,3:0}%  wave {3}",
			t / (float)FPS, GameData.GetScore(), WaterVolume.remainingWater, GameData.waveReached));
	}
}
