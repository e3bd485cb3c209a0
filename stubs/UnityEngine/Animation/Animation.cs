// Stand-in for Unity's engine: Animation, AnimationState, AnimationClip, AnimationEvent, WrapMode (time, weights, events; no poses).
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine {
	/// <summary>
	/// Unity's WrapMode also has Default (0) and Clamp (the same value as Once); this stub leaves
	/// them out.
	/// </summary>
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public class AnimationEvent {
		public float time;
		public string functionName, stringParameter;
	}
	public class AnimationClip : Object {
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public float length { get; private set; }
		public WrapMode wrapMode;
		/// <summary>
		/// Unity's AnimationClip has no constructor taking a name and length; there the length
		/// follows from the clip's curves, while here it is fixed at construction.
		/// </summary>
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		public void AddEvent(AnimationEvent evt) { events.Add(evt); events.Sort((a, b) => a.time.CompareTo(b.time)); }
	}
	public class AnimationState : TrackedReference {
		public string name;
		public AnimationClip clip { get; internal set; }
		public bool enabled;
		public float time, speed = 1, weight;
		public int layer;
		internal WrapMode wrapMode;
		internal float target, rate;
		internal bool stopAtTarget, fresh;
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return length > 0 ? time / length : 1; } set { time = value * length; } }
		public float normalizedSpeed { get { return length > 0 ? speed / length : 0; } set { speed = value * length; } }
		internal bool loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
		internal bool done { get { return !loops && (speed >= 0 ? time >= length : time <= 0); } }
		internal void Stop() { enabled = stopAtTarget = false; time = weight = rate = 0; }
		internal void Start(bool rewindDone) { if (!enabled || rewindDone && done) { time = speed >= 0 ? 0 : length; fresh = true; } enabled = true; stopAtTarget = false; }
		internal void Fade(float to, float fade, bool stop) { float r = target == to ? rate : 0; target = to; stopAtTarget = stop; if (fade <= 0 || weight == to) { weight = to; rate = 0; if (stop) Stop(); } else rate = Math.Max(r, Math.Abs(to - weight) / fade); }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
		internal void Step(float dt, GameObject go) {
			float prev = time, t = time + dt * speed, L = length;
			if (!loops) t = Mathf.Clamp(t, 0, L);
			time = t;
			float lo = Math.Min(prev, t), hi = Math.Max(prev, t); bool inc = fresh; fresh = false;
			if (hi > lo || inc)
				foreach (AnimationEvent e in clip.events.ToArray()) {
					if (!loops || L <= 0) { if ((e.time > lo || inc && e.time == lo) && e.time <= hi) Send(go, e); continue; }
					for (float k = Mathf.Ceil((lo - e.time) / L); k * L + e.time <= hi; k++) if (k * L + e.time > lo || inc) Send(go, e);
				}
			if (rate > 0) {
				weight = weight < target ? Math.Min(target, weight + rate * dt) : Math.Max(target, weight - rate * dt);
				if (weight == target) { rate = 0; if (stopAtTarget) Stop(); }
			}
		}
		/// <summary>
		/// A missing receiver is ignored silently here, whereas Unity logs an error for an
		/// animation event that has no receiver.
		/// </summary>
		static void Send(GameObject go, AnimationEvent e) { go.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver); }
	}
	public class Animation : Behaviour, IEnumerable {
		internal List<AnimationState> states = new List<AnimationState>();
		public AnimationState this[string name] { get { foreach (AnimationState s in states) if (s.name == name) return s; return null; } }
		public void AddClip(AnimationClip clip, string newName) {
			AnimationState s = this[newName];
			if (s == null) states.Add(s = new AnimationState { name = newName });
			s.clip = clip; s.wrapMode = clip.wrapMode;
		}
		void StopLayer(AnimationState s, float fade) { foreach (AnimationState o in states) if (o != s && o.layer == s.layer && o.enabled) o.Fade(0, fade, true); }
		public bool Play(string animation) {
			AnimationState s = this[animation]; if (s == null) return false;
			StopLayer(s, 0); s.Start(true); s.Fade(1, 0, false);
			return true;
		}
		public void CrossFade(string animation, float fadeLength = 0.3f) {
			AnimationState s = this[animation]; if (s == null) return;
			StopLayer(s, fadeLength); s.Start(true); s.Fade(1, fadeLength, false);
		}
		public void Blend(string animation, float targetWeight = 1, float fadeLength = 0.3f) {
			AnimationState s = this[animation]; if (s == null) return;
			s.Start(false); s.Fade(targetWeight, fadeLength, false);
		}
		public void Stop() { foreach (AnimationState s in states) s.Stop(); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) s.Stop(); }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled && (s.wrapMode == WrapMode.ClampForever || !s.done); }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		internal override void OnCloned(Component source) { List<AnimationState> l = new List<AnimationState>(); foreach (AnimationState s in states) l.Add(s.Copy()); states = l; }
	}
	public static partial class Engine {
		static partial void ResetAnimation() { }
		static partial void AnimationStep() {
			foreach (Animation a in Live<Animation>()) if (a.enabled) foreach (AnimationState s in a.states.ToArray()) if (s.enabled) s.Step(Time.deltaTime, a.gameObject);
		}
	}
}
