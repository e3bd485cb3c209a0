// Stand-in for Unity's engine: Engine, the host's side (frames, scenes, input, prefs file) and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public static partial class Engine {
		public static float frameTime = 1f / 60;
		public static string prefsFile;
		public static Action<string, object[]> externalCall;
		public static List<string> log = new List<string>();
		public static string absoluteURL = "http://localhost/index.html";

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal class Timed { internal MonoBehaviour mb; internal string method; internal double at; internal float rate; }
		internal static List<Timed> invokes = new List<Timed>();
		static bool building;

		static partial void ResetPhysics();
		static partial void ResetAnimation();
		static partial void ResetRendering();
		static partial void ResetAudio();
		static partial void PhysicsStep();
		static partial void AnimationStep();
		static partial void RenderStep();
		static partial void EndGUI();

		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void Key(KeyCode key, bool held) { if (held) Input.held.Add(key); else Input.held.Remove(key); }
		public static void Axis(string name, float value) { Input.raw[name] = value; }
		public static void Mouse(float x, float y, bool leftHeld) { Input.mouse = new Vector3(x, y, 0); Input.mouseHeld = leftHeld; }
		public static GameObject Prefab(GameObject go) { go.prefab = true; go.SetActive(false); return go; }
		internal static List<T> Live<T>() where T : Component {
			List<T> l = new List<T>();
			foreach (GameObject g in objects)
				if (!g.dead && g.activeInHierarchy) foreach (Component c in g.comps) if (c is T t && !c.dead) l.Add(t);
			return l;
		}

		public static void Reset() {
			for (int i = 0; i < 3 && objects.Count > 0; i++)
				foreach (GameObject g in objects.ToArray()) if (g.tr.par == null) Kill(g);
			foreach (GameObject g in objects) { g.dead = true; foreach (Component c in g.comps) c.dead = true; }
			objects.Clear(); destroys.Clear(); routines.Clear(); invokes.Clear(); scenes.Clear(); log.Clear();
			Time.t = Time.real = Time.sinceLoad = 0; Time.deltaTime = 0; Time.frameCount = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
			Input.held.Clear(); Input.now.Clear(); Input.last.Clear(); Input.raw.Clear(); Input.smooth.Clear();
			Input.mouse = Vector3.zero; Input.mouseHeld = Input.mouseNow = Input.mouseLast = false;
			PlayerPrefs.file = "\0";
			// Each reset reseeds Random with 0 so that runs repeat, while Unity starts from a
			// varying seed.
			Random.seed = 0;
			Application.loadedLevel = -1; Application.loadedLevelName = ""; Application.pending = -1;
			ResetPhysics(); ResetAnimation(); ResetRendering(); ResetAudio();
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
		public static void Frame() {
			Time.frameCount++;
			// Real time advances by the fixed frameTime, not the wall clock, and deltaTime is
			// always frameTime times timeScale, so runs are repeatable; Unity measures both from
			// the real clock.
			Time.real += frameTime;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.t += Time.deltaTime; Time.sinceLoad += Time.deltaTime;
			Input.NextFrame(frameTime);
			for (bool any = true; any;) {
				any = false;
				foreach (MonoBehaviour mb in Live<MonoBehaviour>())
					if (!mb.started && mb.awoken && mb.enabled && !mb.dead && mb.go.activeInHierarchy) { mb.started = any = true; Call(mb, "Start"); }
			}
			if (Time.timeScale > 0) {
				// FixedUpdate, the physics step and fixed-step coroutines run exactly once per
				// frame, with fixedDeltaTime overwritten by this frame's deltaTime. Unity instead
				// runs them zero or more times per frame at its own fixed interval. With timeScale
				// 0, none of them run here.
				Time.fixedDeltaTime = Time.deltaTime;
				Each("FixedUpdate");
				PhysicsStep();
				Resume(true);
			}
			Each("Update");
			Resume(false);
			foreach (Timed v in invokes.ToArray()) {
				if (!invokes.Contains(v) || Time.t + 1e-5 < v.at) continue;
				if (v.mb.dead) { invokes.Remove(v); continue; }
				if (v.rate > 0) v.at += v.rate; else invokes.Remove(v);
				Call(v.mb, v.method);
			}
			AnimationStep();
			Each("LateUpdate");
			RenderStep();
			// OnGUI is called once per frame here, while Unity calls it several times per frame,
			// once for each GUI event such as layout, repaint and input.
			Each("OnGUI");
			EndGUI();
			for (int i = 0; i < 10; i++) {
				List<KeyValuePair<Object, double>> due = destroys.FindAll(d => d.Value <= Time.t + 1e-5);
				if (due.Count == 0) break;
				destroys.RemoveAll(d => d.Value <= Time.t + 1e-5);
				foreach (var d in due) Kill(d.Key);
			}
			if (Application.pending >= 0) { int i = Application.pending; Application.pending = -1; Load(i, Application.additive); }
		}

		static void Each(string message) {
			foreach (MonoBehaviour mb in Live<MonoBehaviour>())
				if (mb.started && mb.enabled && !mb.dead && mb.go.activeInHierarchy) Call(mb, message);
		}

		static void Load(int index, bool additive) {
			if (!additive) {
				foreach (GameObject g in objects.ToArray()) if (!g.dead && g.tr.par == null && !g.keep && !g.prefab) Kill(g);
				Application.loadedLevel = index; Application.loadedLevelName = scenes[index].Key; Time.sinceLoad = 0;
			}
			building = true;
			try { scenes[index].Value(); } catch (Exception e) { Fail(e); } finally { building = false; }
			foreach (GameObject g in objects.ToArray()) Wake(g);
			if (!additive) foreach (MonoBehaviour mb in Live<MonoBehaviour>()) Call(mb, "OnLevelWasLoaded", index, true);
		}

		static void Fail(Exception e) {
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			log.Add("Exception: " + e.GetType().Name + ": " + e.Message);
			Console.WriteLine(e);
		}

		// Messages: the most derived method of that name, any visibility, with or without the parameter.
		static Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static MethodInfo Method(Type type, string name, bool hasArg) {
			MethodInfo m;
			if (methods.TryGetValue((type, name, hasArg), out m)) return m;
			for (Type t = type; m == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (c.Name == name && !c.IsGenericMethod && c.GetParameters().Length <= 1 && (m == null || c.GetParameters().Length == (hasArg ? 1 : 0))) m = c;
			return methods[(type, name, hasArg)] = m;
		}
		internal static object Invoke(MonoBehaviour mb, string name, object arg, bool hasArg, out bool found) {
			MethodInfo m = Method(mb.GetType(), name, hasArg);
			found = m != null;
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object a = ps.Length == 0 ? null : arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null);
			try { return m.Invoke(mb, ps.Length == 0 ? null : new[] { a }); }
			catch (Exception e) { Fail(e); return null; }
		}
		internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false) {
			bool found;
			if (Invoke(mb, name, arg, hasArg, out found) is IEnumerator it) Run(mb, it, null);
			return found;
		}
		internal static bool Send(GameObject g, string name, object arg) {
			bool any = false;
			if (g && g.activeInHierarchy)
				foreach (Component c in g.comps.ToArray()) if (c is MonoBehaviour mb && !mb.dead) any |= Call(mb, name, arg, arg != null);
			return any;
		}

		// Coroutines
		internal static Coroutine Run(MonoBehaviour mb, IEnumerator it, string method) {
			Coroutine c = new Coroutine { mb = mb, it = it, method = method };
			if (!mb.go.activeInHierarchy || mb.dead) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				c.done = true;
				return c;
			}
			routines.Add(c);
			Step(c);
			return c;
		}
		static void Step(Coroutine c) {
			if (c.running || c.done) return;
			c.frame = Time.frameCount;
			c.running = true;
			bool more;
			try { more = c.it.MoveNext(); } catch (Exception e) { Fail(e); more = false; }
			c.running = false;
			if (c.done) return;
			if (!more) {
				c.done = true;
				routines.Remove(c);
				foreach (Coroutine p in routines.ToArray()) if (p.wait == c) Step(p);
				return;
			}
			c.wait = c.it.Current;
			if (c.wait is WaitForSeconds w) c.until = Time.t + w.seconds;
		}
		/// <summary>
		/// Only WaitForSeconds, WaitForFixedUpdate and an unfinished Coroutine hold a coroutine
		/// back. Any other yielded value, null included, resumes it on the next frame's Update
		/// pass, so yield instructions that Unity times specially, such as WaitForEndOfFrame, get
		/// no special timing here.
		/// </summary>
		static void Resume(bool fixedStep) {
			foreach (Coroutine c in routines.ToArray()) {
				if (c.done || c.frame == Time.frameCount || fixedStep != c.wait is WaitForFixedUpdate) continue;
				if (c.wait is WaitForSeconds && Time.t + 1e-5 < c.until) continue;
				if (c.wait is Coroutine n && !n.done) continue;
				Step(c);
			}
		}
		internal static void Stop(MonoBehaviour mb, string method) {
			foreach (Coroutine c in routines.ToArray())
				if (c.mb == (object)mb && (method == null || c.method == method)) { c.done = true; routines.Remove(c); }
		}

		// Components, activation, destruction
		internal static Component Add(GameObject g, Type t) {
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (!r.type.IsAbstract && g.GetComponent(r.type) == null && !Array.Exists(typeof(Object).Assembly.GetTypes(), x => x.BaseType == r.type)) Add(g, r.type);
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = g;
			g.comps.Add(c);
			if (t.Assembly != typeof(Object).Assembly) foreach (FieldInfo f in Fields(t, true)) if (f.GetValue(c) == null) f.SetValue(c, Empty(f.FieldType, 0));
			Wake(g);
			return c;
		}
		static void Wake(GameObject g) {
			if (building) return;
			foreach (Component c in g.comps.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb.awoken || mb.dead || !g.activeInHierarchy) continue;
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.enabled && !mb.dead && g.activeInHierarchy) Call(mb, "OnEnable");
			}
		}
		internal static void Activated(GameObject g, bool was) { if (was != g.activeInHierarchy) Changed(g, !was); }
		static void Changed(GameObject g, bool now) {
			foreach (Component c in g.comps.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb.dead) continue;
				if (!now) { Stop(mb, null); if (mb.awoken && mb.enabled) Call(mb, "OnDisable"); }
				else if (mb.awoken && mb.enabled) Call(mb, "OnEnable");
			}
			if (now) Wake(g);
			foreach (Transform t in g.tr.children.ToArray()) if (t.go.self && !t.go.dead) Changed(t.go, now);
		}
		internal static void Collect(GameObject g, Type t, bool inactive, List<Component> l, bool first) {
			if (g.dead || (!inactive && !g.activeInHierarchy)) return;
			foreach (Component c in g.comps) if (!c.dead && t.IsInstanceOfType(c)) { l.Add(c); if (first) return; }
			foreach (Transform ch in g.tr.children) { Collect(ch.go, t, inactive, l, first); if (first && l.Count > 0) return; }
		}
		internal static void Kill(Object o) {
			if (o is null || o.dead) return;
			if (o is GameObject g) {
				bool act = g.activeInHierarchy;
				foreach (Transform ch in g.tr.children.ToArray()) Kill(ch.go);
				foreach (Component c in g.comps.ToArray()) Drop(c, act);
				if (g.tr.par != null) g.tr.par.children.Remove(g.tr);
				g.dead = true;
				objects.Remove(g);
			} else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component c) { Drop(c, c.go.activeInHierarchy); c.go.comps.Remove(c); }
			else o.dead = true;
		}
		static void Drop(Component c, bool active) {
			if (c.dead) return;
			if (c is MonoBehaviour mb) {
				if (mb.awoken && active && mb.enabled) Call(mb, "OnDisable");
				if (mb.awoken) Call(mb, "OnDestroy");
				Stop(mb, null);
				invokes.RemoveAll(v => v.mb == (object)mb);
			}
			c.dead = true;
		}

		// Serialization: Unity's defaults for AddComponent and the copy made by Instantiate.
		static Dictionary<(Type, bool), FieldInfo[]> fields = new Dictionary<(Type, bool), FieldInfo[]>();
		static FieldInfo[] Fields(Type type, bool game) {
			FieldInfo[] r;
			if (fields.TryGetValue((type, game), out r)) return r;
			List<FieldInfo> l = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				if (game && t.Assembly == typeof(Object).Assembly) break;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!game || (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))) l.Add(f);
			}
			return fields[(type, game)] = l.ToArray();
		}
		static bool Plain(Type t) {
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}
		static bool Serializable(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Plain(t);
		}
		static object New(Type t) {
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}
		static object Empty(Type t, int depth) {
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (!Plain(t) || depth > 6) return null;
			object o = New(t);
			if (t.Assembly != typeof(Object).Assembly) foreach (FieldInfo f in Fields(t, true)) if (f.GetValue(o) == null) f.SetValue(o, Empty(f.FieldType, depth + 1));
			return o;
		}
		static object Dup(object v, Dictionary<object, object> map, int depth) {
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object m;
			if (v is Object) return map.TryGetValue(v, out m) ? m : v;
			if (depth > 7) return v;
			if (v is Array a) {
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Dup(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(Dup(e, map, depth + 1));
				return n;
			}
			if (!Plain(v.GetType())) return v;
			object o = New(v.GetType());
			bool game = v.GetType().Assembly != typeof(Object).Assembly;
			foreach (FieldInfo f in Fields(v.GetType(), game)) f.SetValue(o, game || Serializable(f.FieldType) ? Dup(f.GetValue(v), map, depth + 1) : f.GetValue(v));
			return o;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation) {
			if (!original) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null) {
				Object o = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject root = Copy(src, null, map, made);
			root.name = src.name + "(Clone)";
			root.self = src.self || src.prefab;
			root.tr.lp = position ?? src.tr.position;
			root.tr.lr = position != null ? rotation : src.tr.rotation;
			foreach (var kv in new List<KeyValuePair<object, object>>(map)) {
				if (!(kv.Key is Component s) || s is Transform) continue;
				Component d = (Component)kv.Value;
				bool game = s.GetType().Assembly != typeof(Object).Assembly;
				if (s is Behaviour b) ((Behaviour)d).on = b.on;
				foreach (FieldInfo f in Fields(s.GetType(), game)) f.SetValue(d, Dup(f.GetValue(s), map, game ? 0 : 99));
				if (!game) d.OnCloned(s);
			}
			foreach (GameObject g in made) Wake(g);
			return (Object)map[original];
		}
		static GameObject Copy(GameObject s, Transform parent, Dictionary<object, object> map, List<GameObject> made) {
			GameObject g = new GameObject(s.name) { tag = s.tag, layer = s.layer, self = s.self };
			made.Add(g);
			map[s] = g; map[s.tr] = g.tr;
			g.tr.lp = s.tr.lp; g.tr.lr = s.tr.lr; g.tr.ls = s.tr.ls;
			if (parent != null) { g.tr.par = parent; parent.children.Add(g.tr); }
			foreach (Component c in s.comps)
				if (!(c is Transform) && !c.dead) { Component n = (Component)Activator.CreateInstance(c.GetType(), true); n.go = g; g.comps.Add(n); map[c] = n; }
			foreach (Transform ch in s.tr.children) if (!ch.go.dead) Copy(ch.go, g.tr, map, made);
			return g;
		}
	}
}
