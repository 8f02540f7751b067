// Stand-in for the Unity engine (headless): 2D bodies, box colliders, ray and overlap queries, trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component {
		public float mass = 1, drag, angularDrag, gravityScale = 1;
		public Vector2 velocity, centerOfMass;
		public bool isKinematic;
		Vector2 force;

		// Force is applied at the next fixed step; Impulse changes the velocity at once.
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
			if (mode == ForceMode2D.Impulse) velocity += force / mass;
			else this.force += force;
		}

		internal void Integrate(float dt) {
			// A kinematic body does not move at all here, unlike Unity, where a kinematic
			// Rigidbody2D still moves by its velocity and only forces and gravity are ignored.
			if (!isKinematic) {
				velocity += (force / mass + Physics2D.gravity * gravityScale) * dt;
				velocity *= 1 / (1 + drag * dt);
				transform.position += (Vector3)(velocity * dt);
			}
			force = Vector2.zero;
		}
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;

		// World box: from position, offset and world scale; rotation is ignored.
		internal void Box(out Vector2 lo, out Vector2 hi) {
			var s = transform.lossyScale;
			var size = this is BoxCollider2D b ? b.size : Vector2.zero;
			var c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
			var half = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2;
			lo = c - half;
			hi = c + half;
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1, 1);
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
		public Transform transform => collider?.transform;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider is object;
	}

	public static class Physics2D {
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		static IEnumerable<Collider2D> Live() => Engine.All<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy);

		// The nearest box on the ray within distance whose layer is in the mask; a zero direction tests the point.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
			float m = MathF.Sqrt(direction.x * direction.x + direction.y * direction.y), best = float.MaxValue;
			if (m > 0) direction /= m;
			var hit = new RaycastHit2D();
			foreach (var c in Live())
				if ((layerMask & 1 << c.gameObject.layer) != 0 && Hits(c, origin, direction, distance, out float t) && t < best) {
					best = t;
					hit.collider = c;
					hit.point = origin + direction * t;
				}
			return hit;
		}

		static bool Hits(Collider2D c, Vector2 o, Vector2 d, float max, out float t0) {
			c.Box(out var lo, out var hi);
			float t1 = max;
			t0 = 0;
			for (int i = 0; i < 2; i++) {
				float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, l = i == 0 ? lo.x : lo.y, h = i == 0 ? hi.x : hi.y;
				if (di == 0) {
					if (oi < l || oi > h) return false;
					continue;
				}
				float a = (l - oi) / di, b = (h - oi) / di;
				t0 = Math.Max(t0, Math.Min(a, b));
				t1 = Math.Min(t1, Math.Max(a, b));
				if (t0 > t1) return false;
			}
			return true;
		}

		/// <summary>
		/// Colliders on every layer count here, unlike Unity, whose OverlapCircleAll without a mask
		/// leaves out the Ignore Raycast layer.
		/// </summary>
		public static Collider2D[] OverlapCircleAll(Vector2 center, float radius) => Live().Where(c => {
			c.Box(out var lo, out var hi);
			float dx = center.x - Math.Clamp(center.x, lo.x, hi.x), dy = center.y - Math.Clamp(center.y, lo.y, hi.y);
			return dx * dx + dy * dy <= radius * radius;
		}).ToArray();

		// One fixed step: bodies move, then each overlapping pair with a trigger and a body gets Enter (new) or Stay.
		internal static void Step(float dt) {
			foreach (var b in Engine.All<Rigidbody2D>())
				if (b.gameObject.activeInHierarchy) b.Integrate(dt);
			var cs = Live().ToArray();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cs.Length; i++)
				for (int j = i + 1; j < cs.Length; j++) {
					Collider2D a = cs[i], b = cs[j];
					if (!ReferenceEquals(a.gameObject, b.gameObject) && (a.isTrigger || b.isTrigger) && (Body(a) || Body(b)) && Overlap(a, b))
						now.Add((a, b));
				}
			// A pair that stops overlapping just drops out of contacts with no message, unlike
			// Unity, which sends OnTriggerExit2D; solid pairs get no collision messages either.
			var before = contacts;
			contacts = now;
			foreach (var (a, b) in now) {
				var message = before.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
				a.gameObject.Broadcast(message, b);
				b.gameObject.Broadcast(message, a);
			}
		}

		static bool Body(Collider2D c) => c.GetComponentInParent<Rigidbody2D>() is object;

		static bool Overlap(Collider2D a, Collider2D b) {
			a.Box(out var alo, out var ahi);
			b.Box(out var blo, out var bhi);
			return alo.x <= bhi.x && blo.x <= ahi.x && alo.y <= bhi.y && blo.y <= ahi.y;
		}
	}
}
