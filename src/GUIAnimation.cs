/*
 * Base for GUI animations; the shorter Play overloads run the full 0 to 1 range, over
 * defaultDuration seconds when no duration is given.
 */
using UnityEngine;

[System.Serializable]
public abstract class GUIAnimation
{
	public abstract void Play(float duration, float from, float to);
	public void Play()
	{
		Play(defaultDuration, 0, 1);
	}

	public void Play(float duration)
	{
		Play(duration, 0, 1);
	}
	public abstract void Stop();
	public abstract void BeginAnimate();
	public abstract void EndAnimate();

	public float speed = 1.0f;
	public float defaultDuration = 0.4f;
}
