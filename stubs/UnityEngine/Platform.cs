// Stand-in for the Unity engine (headless): PlayerPrefs in a file, the data folder, and the Android device calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Application {
		static string path;

		// Settable by the host; by default a folder of this machine. Created when read.
		public static string persistentDataPath {
			get {
				if (path == null) {
					var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					path = Path.Combine(local == "" ? Path.GetTempPath() : local, "WaterTankGame");
				}
				Directory.CreateDirectory(path);
				return path;
			}
			// Unity's persistentDataPath is read-only; here the host can move it, and PlayerPrefs
			// then reloads from the new folder.
			set => path = value;
		}
	}

	// Kept in persistentDataPath/playerprefs.txt, one "key type value" line each (escaped), written on every change.
	public static class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string file;

		static Dictionary<string, object> Prefs {
			get {
				var f = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
				if (prefs == null || file != f) {
					file = f;
					prefs = new Dictionary<string, object>();
					if (File.Exists(f))
						foreach (var s in File.ReadAllLines(f).Select(l => l.Split(' ')).Where(s => s.Length == 3))
							prefs[Uri.UnescapeDataString(s[0])] = s[1] == "i" ? int.Parse(s[2]) : Uri.UnescapeDataString(s[2]);
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);

		public static void DeleteKey(string key) {
			Prefs.Remove(key);
			Save();
		}

		/// <summary>
		/// Each change rewrites the whole file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value) {
			Prefs[key] = value;
			Save();
		}

		public static void Save() {
			var p = Prefs;
			File.WriteAllLines(file, p.Select(e => Uri.EscapeDataString(e.Key) + (e.Value is int ? " i " : " s ") + Uri.EscapeDataString(e.Value.ToString())));
		}
	}

	// The device: UnityPlayer.currentActivity, its getFilesDir(), and that file's getAbsolutePath() (= persistentDataPath).
	public class AndroidJavaObject : IDisposable {
		readonly string className;
		internal AndroidJavaObject(string className) { this.className = className; }

		public T GetStatic<T>(string fieldName) => (T)Answer(fieldName);
		public T Call<T>(string methodName) => (T)Answer(methodName);
		public void Dispose() {}

		object Answer(string member) => (className, member) switch {
			("com.unity3d.player.UnityPlayer", "currentActivity") => new AndroidJavaObject("android.app.Activity"),
			("android.app.Activity", "getFilesDir") => new AndroidJavaObject("java.io.File"),
			("java.io.File", "getAbsolutePath") => Application.persistentDataPath,
			_ => throw new MissingMemberException(className, member)
		};
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {}
	}
}
