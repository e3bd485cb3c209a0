/*
 * A cubic Bezier curve over four points, evaluated in Bernstein form: t = 0 gives origin, t = 1
 * gives destination, and the control points only pull the curve toward them. DrawGizmo draws the
 * curve as the given number of straight segments.
 */
using UnityEngine;
using System.Collections;

public class Bezier {
  public Vector3 origin;
  public Vector3 controlPoint1;
  public Vector3 controlPoint2;
  public Vector3 destination;

  public Bezier(Vector3 origin, Vector3 controlPoint1, Vector3 controlPoint2, Vector3 destination) {
    this.origin = origin;
    this.controlPoint1 = controlPoint1;
    this.controlPoint2 = controlPoint2;
    this.destination = destination;
  }

  public Vector3 Evaluate(float t) {
    float u = 1 - t;
    return u*u*u*origin + 3*u*u*t*controlPoint1 + 3*u*t*t*controlPoint2 + t*t*t*destination;
  }

  public void DrawGizmo(int segments) {
    Vector3 last = origin;
    for (int i = 1; i <= segments; i++) {
      Vector3 next = Evaluate((float)i / segments);
      Gizmos.DrawLine(last, next);
      last = next;
    }
  }
}
