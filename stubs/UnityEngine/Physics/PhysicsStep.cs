// Stand-in for Unity's engine: the physics step (bodies, joints, trigger and collision messages) and its Engine seams.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace UnityEngine {
	public static partial class Engine {
		static partial void ResetPhysics() { Physics.triggerPairs.Clear(); Physics.contactPairs.Clear(); }
		static partial void PhysicsStep() { Physics.Step(); }
	}
	public static partial class Physics {
		sealed class PairEq : IEqualityComparer<KeyValuePair<Collider, Collider>> {
			public bool Equals(KeyValuePair<Collider, Collider> p, KeyValuePair<Collider, Collider> q) {
				return ReferenceEquals(p.Key, q.Key) && ReferenceEquals(p.Value, q.Value) || ReferenceEquals(p.Key, q.Value) && ReferenceEquals(p.Value, q.Key);
			}
			public int GetHashCode(KeyValuePair<Collider, Collider> p) { return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value); }
		}
		internal static List<KeyValuePair<Collider, Collider>> triggerPairs = new List<KeyValuePair<Collider, Collider>>(), contactPairs = new List<KeyValuePair<Collider, Collider>>();
		static bool Touch(Box a, Box b, float e) {
			for (int i = 0; i < 3; i++) if (a.lo[i] > b.hi[i] + e || b.lo[i] > a.hi[i] + e) return false;
			return true;
		}
		static void Tell(Collider c, HashSet<Collider> alive, string msg, object arg) {
			if (!alive.Contains(c)) return;
			GameObject g = c.gameObject; g.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody b = c.body; if (b != null && b.gameObject != g) b.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
		static Collision Hit(Box a, Box b) {
			int ax = 0; float best = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) { float o = Math.Min(a.hi[i], b.hi[i]) - Math.Max(a.lo[i], b.lo[i]); if (o < best) { best = o; ax = i; } }
			Vector3 n = Axis(ax, a.lo[ax] + a.hi[ax] >= b.lo[ax] + b.hi[ax] ? 1 : -1);
			ContactPoint p = new ContactPoint { point = Mid(a.lo, a.hi, b), normal = n, thisCollider = a.c, otherCollider = b.c };
			return new Collision { collider = b.c, contacts = new ContactPoint[] { p } };
		}
		static List<KeyValuePair<Collider, Collider>> Pairs(List<KeyValuePair<Collider, Collider>> old, List<KeyValuePair<Collider, Collider>> now, HashSet<Collider> alive, string exit, string enter, string stay, Func<Collider, Collider, object> arg) {
			PairEq eq = new PairEq(); HashSet<KeyValuePair<Collider, Collider>> was = new HashSet<KeyValuePair<Collider, Collider>>(old, eq), @is = new HashSet<KeyValuePair<Collider, Collider>>(now, eq);
			foreach (KeyValuePair<Collider, Collider> p in old) if (!@is.Contains(p)) { Tell(p.Key, alive, exit, arg(p.Key, p.Value)); Tell(p.Value, alive, exit, arg(p.Value, p.Key)); }
			foreach (KeyValuePair<Collider, Collider> p in now) {
				string m = was.Contains(p) ? stay : enter; if (m == null) continue;
				Tell(p.Key, alive, m, arg(p.Key, p.Value)); Tell(p.Value, alive, m, arg(p.Value, p.Key));
			}
			return now;
		}
		internal static void Step() {
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody b in Engine.Live<Rigidbody>()) b.Step(dt);
			// Unlike Unity's spring force, a joint with spring above zero acts here as a rope:
			// Keep pulls the non-kinematic end back to maxDistance from the other and removes its
			// outward speed, and the spring's strength is otherwise unused.
			foreach (SpringJoint j in Engine.Live<SpringJoint>()) {
				if (j.connectedBody == null || j.spring <= 0) continue;
				Rigidbody own = j.GetComponent<Rigidbody>();
				if (!j.connectedBody.isKinematic) j.connectedBody.Keep(j.transform.position, j.maxDistance);
				else if (own != null && !own.isKinematic) own.Keep(j.connectedBody.transform.position, j.maxDistance);
			}
			HashSet<Collider> alive = new HashSet<Collider>(Engine.Live<Collider>(), ReferenceEqualityComparer.Instance);
			List<Box> boxes = Boxes(c => true);
			List<KeyValuePair<Collider, Collider>> trig = new List<KeyValuePair<Collider, Collider>>(), cont = new List<KeyValuePair<Collider, Collider>>();
			Dictionary<Collider, Box> box = new Dictionary<Collider, Box>(ReferenceEqualityComparer.Instance);
			for (int i = 0; i < boxes.Count; i++) {
				Box a = boxes[i]; Rigidbody ra = a.c.body; box[a.c] = a;
				for (int k = i + 1; k < boxes.Count; k++) {
					Box b = boxes[k]; Rigidbody rb = b.c.body;
					if (a.c.gameObject == b.c.gameObject || ra != null && ra == rb) continue;
					if (a.c.isTrigger || b.c.isTrigger) { if ((ra != null || rb != null || a.c is CharacterController || b.c is CharacterController) && Touch(a, b, 0)) trig.Add(new KeyValuePair<Collider, Collider>(a.c, b.c)); }
					else if ((ra != null && !ra.isKinematic || rb != null && !rb.isKinematic) && Touch(a, b, 1e-3f)) cont.Add(new KeyValuePair<Collider, Collider>(a.c, b.c));
				}
			}
			triggerPairs = Pairs(triggerPairs, trig, alive, "OnTriggerExit", "OnTriggerEnter", "OnTriggerStay", (a, b) => b);
			// Unlike Unity, no OnCollisionStay is ever sent, and each Collision holds one contact
			// at the middle of the two boxes' overlap, with its normal along the axis of least
			// overlap.
			contactPairs = Pairs(contactPairs, cont, alive, "OnCollisionExit", "OnCollisionEnter", null, (a, b) => box.ContainsKey(a) && box.ContainsKey(b) ? Hit(box[a], box[b]) : new Collision { collider = b, contacts = new ContactPoint[0] });
		}
	}
}
