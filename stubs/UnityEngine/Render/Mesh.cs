// Stand-in for Unity's engine: Mesh, MeshFilter (a mesh copy per filter) and CombineInstance.
using System;

namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] verts = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];
		internal MeshFilter owner;
		public Bounds bounds;
		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
		/// <summary>
		/// Triangle indices are stored without a range check and bounds are not recomputed here,
		/// unlike Unity, which rejects out-of-range indices and recomputes bounds when triangles
		/// are assigned.
		/// </summary>
		public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); } }
		public void RecalculateBounds() {
			if (verts.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(verts[0], Vector3.zero);
			foreach (var v in verts) b.Encapsulate(v);
			bounds = b;
		}
		internal Mesh Copy() { return new Mesh { name = name + " Instance", verts = verts, uvs = uvs, cols = cols, tris = tris, bounds = bounds }; }
	}

	public sealed class MeshFilter : Component {
		Mesh shared;
		public Mesh sharedMesh { get { return shared; } set { shared = value; } }
		public Mesh mesh {
			get {
				if (shared == null) shared = new Mesh { owner = this };
				else if (shared.owner != this) { shared = shared.Copy(); shared.owner = this; }
				return shared;
			}
			set { shared = value; }
		}
	}

	public struct CombineInstance {
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}
}
