// Stand-in for Unity's engine: Rigidbody (gravity, forces, drag, constraints; stops at solid colliders), Collision, ContactPoint.
using System;
using System.Collections.Generic;
namespace UnityEngine {
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }
	public struct ContactPoint {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}
	public class Collision {
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public ContactPoint[] contacts { get; internal set; }
	}
	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		public bool isKinematic, detectCollisions = true;
		public RigidbodyConstraints constraints;
		Vector3 accel, kick;
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
			if (mode == ForceMode.Force) accel += force / mass; else if (mode == ForceMode.Acceleration) accel += force;
			else if (mode == ForceMode.Impulse) kick += force / mass; else kick += force;
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * force, mode); }
		Vector3 Free(Vector3 v) {
			return new Vector3((constraints & RigidbodyConstraints.FreezePositionX) != 0 ? 0 : v.x, (constraints & RigidbodyConstraints.FreezePositionY) != 0 ? 0 : v.y, (constraints & RigidbodyConstraints.FreezePositionZ) != 0 ? 0 : v.z);
		}
		/// <summary>
		/// Unlike Unity, the body never turns, so angularDrag and FreezeRotation do nothing, and a
		/// hit only zeroes velocity along the blocked axis, with no bounce or friction.
		/// </summary>
		internal void Step(float dt) {
			Vector3 a = accel, k = kick; accel = kick = Vector3.zero;
			if (isKinematic) return;
			velocity = Free((velocity + (Physics.gravity + a) * dt + k) * Mathf.Clamp01(1 - drag * dt));
			List<Physics.Box> own = detectCollisions ? Physics.Boxes(c => !c.isTrigger && c.body == this) : new List<Physics.Box>();
			if (own.Count == 0) { transform.position += velocity * dt; return; }
			float[] lo = (float[])own[0].lo.Clone(), hi = (float[])own[0].hi.Clone();
			foreach (Physics.Box b in own) for (int i = 0; i < 3; i++) { lo[i] = Math.Min(lo[i], b.lo[i]); hi[i] = Math.Max(hi[i], b.hi[i]); }
			List<KeyValuePair<Physics.Box, Vector3>> hits = new List<KeyValuePair<Physics.Box, Vector3>>();
			transform.position += Physics.Sweep(lo, hi, velocity * dt, Physics.Boxes(c => !c.isTrigger && c.body != this), hits);
			foreach (KeyValuePair<Physics.Box, Vector3> h in hits) velocity -= Vector3.Scale(velocity, new Vector3(Math.Abs(h.Value.x), Math.Abs(h.Value.y), Math.Abs(h.Value.z)));
		}
		internal void Keep(Vector3 anchor, float max) {
			Vector3 d = transform.position - anchor; float m = d.magnitude;
			if (m <= max || m == 0) return;
			Vector3 n = d / m; transform.position = anchor + n * max;
			float out_ = Vector3.Dot(velocity, n); if (out_ > 0) velocity -= n * out_;
		}
	}
}
