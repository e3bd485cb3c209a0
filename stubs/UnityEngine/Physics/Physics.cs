// Stand-in for Unity's engine: Physics queries (ray vs boxes) and the box sweep the movers share.
using System;
using System.Collections.Generic;
namespace UnityEngine {
	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
	}
	public static partial class Physics {
		internal static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const float E = 1e-4f;
		internal class Box { public Collider c; public float[] lo, hi; }
		internal static List<Box> Boxes(Func<Collider, bool> keep) {
			List<Box> l = new List<Box>();
			foreach (Collider c in Engine.Live<Collider>()) if (c.live && keep(c)) { Box b = new Box { c = c }; c.Box(out b.lo, out b.hi); l.Add(b); }
			return l;
		}
		static Vector3 V(float[] a) { return new Vector3(a[0], a[1], a[2]); }
		internal static Vector3 Axis(int a, float s) { return new Vector3(a == 0 ? s : 0, a == 1 ? s : 0, a == 2 ? s : 0); }
		internal static Vector3 Mid(float[] lo, float[] hi, Box o) { return (Vector3.Max(V(lo), V(o.lo)) + Vector3.Min(V(hi), V(o.hi))) * 0.5f; }
		internal static Vector3 Sweep(float[] lo, float[] hi, Vector3 motion, List<Box> obs, List<KeyValuePair<Box, Vector3>> hits) {
			float[] m = { motion.x, motion.y, motion.z };
			for (int a = 0; a < 3; a++) {
				float d = m[a]; if (d == 0) continue; Box hit = null;
				foreach (Box o in obs) {
					bool side = true;
					for (int b = 0; b < 3; b++) if (b != a && !(o.lo[b] < hi[b] - E && o.hi[b] > lo[b] + E)) side = false;
					if (!side) continue;
					if (d > 0 && o.lo[a] >= hi[a] - E && o.lo[a] - hi[a] < d) { d = Math.Max(0, o.lo[a] - hi[a]); hit = o; }
					else if (d < 0 && o.hi[a] <= lo[a] + E && o.hi[a] - lo[a] > d) { d = Math.Min(0, o.hi[a] - lo[a]); hit = o; }
				}
				lo[a] += d; hi[a] += d;
				if (hit != null) hits.Add(new KeyValuePair<Box, Vector3>(hit, Axis(a, m[a] > 0 ? -1 : 1)));
				m[a] = d;
			}
			return V(m);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = -5) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = -5) { return Raycast(ray.origin, ray.direction, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = -5) {
			RaycastHit[] all = RaycastAll(origin, direction, distance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		/// <summary>
		/// Unlike Unity, whose RaycastAll order is not defined, hits here are sorted nearest first,
		/// and each collider is tested as its axis-aligned box, so a sphere is hit on its cube's
		/// face.
		/// </summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = -5) {
			List<RaycastHit> l = new List<RaycastHit>();
			Vector3 d = direction.normalized; float[] o = { origin.x, origin.y, origin.z }, dv = { d.x, d.y, d.z };
			if (d == Vector3.zero) return l.ToArray();
			foreach (Box b in Boxes(c => (layerMask & (1 << c.gameObject.layer)) != 0)) {
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity; int ax = 0; bool miss = false;
				for (int a = 0; a < 3 && !miss; a++) {
					if (Math.Abs(dv[a]) < 1e-9f) { miss = o[a] < b.lo[a] || o[a] > b.hi[a]; continue; }
					float u = (b.lo[a] - o[a]) / dv[a], v = (b.hi[a] - o[a]) / dv[a];
					if (u > v) { float w = u; u = v; v = w; }
					if (u > t0) { t0 = u; ax = a; }
					t1 = Math.Min(t1, v);
				}
				if (miss || t0 > t1 || t0 < 0 || t0 > distance) continue;
				l.Add(new RaycastHit { collider = b.c, point = origin + d * t0, normal = Axis(ax, dv[ax] > 0 ? -1 : 1), distance = t0 });
			}
			l.Sort((x, y) => x.distance.CompareTo(y.distance));
			return l.ToArray();
		}
	}
}
