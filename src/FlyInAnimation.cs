/*
 * Slides GUI drawing in from an offset: Play starts a coroutine moving a translation toward zero,
 * and BeginAnimate and EndAnimate wrap drawing in it, in that order.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FlyInAnimation : GUIAnimation {

	public Vector2 offset;
	public float delay;

	Vector2 actual = Vector2.zero;
	Matrix4x4 prev;
	public EasingType easing;

	public override void Play(float duration, float from, float to)
	{
		// from and to are fractions of the way from offset to zero, so offset (-300,0) over 0 to 1
		// slides from -300 to 0; actual is set now so the delay already shows the start.
		var actualFrom = Vector2.Lerp(offset, Vector2.zero, from);
		var actualTo = Vector2.Lerp(offset, Vector2.zero, to);
		actual = actualFrom;
		Coroutines.Run(Animate(actualFrom, actualTo, duration, EasingFunction.Create(easing), delay));
	}

	IEnumerator Animate(Vector2 src, Vector2 tgt, float duration, EasingFunction ef, float delay)
	{
		yield return new WaitForSeconds(delay);
		var timer = new Timer(duration);
		while (timer) {
			var frac = timer.progress;

			// A null easing leaves the motion linear.
			if (ef != null)
			{
				frac = ef.Ease(frac);
			}
			actual = Vector2.Lerp(src, tgt, frac);
			yield return null;
		}
		actual = tgt;
	}

	public override void Stop()
	{
		throw new System.Exception("Stop not supported");
	}

	public override void BeginAnimate()
	{
		prev = GUI.matrix;
		GUI.matrix = GUI.matrix * Matrix4x4.TRS(actual, Quaternion.identity, Vector3.one);
	}

	public override void EndAnimate()
	{
		GUI.matrix = prev;
	}
}
