using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part and no more. It loads the game's scene on the engine
/// stand-in, steps frames with a little scripted input and prints what happens each second.
/// </summary>
static class Program
{
	const int FPS = 60;
	static bool adTaken;

	static void Main()
	{
		// A new device folder each run, so every run starts as a first game with full power-up stock.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("water-tank-").FullName;
		Screen.SetResolution(1920, 1080, true);
		SceneManager.RegisterScene(MainScene.sceneName, MainScene.Build);
		SceneManager.LoadScene(MainScene.sceneName);

		int frame = 0;
		for (; frame < FPS * 90 && !(GameManager.gameOver && HUDManager.instance.currentScreen == HUDManager.Screen.GameOver); frame++) {
			Play(frame);
			Engine.Step(1f / FPS);
			if (frame % FPS == FPS - 1) {
				Print(frame);
			}
		}
		Print(frame);
		Console.WriteLine(GameManager.gameOver ? "Game over." : "Frame limit reached.");
		Directory.Delete(Application.persistentDataPath, true);
	}

	/// <summary>
	/// The scripted player: a click that drops a brick into the water, a tap on the beam's slot,
	/// the beam held on the sucker ship and then on the sponge, a bomb dropped through the
	/// ship's animation event every four seconds, and the water ad taken the first time it is offered.
	/// </summary>
	static void Play(int frame)
	{
		Input.SetMouse(Vector3.zero, false);
		if (frame == FPS) {
			Input.SetMouse(ScreenPoint(new Vector3(3, 4, 0)), true);
		} else if (frame == 2 * FPS) {
			Tap("Slot0");
		} else if (frame > 2 * FPS && frame < 4 * FPS) {
			Input.SetMouse(ScreenPoint(new Vector3(-7, 6, 0)), true);
		} else if (frame >= 4 * FPS && frame < 5 * FPS && GameObject.Find("Spunge")) {
			Input.SetMouse(ScreenPoint(GameObject.Find("Spunge").transform.position), true);
		}

		if (frame >= 8 * FPS && frame % (4 * FPS) == 0) {
			GameObject.Find("SpungeShip").GetComponent<AE_SpawnObject>().Spawn();
		}
		if (!adTaken && GameObject.Find("WaterAd")) {
			adTaken = true;
			Tap("WaterAd/Button");
		}
	}

	static void Tap(string path)
	{
		var slash = path.IndexOf('/');
		var go = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
		var button = (slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1))).GetComponent<Button>();
		if (button.interactable) {
			Console.WriteLine("  tap " + path);
			button.onClick.Invoke();
		}
	}

	static Vector3 ScreenPoint(Vector3 world)
	{
		var viewport = Camera.main.WorldToViewportPoint(world);
		return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0);
	}

	static void Print(int frame)
	{
		Console.WriteLine(string.Format("{0,3:0}s  score {1,5}  water {2,3:0}%  wave {3}  screen {4}",
			frame / (float)FPS, GameData.GetScore(), WaterVolume.remainingWater, GameData.waveReached, HUDManager.instance.currentScreen));
	}
}
