// Stand-in for Unity's engine: Resources and TextAsset.
using System;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		public static Object Load(string path) {
			// Only .txt files load here, unlike Unity, which loads other asset types too.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file), name = Path.GetFileName(path) } : null;
		}
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}
}
