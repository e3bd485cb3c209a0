/*
 * Turns a cubic Bezier curve into an easing function. Bez2D stores the curve as two cubic
 * polynomials in t, one for x and one for y; for a given x it solves x(t) = x with Newton steps
 * and returns y(t). EasingFunction wraps a curve from (0,0) to (1,1) and hands out shared preset
 * instances, with Create returning null for any type it has no case for.
 */
using UnityEngine;

internal class Bez2D
{
	public static float bezierLengthPrecision = 100.0f;
	public static int refinementIterations = 5;
	public static float veryLargeNumber = 10000000.0f;

	private float A, B, C, D, E, F, G, H;

	public Bez2D(Vector2 controlPoint1, Vector2 controlPoint2)
	{
		Init(new Vector2(0,0), new Vector2(1,1), controlPoint1, controlPoint2);
	}

	public Bez2D(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2)
	{
		Init(start, end, controlPoint1, controlPoint2);
	}

	private void Init(Vector2 start, Vector2 end, Vector2 controlPoint1, Vector2 controlPoint2)
	{
		float x0 = start.x;
		float y0 = start.y;
		float x1 = controlPoint1.x;
		float y1 = controlPoint1.y;
		float x2 = controlPoint2.x;
		float y2 = controlPoint2.y;
		float x3 = end.x;
		float y3 = end.y;
		// Power-basis coefficients: x(t) = A t³ + B t² + C t + D, and E..H do the same for y. For
		// the easeInOut controls (0.42,0),(0.58,1) this gives A = 0.52, B = -0.78, C = 1.26, D =
		// 0.
		A = x3 - 3 * x2 + 3 * x1 - x0;
		B = 3 * x2 - 6 * x1 + 3 * x0;
		C = 3 * x1 - 3 * x0;
		D = x0;
		E = y3 - 3 * y2 + 3 * y1 - y0;
		F = 3 * y2 - 6 * y1 + 3 * y0;
		G = 3 * y1 - 3 * y0;
		H = y0;
	}

	public float BezierFunction(float x)
	{
		// Newton iteration from t = x. slopeFromT gives 1/x'(t), clamped so a flat spot in x(t)
		// cannot cause an infinite step, and t is clamped into [0,1] after each step. For
		// easeInOut at x = 0.5, x(0.5) is already 0.5, so t stays 0.5 and y(0.5) = 0.5.
		var t = x;
		for (int i = 0; i < refinementIterations; i++)
		{
			var xPatial = xFromT(t);
			var slope = slopeFromT(t);
			if (slope < -veryLargeNumber)
			{
				slope = -veryLargeNumber;
			}
			else if (slope > veryLargeNumber)
			{
				slope = veryLargeNumber;
			}
			t -= (xPatial - x) * slope;
			t = Mathf.Clamp(t, 0, 1);
		}
		var y = yFromT(t);
		return y;
	}

	public float slopeFromT(float t)
	{
		return 1.0f / (3 * A * t * t + 2 * B * t + C);
	}

	public float xFromT(float t)
	{
		float x = A * (t * t * t) + B * (t * t) + C * t + D;
		return x;
	}

	public float yFromT(float t)
	{
		float y = E * (t * t * t) + F * (t * t) + G * t + H;
		return y;
	}
}

public class EasingFunction
{
	private Bez2D curve;

	public EasingFunction(Vector2 control1, Vector2 control2)
	{
		curve = new Bez2D(control1, control2);
	}

	public static readonly EasingFunction easeOut = new EasingFunction(new Vector2(0.4f, 0.9f), new Vector2(0.5f, 0.9f));
	public static readonly EasingFunction easeIn = new EasingFunction(new Vector2(0.9f, 0.4f), new Vector2(0.9f, 0.5f));
	public static readonly EasingFunction easeInOut = new EasingFunction(new Vector2(0.42f, 0), new Vector2(0.58f, 1.0f));
	public static readonly EasingFunction easeInOutMild = new EasingFunction(new Vector2(0.1f, 0.0f), new Vector2(0.9f, 1.0f));

	
	public float Ease(float val)
	{
		return curve.BezierFunction(val);
	}

	public static EasingFunction Create(EasingType type)
	{
		switch (type)
		{
		case EasingType.easeIn:
			return EasingFunction.easeIn;
		case EasingType.easeOut:
			return EasingFunction.easeOut;
		case EasingType.easeInOut:
			return EasingFunction.easeInOut;
		case EasingType.easeInOutMild:
			return EasingFunction.easeInOutMild;
		}
		return null;
	}
}
