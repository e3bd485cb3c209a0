// Stand-in for Unity's engine: Screen and Resolution (size set by the host through Engine.Screen).
using System.Linq;

namespace UnityEngine {
	public struct Resolution {
		public int width, height;
	}

	public static class Screen {
		internal static int windowW = 960, windowH = 600;
		static int w = 960, h = 600;
		static bool full;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static bool fullScreen { get { return full; } set { if (full && !value) { w = windowW; h = windowH; } full = value; } }
		/// <summary>
		/// Unlike Unity, which asks the display, this gives four fixed sizes plus the current one,
		/// deduplicated and sorted by width then height.
		/// </summary>
		public static Resolution[] resolutions {
			get {
				int[,] common = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1920, 1080 } };
				var list = Enumerable.Range(0, common.GetLength(0)).Select(i => new Resolution { width = common[i, 0], height = common[i, 1] }).ToList();
				list.Add(new Resolution { width = w, height = h });
				return list.Distinct().OrderBy(r => r.width).ThenBy(r => r.height).ToArray();
			}
		}
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; full = fullscreen; if (!full) { windowW = w; windowH = h; } }
		internal static void Set(int width, int height) { windowW = w = width; windowH = h = height; full = false; }
	}

	public static partial class Engine {
		public static void Screen(int width, int height) { UnityEngine.Screen.Set(width, height); }
	}
}
