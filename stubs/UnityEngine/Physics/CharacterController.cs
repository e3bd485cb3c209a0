// Stand-in for Unity's engine: CharacterController (an upright box that moves and stops at solid colliders).
using System;
using System.Collections.Generic;
namespace UnityEngine {
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
	public class ControllerColliderHit {
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}
	public class CharacterController : Collider {
		public Vector3 center; public float height = 2, radius = 0.5f;
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		public Vector3 velocity { get; private set; }
		internal override bool turns { get { return false; } }
		internal override void Local(Vector3 s, out Vector3 c, out Vector3 h) { c = center; float r = radius * Math.Max(s.x, s.z); h = new Vector3(r, Math.Max(height * s.y * 0.5f, r), r); }
		/// <summary>
		/// Unlike Unity's capsule with step and slope handling, Move here sweeps a box one axis at
		/// a time (x, then y, then z) and stops each axis at the nearest solid box.
		/// </summary>
		public CollisionFlags Move(Vector3 motion) {
			Transform t = transform; float[] lo, hi; Box(out lo, out hi);
			List<Physics.Box> obs = Physics.Boxes(c => !c.isTrigger && !c.Under(t));
			List<KeyValuePair<Physics.Box, Vector3>> hits = new List<KeyValuePair<Physics.Box, Vector3>>();
			Vector3 moved = Physics.Sweep(lo, hi, motion, obs, hits);
			t.position += moved;
			velocity = Time.deltaTime > 0 ? moved / Time.deltaTime : Vector3.zero;
			CollisionFlags f = CollisionFlags.None;
			foreach (KeyValuePair<Physics.Box, Vector3> h in hits) f |= h.Value.y > 0 ? CollisionFlags.Below : h.Value.y < 0 ? CollisionFlags.Above : CollisionFlags.Sides;
			collisionFlags = f; isGrounded = (f & CollisionFlags.Below) != 0;
			foreach (KeyValuePair<Physics.Box, Vector3> h in hits)
				gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = h.Key.c, point = Physics.Mid(lo, hi, h.Key), normal = h.Value }, SendMessageOptions.DontRequireReceiver);
			return f;
		}
	}
}
