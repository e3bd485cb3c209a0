// Stand-in for Unity's engine: Time, Input, PlayerPrefs, Debug and Application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public static class Time {
		internal static double t, real, sinceLoad;
		public static float time { get { return (float)t; } }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeSinceLevelLoad { get { return (float)sinceLoad; } }
		public static int frameCount { get; internal set; }
	}

	public static class Input {
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();
		internal static Dictionary<string, float> raw = new Dictionary<string, float>(), smooth = new Dictionary<string, float>();
		internal static bool mouseHeld, mouseNow, mouseLast;
		internal static Vector3 mouse;
		internal static void NextFrame(float dt) {
			last = now; now = new HashSet<KeyCode>(held);
			mouseLast = mouseNow; mouseNow = mouseHeld;
			foreach (string a in new HashSet<string>(raw.Keys) { "Horizontal", "Vertical" }) {
				float r = GetAxisRaw(a), v;
				smooth.TryGetValue(a, out v);
				if (r * v < 0) v = 0;
				smooth[a] = Mathf.MoveTowards(v, r, 3 * dt);
			}
		}
		static bool Keys(KeyCode a, KeyCode b) { return now.Contains(a) || now.Contains(b); }
		public static float GetAxisRaw(string axisName) {
			float v;
			if (raw.TryGetValue(axisName, out v) && v != 0) return v;
			if (axisName == "Horizontal") return (Keys(KeyCode.RightArrow, KeyCode.D) ? 1 : 0) - (Keys(KeyCode.LeftArrow, KeyCode.A) ? 1 : 0);
			if (axisName == "Vertical") return (Keys(KeyCode.UpArrow, KeyCode.W) ? 1 : 0) - (Keys(KeyCode.DownArrow, KeyCode.S) ? 1 : 0);
			return 0;
		}
		public static float GetAxis(string axisName) { float v; return smooth.TryGetValue(axisName, out v) ? v : 0; }
		public static bool GetKey(KeyCode key) { return now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return now.Contains(key) && !last.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !now.Contains(key) && last.Contains(key); }
		/// <summary>
		/// Only the left button (0) is tracked here, so buttons 1 and 2 always read false, while
		/// Unity reports them too.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseLast; }
		public static bool anyKey { get { return now.Count > 0 || mouseNow; } }
		public static bool anyKeyDown { get { return !now.IsSubsetOf(last) || (mouseNow && !mouseLast); } }
		public static Vector3 mousePosition { get { return mouse; } }
	}

	public static class PlayerPrefs {
		static Dictionary<string, object> data = new Dictionary<string, object>();
		internal static string file = "\0";
		static Dictionary<string, object> Data() {
			if (file == Engine.prefsFile) return data;
			file = Engine.prefsFile;
			data.Clear();
			if (file != null && File.Exists(file))
				foreach (string line in File.ReadAllLines(file)) {
					string[] p = line.Split('\t');
					if (p.Length < 3) continue;
					string v = Uri.UnescapeDataString(p[2]);
					data[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
			return data;
		}
		/// <summary>
		/// Every Set rewrites the whole file at once, while Unity keeps changes in memory until
		/// Save or quit. With Engine.prefsFile null, values live only in memory.
		/// </summary>
		static void Set(string key, object v) { Data()[key] = v; Save(); }
		static T Get<T>(string key, T def) { object v; return Data().TryGetValue(key, out v) && v is T ? (T)v : def; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Data().ContainsKey(key); }
		public static void Save() {
			Data();
			if (file == null) return;
			List<string> lines = new List<string>();
			foreach (var kv in data)
				lines.Add((kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
			File.WriteAllLines(file, lines);
		}
	}

	public static class Debug {
		static void Write(string s) { Engine.log.Add(s); Console.WriteLine(s); }
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		/// <summary>
		/// The "Warning: " and "Error: " prefixes exist only in this stub's text, in Engine.log and
		/// on the console; Unity adds none to the message.
		/// </summary>
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
	}

	public static class Application {
		internal static bool additive;
		internal static int pending = -1;
		public static int loadedLevel { get; internal set; } = -1;
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) { Load(Engine.scenes.FindIndex(s => s.Key == name), name, false); }
		public static void LoadLevel(int index) { Load(index, index.ToString(), false); }
		public static void LoadLevelAdditive(string name) { Load(Engine.scenes.FindIndex(s => s.Key == name), name, true); }
		static void Load(int index, string name, bool add) {
			if (index < 0 || index >= Engine.scenes.Count) { Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings."); return; }
			pending = index; additive = add;
		}
		/// <summary>
		/// Both report a fully streamed level for any name, while the Unity web player reports real
		/// download progress.
		/// </summary>
		public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
		public static float GetStreamProgressForLevel(string levelName) { return 1; }
		public static void ExternalCall(string functionName, params object[] args) { if (Engine.externalCall != null) Engine.externalCall(functionName, args); }
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsWebPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string absoluteURL { get { return Engine.absoluteURL; } }
	}
}
