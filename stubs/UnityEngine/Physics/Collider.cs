// Stand-in for Unity's engine: colliders (Box, Sphere, Capsule) as axis-aligned boxes in world space.
using System;
namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true, isTrigger;
		public Bounds bounds { get { float[] a, b; Box(out a, out b); return new Bounds(new Vector3(a[0] + b[0], a[1] + b[1], a[2] + b[2]) * 0.5f, new Vector3(b[0] - a[0], b[1] - a[1], b[2] - a[2])); } }
		internal virtual bool turns { get { return true; } }
		internal virtual void Local(Vector3 s, out Vector3 c, out Vector3 h) { c = h = Vector3.zero; }
		/// <summary>
		/// Unlike Unity's exact shapes, every collider becomes a world axis-aligned box: a sphere
		/// becomes its enclosing cube, and a turned box or capsule becomes the box around its
		/// rotated half-extents (a unit cube turned 45° about y is about 1.41 wide).
		/// </summary>
		internal void Box(out float[] lo, out float[] hi) {
			Transform t = transform; Vector3 s = t.localScale, c, h;
			for (Transform p = t.parent; p != null; p = p.parent) s = Vector3.Scale(s, p.localScale);
			Local(new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)), out c, out h);
			Quaternion r = t.rotation; Vector3 w = t.position + r * Vector3.Scale(c, s);
			if (turns) {
				Vector3 x = r * new Vector3(h.x, 0, 0), y = r * new Vector3(0, h.y, 0), z = r * new Vector3(0, 0, h.z);
				h = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
			}
			lo = new float[] { w.x - h.x, w.y - h.y, w.z - h.z }; hi = new float[] { w.x + h.x, w.y + h.y, w.z + h.z };
		}
		internal Rigidbody body { get { for (Transform p = transform; p != null; p = p.parent) { Rigidbody b = p.GetComponent<Rigidbody>(); if (b != null) return b; } return null; } }
		internal bool Under(Transform t) { for (Transform p = transform; p != null; p = p.parent) if (p == t) return true; return false; }
		internal bool live { get { Rigidbody b = body; return enabled && (b == null || b.detectCollisions); } }
	}
	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal override void Local(Vector3 s, out Vector3 c, out Vector3 h) { c = center; h = Vector3.Scale(size, s) * 0.5f; h = new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z)); }
	}
	public class SphereCollider : Collider {
		public Vector3 center; public float radius = 0.5f;
		internal override bool turns { get { return false; } }
		internal override void Local(Vector3 s, out Vector3 c, out Vector3 h) { c = center; float r = radius * Math.Max(s.x, Math.Max(s.y, s.z)); h = new Vector3(r, r, r); }
	}
	public class CapsuleCollider : Collider {
		public Vector3 center; public float radius = 0.5f, height = 2;
		internal override void Local(Vector3 s, out Vector3 c, out Vector3 h) { c = center; float r = radius * Math.Max(s.x, s.z); h = new Vector3(r, Math.Max(height * s.y * 0.5f, r), r); }
	}
}
