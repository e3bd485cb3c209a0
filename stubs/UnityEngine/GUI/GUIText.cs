// Stand-in for Unity's engine: GUIElement, GUIText and GUILayer.
namespace UnityEngine {
	public class GUIElement : Behaviour {
		public Rect GetScreenRect(Camera camera) { return ScreenRect(camera); }
		internal virtual Rect ScreenRect(Camera camera) { return new Rect(); }
	}

	public sealed class GUIText : GUIElement {
		public string text = "";
		public Font font;
		public int fontSize;
		public Vector2 pixelOffset;
		Material mat;
		public Material material { get { return mat ?? (mat = new Material(Shader.Find("GUI/Text Shader"))); } set { mat = value; } }
		/// <summary>
		/// Unlike Unity, which measures the rendered text, the size here is GUIStyle's estimate and
		/// ignores font.
		/// </summary>
		internal override Rect ScreenRect(Camera camera) {
			Rect p = camera != null ? camera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);
			Vector2 size = new GUIStyle { fontSize = fontSize }.CalcSize(new GUIContent(text));
			Vector3 v = transform.position;
			return new Rect(p.x + v.x * p.width + pixelOffset.x, p.y + v.y * p.height + pixelOffset.y, size.x, size.y);
		}
	}

	public sealed class GUILayer : Behaviour { }
}
