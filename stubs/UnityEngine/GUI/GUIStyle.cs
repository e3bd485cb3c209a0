// Stand-in for Unity's engine: GUIStyle, GUIStyleState, GUIContent, RectOffset, Font and the GUI enums.
using System;
using System.Linq;

namespace UnityEngine {
	public enum TextAnchor { UpperCenter = 1, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5 }
	public enum ImagePosition { ImageOnly = 2 }
	public enum ScaleMode { StretchToFill, ScaleToFit = 2 }

	public class Font : Object {
		public Font(string name) { this.name = name; }
	}

	[Serializable]
	public class RectOffset {
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
	}

	[Serializable]
	public class GUIStyleState {
		public Texture2D background;
		public Color textColor = Color.black;
		internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
	}

	[Serializable]
	public class GUIContent {
		public string text = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}

	[Serializable]
	public class GUIStyle {
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public RectOffset border = new RectOffset(), padding = new RectOffset(), margin = new RectOffset();
		public Font font;
		public int fontSize;
		public TextAnchor alignment;
		public ImagePosition imagePosition;
		public bool wordWrap;
		public Vector2 contentOffset;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) {
			name = other.name; normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy();
			border = other.border.Copy(); padding = other.padding.Copy(); margin = other.margin.Copy(); font = other.font; fontSize = other.fontSize;
			alignment = other.alignment; imagePosition = other.imagePosition; wordWrap = other.wordWrap; contentOffset = other.contentOffset;
		}
		float Size { get { return fontSize > 0 ? fontSize : 13; } }
		public Vector2 CalcSize(GUIContent content) {
			// Unlike Unity, which measures the font's glyphs, this estimates 0.6 × size per
			// character of the longest line and 1.2 × size per line, using size 13 when fontSize
			// is 0, so "Hello" gives 39 by 15.6 plus padding.
			if (string.IsNullOrEmpty(content.text) && content.image != null) return new Vector2(content.image.width + padding.horizontal, content.image.height + padding.vertical);
			string[] lines = (content.text ?? "").Split('\n');
			return new Vector2(lines.Max(l => l.Length) * Size * 0.6f + padding.horizontal, lines.Length * Size * 1.2f + padding.vertical);
		}
	}
}
