/*
 * Measures time elapsed since construction, in game time or, when realTime is set, in real time,
 * which keeps running while the game is paused; converting to bool tells whether it is still
 * running, and a zero duration counts as complete.
 */
using UnityEngine;
using System.Collections;

public class Timer {
	private float start;
	private float duration;
	private bool realTime;

	public Timer( float duration ) : this( duration, false ) {
	}

	public Timer( float duration, bool realTime ) {
		this.duration = duration;
		this.realTime = realTime;
		start = now;
	}

	private float now {
		get { return realTime ? Time.realtimeSinceStartup : Time.time; }
	}

	public float time {
		get { return now - start; }
	}

	public float progress {
		get { return duration > 0f ? Mathf.Clamp01( time / duration ) : 1f; }
	}

	public static implicit operator bool( Timer t ) {
		return (object)t != null && t.time < t.duration;
	}
}
