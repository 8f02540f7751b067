// Stand-in for the Unity engine (headless): camera, renderers, sprites, meshes, particles, animation and audio as data holders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Screen {
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;

		/// <summary>
		/// The size changes at once here; in Unity a resolution switch takes effect only when the
		/// current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	// Orthographic, looking along +z; rotation is ignored.
	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5;
		public float aspect => (float)Screen.width / Screen.height;

		public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			var p = transform.position;
			return new Vector3(p.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect, p.y + (position.y / Screen.height * 2 - 1) * orthographicSize, p.z + position.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position) {
			var p = transform.position;
			return new Vector3((position.x - p.x) / (orthographicSize * aspect) / 2 + 0.5f, (position.y - p.y) / orthographicSize / 2 + 0.5f, position.z - p.z);
		}
	}

	public class Renderer : Behaviour {
		public string sortingLayerName = "Default";
		public int sortingOrder;
		public Material material;

		// Enabled, active, and its position inside the main camera's view.
		public bool isVisible {
			get {
				var cam = Camera.main;
				if (!enabled || !gameObject.activeInHierarchy || cam is null) return false;
				var v = cam.WorldToViewportPoint(transform.position);
				return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
			}
		}
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer {
		public bool useWorldSpace = true;
		public float startWidth = 1, endWidth = 1;
		Vector3[] positions = new Vector3[2];

		public int positionCount => positions.Length;
		public void SetVertexCount(int count) => System.Array.Resize(ref positions, count);
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public Vector3 GetPosition(int index) => positions[index];
	}

	public class TrailRenderer : Renderer {}
	public class MeshRenderer : Renderer {}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class Mesh : Object {
		Vector3[] verts;
		public Vector2[] uv;
		public int[] triangles;

		// Assigning copies the array, as Unity does.
		public Vector3[] vertices { get => verts; set => verts = (Vector3[])value?.Clone(); }
	}

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public void SetColor(string name, Color color) => colors[name] = color;
		public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
	}

	// Blank placeholder art: a rect and a pivot in pixels.
	public class Sprite : Object {
		public readonly Rect rect;
		public readonly Vector2 pivot;
		public Sprite(Rect rect, Vector2 pivot) { this.rect = rect; this.pivot = pivot; }
	}

	public class ParticleSystem : Component {
		public int maxParticles = 1000;
		public Color startColor = Color.white;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	// Records the last state played and the last trigger set.
	public class Animator : Behaviour {
		public float speed = 1;
		public string state, trigger;
		public float normalizedTime;

		public void Play(string stateName, int layer = -1, float normalizedTime = 0) {
			state = stateName;
			this.normalizedTime = normalizedTime;
		}

		public void SetTrigger(string name) => trigger = name;
	}

	// Blank placeholder sound with a length in seconds.
	public class AudioClip : Object {
		public float length { get; }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, spatialBlend, minDistance = 1, time;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class AudioListener : Behaviour {
		public static float volume = 1;
	}
}
