// Stand-in for Unity's engine: AudioClip (a named placeholder with a length) and AudioSource (plays for clip.length in game time).
using System;

namespace UnityEngine {
	public sealed class AudioClip : Object {
		float len;
		public float length { get { return len; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip { name = name, len = (float)lengthSamples / frequency };
		}
	}

	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop, mute, playOnAwake = true;
		bool playing, paused;
		float start, pausedAt, oneShotEnd = -1;
		float Speed { get { return Math.Abs(pitch) > 1e-6f ? Math.Abs(pitch) : 1e-6f; } }
		float Elapsed { get { return ((paused ? pausedAt : Time.time) - start) * Speed; } }
		public bool isPlaying {
			get { return playing && !paused && clip != null && (loop || Elapsed < clip.length) || Time.time < oneShotEnd; }
		}
		public float time {
			get { if (!playing || clip == null) return 0; float e = Elapsed; return loop && clip.length > 0 ? e % clip.length : Math.Min(e, clip.length); }
			set { start = (paused ? pausedAt : Time.time) - value / Speed; }
		}
		public void Play() { playing = true; paused = false; start = Time.time; }
		public void Stop() { playing = paused = false; oneShotEnd = -1; }
		public void Pause() { if (playing && !paused) { paused = true; pausedAt = Time.time; } }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length / Speed); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip; s.volume = volume; s.Play();
			Destroy(go, clip.length * Math.Max(Time.timeScale, 0.01f));
		}
	}
}
