// Stand-in for the Unity engine (headless): UI images, texts and buttons, and UnityEvent.
using System;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	public class UnityEvent {
		UnityAction calls;
		public void AddListener(UnityAction call) => calls += call;
		public void RemoveListener(UnityAction call) => calls -= call;
		public void Invoke() => calls?.Invoke();
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
		public float fillAmount = 1;
		public bool fillClockwise = true;
	}

	public class Text : Behaviour {
		public string text;
	}

	// The host clicks with onClick.Invoke() (checking interactable itself).
	public class Button : Behaviour {
		public class ButtonClickedEvent : UnityEvent {}

		// Listeners added at run time are not copied by Instantiate, as in Unity.
		[NonSerialized] ButtonClickedEvent clicked;
		public ButtonClickedEvent onClick => clicked ??= new ButtonClickedEvent();
		public bool interactable = true;
	}
}
