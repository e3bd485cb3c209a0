// Stand-in for Unity's engine: Texture, Texture2D (real pixels), RenderTexture and their enums.
using System;

namespace UnityEngine {
	public enum TextureFormat { ARGB32 = 5 }
	public enum TextureWrapMode { Clamp = 1 }

	public class Texture : Object {
		internal int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
		public TextureWrapMode wrapMode;
	}

	public sealed class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		// As Unity: a source rect reaching past the active render target (or the screen) is an error.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) {
			Texture t = RenderTexture.active;
			// No pixels are copied, unlike Unity, which fills this texture from the target.
			if (source.xMin < 0 || source.yMin < 0 || source.xMax > (t != null ? t.width : Screen.width) || source.yMax > (t != null ? t.height : Screen.height))
				Debug.LogError("Trying to read pixel out of bounds");
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public sealed class RenderTexture : Texture {
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { w = width; h = height; }
	}
}
