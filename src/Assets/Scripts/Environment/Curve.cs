/*
 * Contract for a curve read by a float time: point, derivative, length, reparameterizing, closest
 * points, bounding box and a flipped Curve.
 */
using UnityEngine;

public interface Curve
{
    float length { get; }

    Vector3 Evaluate(float time);

    Vector3 Derivative(float time);

    float Reparameterize(float time, int iterations);

    /// <summary>
    /// distance is passed by ref, so the caller's value can change; time is returned through out.
    /// </summary>
    Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time);

    Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time);

    Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time);

    Bounds Boundingbox(int iterations);

    Curve Flipped();
}
