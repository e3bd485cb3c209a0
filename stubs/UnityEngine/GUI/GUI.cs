// Stand-in for Unity's engine: GUI, GUIUtility, Event and the host's record of what the GUI drew (Engine.drawn).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine {
	public static class GUI {
		public static Color color = Color.white;
		public static int depth;
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		internal static void Reset() { color = Color.white; depth = 0; enabled = true; matrix = Matrix4x4.identity; }
		internal static Vector2 Mouse() { Vector3 m = Input.mousePosition; return new Vector2(m.x, UnityEngine.Screen.height - m.y); }
		/// <summary>
		/// Unlike Unity, which renders, every draw call here only appends to Engine.drawn the
		/// axis-aligned box around the rect's four corners under GUI.matrix, so a rotated rect is
		/// stored as its bounds.
		/// </summary>
		static Engine.Drawn Record(string kind, Rect r, string text, Texture tex, GUIStyle style) {
			Vector3[] c = { matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0)), matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.y, 0)),
				matrix.MultiplyPoint3x4(new Vector3(r.x, r.yMax, 0)), matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0)) };
			float x0 = c.Min(p => p.x), y0 = c.Min(p => p.y);
			var d = new Engine.Drawn { kind = kind, rect = new Rect(x0, y0, c.Max(p => p.x) - x0, c.Max(p => p.y) - y0), text = string.IsNullOrEmpty(text) ? null : text,
				texture = tex != null ? tex.name : null, color = color, textColor = style != null ? style.normal.textColor : Color.white, depth = depth };
			Engine.drawn.Add(d);
			return d;
		}

		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, null, style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { if (image != null) Record("Label", position, null, image, style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", position, content.text, content.image, style); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, style != null ? style.normal.background : null, style); }
		public static void DrawTexture(Rect position, Texture image) { if (image != null) Record("DrawTexture", position, null, image, null); }
		/// <summary>
		/// The scale mode is ignored here; Unity uses it to fit the image to the rect.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
	}

	public static class GUIUtility {
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) {
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.Euler(0, 0, angle), Vector3.one) * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) {
			GUI.matrix = Matrix4x4.TRS(pivotPoint, Quaternion.identity, new Vector3(scale.x, scale.y, 1)) * Matrix4x4.TRS(-pivotPoint, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7 }

	public sealed class Event {
		public static Event current = new Event();
		public EventType type = EventType.Repaint;
		public int button;
		public bool alt;
		public Vector2 mousePosition { get { return GUI.matrix.inverse.MultiplyPoint3x4(GUI.Mouse()); } }
	}

	public static partial class Engine {
		public sealed class Drawn {
			public string kind, text, texture;
			public Rect rect;
			public Color color, textColor;
			public int depth;
			public override string ToString() {
				var s = string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.#},{2:0.#},{3:0.#},{4:0.#})", kind, rect.x, rect.y, rect.width, rect.height);
				if (text != null) s += " \"" + text + "\"";
				if (texture != null) s += " [" + texture + "]";
				if (color != Color.white) s += string.Format(CultureInfo.InvariantCulture, " color({0:0.##},{1:0.##},{2:0.##},{3:0.##})", color.r, color.g, color.b, color.a);
				return s;
			}
		}
		public static readonly List<Drawn> drawn = new List<Drawn>();
	}
}
