// Stand-in for the Unity engine (headless): mouse, touch and key input that the host sets before each frame step.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { Escape = 27 }

	public struct Touch {
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input {
		static bool held, wasHeld;
		static Touch[] touches = new Touch[0];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }

		// Host API: the mouse for the next step; Down and Up follow from the step before.
		public static void SetMouse(Vector3 position, bool held) {
			mousePosition = position;
			Input.held = held;
		}

		// Host API: the touches stay until set again.
		public static void SetTouches(params Touch[] touches) => Input.touches = touches;

		// Host API: GetKeyDown(key) is true during the next step only.
		public static void PressKey(KeyCode key) => keys.Add(key);

		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

		internal static void EndFrame() {
			wasHeld = held;
			keys.Clear();
		}

		internal static void Clear() {
			held = wasHeld = false;
			mousePosition = Vector3.zero;
			touches = new Touch[0];
			keys.Clear();
		}
	}
}
