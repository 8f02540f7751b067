using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a test as the program starts: a new data folder on the device, the services' answers
/// back to their defaults, a 1920x1080 screen, and the game's scene loaded and stepped once; unless
/// told not to, the round is begun with the Start screen's Play button.
/// </summary>
static class TestScene
{
	public static void Load(bool play = true)
	{
		Engine.Reset();
		Application.persistentDataPath = Directory.CreateTempSubdirectory("game-test").FullName;
		GameData.androidSavePath = null;
		Advertisement.ready = true;
		Advertisement.nextResult = ShowResult.Finished;
		Global.UserSignedIn = false;
		Global.UserSignInComplete = true;
		Global.transactionStates.Clear();
		Screen.SetResolution(1920, 1080, true);
		SceneManager.RegisterScene(MainScene.sceneName, MainScene.Build);
		SceneManager.LoadScene(MainScene.sceneName);
		Engine.Step();
		if (play) {
			Click("Canvas/StartScreen/Play");
			Engine.Step();
		}
	}

	public static void Step(float seconds)
	{
		for (float t = 0; t < seconds; t += 1f / 60f) {
			Engine.Step();
		}
	}

	/// <summary>
	/// A component found by its object's path, "Root/Child/...", from an active root.
	/// </summary>
	public static T Get<T>(string path) where T : Component
	{
		var slash = path.IndexOf('/');
		var root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash)).transform;
		return (slash < 0 ? root : root.Find(path.Substring(slash + 1))).GetComponent<T>();
	}

	/// <summary>
	/// The audio pool's sources, and the one holding the named placeholder clip.
	/// </summary>
	public static AudioSource[] Sounds => GameObject.Find("Audio").GetComponentsInChildren<AudioSource>();

	public static AudioSource Sound(string clip) => Sounds.FirstOrDefault(s => s.clip?.name == clip);

	public static void Click(string path)
	{
		var button = Get<Button>(path);
		Assert.True(button.interactable, path + " is not interactable");
		button.onClick.Invoke();
	}

	public static Vector3 ScreenPoint(Vector3 world)
	{
		var viewport = Camera.main.WorldToViewportPoint(world);
		return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0);
	}
}
