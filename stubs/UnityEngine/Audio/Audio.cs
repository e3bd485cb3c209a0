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
		public bool loop;
		bool playing;
		float start;
		float Speed { get { return Math.Abs(pitch) > 1e-6f ? Math.Abs(pitch) : 1e-6f; } }
		float Elapsed { get { return (Time.time - start) * Speed; } }
		public bool isPlaying {
			get { return playing && clip != null && (loop || Elapsed < clip.length); }
		}
		public void Play() { playing = true; start = Time.time; }
		public void Stop() { playing = false; }
	}
}
