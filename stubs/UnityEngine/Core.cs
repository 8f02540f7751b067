// Stand-in for the Unity engine (headless): objects, components, messages and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool dead;
		public virtual string name { get; set; }

		// Like Unity: a destroyed object reads as false and compares equal to null.
		public static implicit operator bool(Object o) => o is object && !o.dead;
		public static bool operator ==(Object a, Object b) => a is null || b is null ? !a == !b : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o is null && !this;
		public override int GetHashCode() => base.GetHashCode();

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Copy(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null, null);

		// Queued; done in the frame step once Time.time reaches it.
		public static void Destroy(Object obj, float t = 0f) {
			if (obj is object) Engine.doomed.Add((obj, Time.time + t));
		}

		// Clones the hierarchy and its components' fields; references into the copied hierarchy are pointed at the copies.
		static Object Copy(Object original, Vector3? position, Quaternion? rotation) {
			var src = original as GameObject ?? ((Component)original).go;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var root = Build(src, map);
			// Every instance field not marked NonSerialized is copied, private ones included;
			// Unity's Instantiate copies only serialized fields, so here a clone also takes
			// private runtime state from its source.
			foreach (var (a, b) in map)
				if (a is Component)
					for (var t = a.GetType(); t != typeof(Component); t = t.BaseType)
						foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsDefined(typeof(NonSerializedAttribute))) f.SetValue(b, Remap(f.GetValue(a), map));
			root.name = src.name + "(Clone)";
			if (position != null) {
				root.t.localPosition = position.Value;
				root.t.localRotation = rotation.Value;
			}
			// The clone's root is made active whatever the source's state, and its Awake and
			// OnEnable run at once; Unity keeps activeSelf, so cloning an inactive object there
			// gives an inactive clone.
			root.self = true;
			root.Refresh();
			return map[original];
		}

		static GameObject Build(GameObject s, Dictionary<Object, Object> map) {
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, self = s.self };
			if (s.t is RectTransform) g.Add(typeof(RectTransform));
			map[s] = g;
			map[s.t] = g.t;
			foreach (var c in s.comps)
				if (!(c is Transform)) {
					var n = (Component)Activator.CreateInstance(c.GetType(), true);
					n.go = g;
					g.comps.Add(n);
					map[c] = n;
				}
			foreach (var k in s.t.kids) {
				var kc = Build(k.go, map).t;
				kc.p = g.t;
				g.t.kids.Add(kc);
			}
			return g;
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			switch (v) {
				case Object o:
					return map.TryGetValue(o, out var c) ? c : o;
				case Array a:
					a = (Array)a.Clone();
					for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
					return a;
				case IList l when v.GetType().IsGenericType:
					var n = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) n.Add(Remap(e, map));
					return n;
			}
			return v;
		}
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		internal bool self = true, dying;
		internal Transform t;
		internal List<Component> comps = new List<Component>();

		public GameObject(string name = "New Game Object") {
			this.name = name;
			comps.Add(t = new Transform { go = this });
			Engine.objs.Add(this);
		}

		public Transform transform => t;
		public bool activeSelf => self;
		public bool activeInHierarchy => self && !dying && !dead && (t.p is null || t.p.go.activeInHierarchy);

		public void SetActive(bool value) {
			if (self == value) return;
			self = value;
			Refresh();
		}

		// Brings every script in the hierarchy in line with its active state: Awake once, then OnEnable/OnDisable.
		internal void Refresh() {
			foreach (var c in comps.ToArray()) c.Sync();
			foreach (var k in t.kids.ToArray()) k.go.Refresh();
		}

		public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

		internal Component Add(Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!comps.Any(r.type.IsInstanceOfType)) Add(r.type);
			if (type == typeof(RectTransform)) {
				if (t is RectTransform) return t;
				// Replaces the plain Transform, keeping its place, pose and children.
				var r = new RectTransform { go = this, p = t.p, kids = t.kids, localPosition = t.localPosition, localRotation = t.localRotation, localScale = t.localScale };
				if (t.p is object) t.p.kids[t.p.kids.IndexOf(t)] = r;
				foreach (var k in r.kids) k.p = r;
				t.dead = true;
				return comps[0] = t = r;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			c.Sync();
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var r = new List<T>();
			Collect(r, includeInactive);
			return r.ToArray();
		}

		void Collect<T>(List<T> r, bool all) {
			if (!all && !activeInHierarchy) return;
			r.AddRange(comps.OfType<T>());
			foreach (var k in t.kids) k.go.Collect(r, all);
		}

		public T GetComponentInParent<T>() {
			for (var x = t; x is object; x = x.p)
				if (x.go.comps.OfType<T>().FirstOrDefault() is T c) return c;
			return default;
		}

		// Calls the no-argument method of that name on every script of this object.
		public void SendMessage(string methodName) => Broadcast(methodName, null);

		/// <summary>
		/// A message that no script on the object has is dropped silently; Unity's SendMessage with
		/// its default options logs an error when nothing receives it.
		/// </summary>
		internal void Broadcast(string message, object arg) {
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour m && !m.dead) m.Send(message, arg);
		}

		public static GameObject Find(string name) => Engine.objs.Find(g => g.name == name && g.activeInHierarchy);
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.t;
		public string tag => go.tag;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		internal virtual void Sync() {}
	}

	public class Behaviour : Component {
		bool on = true;
		public bool enabled {
			get => on;
			set {
				if (on == value) return;
				on = value;
				Sync();
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		[NonSerialized] internal bool awoken, live, started;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal override void Sync() {
			if (dead) return;
			if (go.activeInHierarchy && !awoken) {
				awoken = true;
				Send("Awake");
			}
			bool now = go.activeInHierarchy && enabled && !dead;
			if (now == live) return;
			live = now;
			Send(now ? "OnEnable" : "OnDisable");
		}

		// Calls the script's own method (public or not, on the type or a base type); trigger messages take the other collider.
		internal void Send(string message, object arg = null) {
			var key = (GetType(), message);
			if (!methods.TryGetValue(key, out var mi)) {
				var ps = arg is null ? Type.EmptyTypes : new[] { typeof(Collider2D) };
				for (var t = key.Item1; mi is null && t != typeof(MonoBehaviour); t = t.BaseType)
					mi = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, ps, null);
				methods[key] = mi;
			}
			mi?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, arg is null ? null : new[] { arg }, null);
		}
	}

	public class Transform : Component {
		[NonSerialized] internal Transform p;
		[NonSerialized] internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Vector3 lossyScale => p is null ? localScale : Vector3.Mul(p.lossyScale, localScale);

		public Vector3 position {
			get => p is null ? localPosition : p.position + p.rotation * Vector3.Mul(p.lossyScale, localPosition);
			set => localPosition = p is null ? value : Vector3.Div(Quaternion.Inverse(p.rotation) * (value - p.position), p.lossyScale);
		}

		public Quaternion rotation {
			get => p is null ? localRotation : p.rotation * localRotation;
			set => localRotation = p is null ? value : Quaternion.Inverse(p.rotation) * value;
		}

		// Keeps the world pose, as Unity's parent setter does.
		public Transform parent {
			get => p;
			set {
				if (ReferenceEquals(p, value)) return;
				Vector3 wp = position, ws = lossyScale;
				var wr = rotation;
				p?.kids.Remove(this);
				p = value;
				p?.kids.Add(this);
				position = wp;
				rotation = wr;
				localScale = p is null ? ws : Vector3.Div(ws, p.lossyScale);
				go.Refresh();
			}
		}

		public Transform root => p is null ? this : p.root;
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];

		// Path "A/B" among the children, inactive ones included; null when missing.
		public Transform Find(string path) {
			var r = this;
			foreach (var n in path.Split('/'))
				if ((r = r.kids.Find(k => k.go.name == n)) is null) break;
			return r;
		}

		public Transform FindChild(string path) => Find(path);
		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
	}

	public class RectTransform : Transform {
		/// <summary>
		/// These are stored values only and move or size nothing; in Unity, setting
		/// anchoredPosition places the rect relative to its anchors and sizeDelta resizes it.
		/// </summary>
		public Vector2 anchoredPosition, sizeDelta;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	// The host's side: steps frames and resets the world.
	public static class Engine {
		internal static readonly List<GameObject> objs = new List<GameObject>();
		internal static readonly List<(Object o, float t)> doomed = new List<(Object, float)>();
		internal static bool inStep;
		internal static string pendingScene;
		static float fixedTime;

		internal static List<T> All<T>() {
			var r = new List<T>();
			foreach (var g in objs) r.AddRange(g.comps.OfType<T>());
			return r;
		}

		// Time, fixed steps (FixedUpdate, physics, triggers), Start, Update, due destroys; then this frame's input is spent.
		public static void Step(float deltaTime = 1f / 60f) {
			inStep = true;
			try {
				Time.unscaledDeltaTime = deltaTime;
				Time.unscaledTime += deltaTime;
				Time.deltaTime = deltaTime * Time.timeScale;
				Time.time += Time.deltaTime;
				float frameDelta = Time.deltaTime;
				Starts();
				for (fixedTime += frameDelta; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) {
					Time.deltaTime = Time.fixedDeltaTime;
					Each("FixedUpdate");
					Physics2D.Step(Time.fixedDeltaTime);
				}
				Time.deltaTime = frameDelta;
				Starts();
				// No LateUpdate is sent in this step, unlike Unity, which calls it on every active
				// script after all Update calls.
				Each("Update");
				for (List<(Object o, float t)> due; (due = doomed.FindAll(d => d.t <= Time.time)).Count > 0;) {
					doomed.RemoveAll(d => d.t <= Time.time);
					foreach (var d in due) Kill(d.o);
				}
			} finally {
				inStep = false;
				Input.EndFrame();
			}
			if (pendingScene != null) {
				var s = pendingScene;
				pendingScene = null;
				SceneManagement.SceneManager.Load(s);
			}
		}

		// Unloads everything (OnDisable/OnDestroy), zeroes time, clears input and the screen size. PlayerPrefs stay.
		public static void Reset() {
			Clear();
			Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = fixedTime = 0;
			Time.timeScale = 1;
			Time.fixedDeltaTime = 0.02f;
			pendingScene = null;
			SceneManagement.SceneManager.active = "";
			Input.Clear();
			Screen.SetResolution(1080, 1920, false);
		}

		internal static void Clear() {
			doomed.Clear();
			foreach (var g in objs.ToArray())
				if (g.t.p is null) Kill(g);
			objs.Clear();
		}

		static void Starts() {
			foreach (var m in All<MonoBehaviour>())
				if (m.live && !m.started) {
					m.started = true;
					m.Send("Start");
				}
		}

		static void Each(string message) {
			foreach (var m in All<MonoBehaviour>())
				if (m.live && m.started) m.Send(message);
		}

		internal static void Kill(Object o) {
			if (o is GameObject g) {
				if (g.dead || g.dying) return;
				g.dying = true;
				g.Refresh();
				g.t.p?.kids.Remove(g.t);
				Bury(g);
			} else if (o is Component c && !c.dead && !(c is Transform)) {
				End(c);
				c.go.comps.Remove(c);
			}
		}

		static void Bury(GameObject g) {
			foreach (var c in g.comps.ToArray()) End(c);
			foreach (var k in g.t.kids.ToArray()) Bury(k.go);
			g.dead = true;
			objs.Remove(g);
		}

		static void End(Component c) {
			if (c is MonoBehaviour m) {
				if (m.live) {
					m.live = false;
					m.Send("OnDisable");
				}
				if (m.awoken) m.Send("OnDestroy");
			}
			c.dead = true;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string active = "";

		// Host API: the builder that makes the named scene's objects.
		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		// Inside a frame step the reload happens at the end of the step.
		public static void LoadScene(string name) {
			// Outside a step the new scene is built before LoadScene returns; Unity's LoadScene
			// finishes loading in the next frame instead.
			if (Engine.inStep) Engine.pendingScene = name;
			else Load(name);
		}

		internal static void Load(string name) {
			var build = scenes[name];
			Engine.Clear();
			active = name;
			build();
		}

		public static Scene GetActiveScene() => new Scene { name = active };
	}
}
