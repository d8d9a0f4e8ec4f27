// Stand-in for Unity's physics (UnityEngine): colliders as axis-aligned boxes, OverlapSphere, Raycast and
// trigger messages. No forces and no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Collider : Component {
		public bool isTrigger;
		public Vector3 size = Vector3.one;
		internal Vector3 min => transform.position - Half;
		internal Vector3 max => transform.position + Half;
		Vector3 Half {
			get {
				Vector3 s = Vector3.Scale(size, transform.lossyScale) / 2;
				return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
			}
		}
	}

	public class BoxCollider : Collider { }

	public class CharacterController : Collider {
		public CharacterController() { size = new Vector3(1, 2, 1); }
		/// <summary>
		/// Moves straight by speed times deltaTime, y included, with no gravity and no collision;
		/// Unity's SimpleMove ignores the y speed, applies gravity and stops at colliders.
		/// </summary>
		public void SimpleMove(Vector3 speed) => transform.position += speed * Time.deltaTime;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
	}

	public static class Physics {
		internal static Dictionary<(GameObject, GameObject), (Collider, Collider)> touching = new Dictionary<(GameObject, GameObject), (Collider, Collider)>();

		public static Collider[] OverlapSphere(Vector3 center, float radius) => Engine.Live<Collider>().Where(c =>
			Vector3.Distance(center, new Vector3(Math.Clamp(center.x, c.min.x, c.max.x), Math.Clamp(center.y, c.min.y, c.max.y), Math.Clamp(center.z, c.min.z, c.max.z))) <= radius).ToArray();

		/// <summary>The nearest box the ray enters within the distance; a box holding the origin is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
			hit = default;
			direction = direction.normalized;
			float best = maxDistance;
			foreach (var c in Engine.Live<Collider>()) {
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					if (Math.Abs(direction[i]) < 1e-9f) {
						if (origin[i] < c.min[i] || origin[i] > c.max[i]) exit = -1;
						continue;
					}
					float a = (c.min[i] - origin[i]) / direction[i], b = (c.max[i] - origin[i]) / direction[i];
					enter = Math.Max(enter, Math.Min(a, b));
					exit = Math.Min(exit, Math.Max(a, b));
				}
				if (enter >= 0 && enter <= exit && enter <= best) {
					best = enter;
					hit = new RaycastHit { collider = c, point = origin + direction * enter };
				}
			}
			return hit.collider != null;
		}

		/// <summary>Sends OnTriggerEnter and OnTriggerExit to both objects when two of them, through a trigger, begin or end overlapping.</summary>
		internal static void Triggers() {
			var all = Engine.Live<Collider>().Select(c => (c, min: c.min, max: c.max)).ToList();
			var now = new Dictionary<(GameObject, GameObject), (Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					var (a, b) = (all[i], all[j]);
					// No Rigidbody is needed here, whereas Unity sends trigger messages only when
					// one of the two objects has a Rigidbody.
					if (a.c.gameObject != b.c.gameObject && (a.c.isTrigger || b.c.isTrigger) && Enumerable.Range(0, 3).All(k => a.min[k] <= b.max[k] && b.min[k] <= a.max[k]))
						now.TryAdd((a.c.gameObject, b.c.gameObject), (a.c, b.c));
				}
			foreach (var pair in now.Where(p => !touching.ContainsKey(p.Key)).ToList()) Tell(pair.Value, "OnTriggerEnter");
			foreach (var pair in touching.Where(p => !now.ContainsKey(p.Key)).ToList()) Tell(pair.Value, "OnTriggerExit");
			touching = now;
		}

		static void Tell((Collider a, Collider b) pair, string message) {
			foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
				if (self.gameObject.activeInHierarchy && other.gameObject.activeInHierarchy)
					foreach (var m in self.gameObject.parts.OfType<MonoBehaviour>().ToList()) Engine.Send(m, message, other);
		}
	}
}
