// Stand-in for Unity's engine: Renderer and its kinds (a material copy per renderer, visibility messages), ParticleEmitter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		Material[] mats = new Material[0];
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
		public Material material {
			get { if (mats.Length == 0) mats = new[] { new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse", owner = this } }; return Own(0); }
			set { sharedMaterial = value; }
		}
		public Material[] materials {
			get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}
		Material Own(int i) {
			Material m = mats[i];
			if (m != null && m.owner != this) mats[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
			return m;
		}
		/// <summary>
		/// Unlike Unity, where isVisible holds only while some camera renders the object, this stub
		/// counts any enabled renderer on an active object as visible, with no camera or culling
		/// test.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds {
			get {
				MeshFilter f = GetComponent<MeshFilter>();
				if (f == null || f.sharedMesh == null) return new Bounds(transform.position, Vector3.one);
				Bounds l = f.sharedMesh.bounds, w = new Bounds(transform.TransformPoint(l.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
					w.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? l.min.x : l.max.x, (i & 2) == 0 ? l.min.y : l.max.y, (i & 4) == 0 ? l.min.z : l.max.z)));
				return w;
			}
		}
		internal override void OnCloned(Component source) { mats = (Material[])mats.Clone(); }
	}

	public sealed class MeshRenderer : Renderer { }
	public sealed class SkinnedMeshRenderer : Renderer { }
	public sealed class TrailRenderer : Renderer { }

	public sealed class LineRenderer : Renderer {
		Vector3[] points = new Vector3[0];
		float startWidth = 1, endWidth = 1;
		Color startColor = Color.white, endColor = Color.white;
		public void SetVertexCount(int count) { System.Array.Resize(ref points, count); }
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		internal override void OnCloned(Component source) { base.OnCloned(source); points = (Vector3[])points.Clone(); }
	}

	public sealed class ParticleEmitter : Component {
		public bool emit = true;
	}

	public static partial class Engine {
		static readonly HashSet<Renderer> seen = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
		static partial void RenderStep() {
			drawn.Clear();
			GUI.Reset();
			var live = Live<Renderer>().Where(r => r.enabled).ToList();
			var now = new HashSet<Renderer>(live, ReferenceEqualityComparer.Instance);
			// OnBecameVisible and OnBecameInvisible here follow only whether a renderer is enabled
			// and live, not camera views as in Unity, so an enabled renderer far off-screen still
			// gets OnBecameVisible once.
			foreach (var r in seen.Where(r => !now.Contains(r)).ToList()) {
				seen.Remove(r);
				if (r != null && r.gameObject != null) foreach (Component c in r.gameObject.comps.ToArray()) if (c is MonoBehaviour mb && !mb.dead) Call(mb, "OnBecameInvisible");
			}
			foreach (var r in live)
				if (seen.Add(r)) r.gameObject.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
			foreach (var c in Live<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToList()) {
				Camera.current = c;
				c.gameObject.SendMessage("OnPreCull", null, SendMessageOptions.DontRequireReceiver);
				foreach (var r in Live<Renderer>().Where(r => r.enabled).ToList())
					foreach (Component b in r.gameObject.comps.ToArray()) if (b is MonoBehaviour mb && mb.started && mb.enabled && !mb.dead) Call(mb, "OnWillRenderObject");
				c.gameObject.SendMessage("OnPreRender", null, SendMessageOptions.DontRequireReceiver);
				Each("OnRenderObject");
				c.gameObject.SendMessage("OnPostRender", null, SendMessageOptions.DontRequireReceiver);
			}
			Camera.current = null;
		}
		static partial void ResetRendering() {
			drawn.Clear(); seen.Clear(); GUI.Reset();
			UnityEngine.Screen.Set(960, 600);
			Camera.current = null; RenderTexture.active = null;
		}
	}
}
