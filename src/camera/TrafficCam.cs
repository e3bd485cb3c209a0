/*
 * Camera that moves along a Bezier curve from the follow point behind the character to a point set
 * by positionOffset. fadeProgress, from 0 to 1, is the position along that curve. FadeIn and
 * FadeOut ease fadeProgress toward 1 or 0, and AimCamera glides the lookAt offset to a new value
 * over 2.5 seconds. Each frame the incoming pose is blended toward the curve point and the look
 * target.
 */
using UnityEngine;
using System.Collections;

public class TrafficCam : CameraScript {
  public bool useRealTime = true;
  public Vector3 lookAt = new Vector3(5, 0, 4);
  public Vector3 positionOffset = new Vector3(-5, 3, 0);
  public float targetPosBlending = 0.7f;
  public float positionEasing = 0.66f;
  public float orientationEasing = 0.66f;

  public Vector3 defaultLookAt {get;private set;}

  protected void Awake() {
    // Keeps the inspector value of lookAt before AimCamera changes it.
    defaultLookAt = lookAt;
  }

  Transform character;
  Bezier path = null;
  float fadeProgress;
  Vector3 rawPos = Vector3.zero;
  Vector3 rawFwd = Vector3.forward;

  Vector3 startingOffset = Vector3.zero;

  protected void Start() {
    var c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
    character = c.groundControl.transform;
    var scp = c.GetComponentInChildren<SetCamPoint>();
    // Matches SetCamPoint's placement, heightOffset up and distToChar back along -Z, so the curve
    // starts at the follow point.
    startingOffset = new Vector3(0, scp.heightOffset, -scp.distToChar);
  }

  EasingFunction ease = EasingFunction.easeInOut;

  public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up) {
    var raw = character.position;

    var pointA = raw + startingOffset;
    // pointB uses positionOffset.y as an absolute height, not one relative to the character.
    var pointB = new Vector3(raw.x + positionOffset.x, positionOffset.y, raw.z + positionOffset.z);
    // pointC takes pointB's x and y and pointA's z, and it serves as both control points. With the
    // character at the origin and a start offset of (0,0.4,-5): A is (0,0.4,-5), B is (-5,3,0) and
    // C is (-5,3,-5).
    var pointC = pointB + new Vector3(0, 0, pointA.z - pointB.z);
    // lookAt.z is blended toward the character's z rather than added to it. With blending 0.7 and
    // raw.z 10, z is lerp(4,10,0.7) = 8.2.
    var lookAtPoint = new Vector3(raw.x + lookAt.x, raw.y + lookAt.y, Mathf.Lerp(lookAt.z, raw.z, targetPosBlending));

    path = new Bezier(pointA, pointC, pointC, pointB);
    rawPos = path.Evaluate(fadeProgress);
    rawFwd = (lookAtPoint - rawPos).normalized;

    // An easing of 0.66 closes two thirds of the remaining gap each frame, so how fast the camera
    // settles depends on frame rate.
    pos = Vector3.Lerp(pos,rawPos,positionEasing);
    fwd = Vector3.Lerp(fwd,rawFwd,orientationEasing);
    up = Vector3.up;

    // Stores the blended output so the gizmo shows what was actually used.
    rawPos = pos;
    rawFwd = fwd;
  }

  public Coroutine AimCamera(Vector3 target) {
    // The coroutine is started by name so StopCoroutine can cancel an earlier aim. A new aim
    // starts from wherever lookAt is now.
    StopCoroutine("_AimCamera");
    return StartCoroutine("_AimCamera",target);
  }

  IEnumerator _AimCamera(Vector3 v) {
    var start = lookAt;
    var end = v;
    var t = new Timer(2.5f);
    while (t) {
      lookAt = Vector3.Lerp(start,end,t.progress);
      yield return null;
    }
    lookAt = end;
  }

  public Coroutine FadeIn(float duration) {
    StopCoroutine("Fade");
    return StartCoroutine("Fade",new FadeInfo(1,duration));
  }

  public Coroutine FadeOut(float duration) {
    StopCoroutine("Fade");
    return StartCoroutine("Fade",new FadeInfo(0,duration));
  }

  struct FadeInfo {
    public float targetValue;
    public float duration;
    public FadeInfo(float targetValue, float duration) {this.targetValue = targetValue; this.duration = duration; }
  }

  IEnumerator Fade(FadeInfo info) {
    var start = fadeProgress;
    // useRealTime is passed to Timer. A restarted fade begins at the current fadeProgress, so
    // reversing midway does not jump.
    var t = new Timer(info.duration,useRealTime);
    while (t) {
      fadeProgress = Mathf.Lerp(start,info.targetValue,ease.Ease(t.progress));
      yield return null;
    }
    fadeProgress = info.targetValue;
  }

  void OnDrawGizmosSelected() {
    var scale = 0.25f;
    if (path != null) {
      Gizmos.color = Color.gray;
      Gizmos.DrawSphere(path.controlPoint1, 0.5f * scale);
      Gizmos.DrawSphere(path.controlPoint2, 0.5f * scale);
      Gizmos.DrawLine(path.origin, path.controlPoint1);
      Gizmos.DrawLine(path.destination, path.controlPoint2);

      Gizmos.color = Color.yellow;
      Gizmos.DrawSphere(path.origin, 1 * scale);
      Gizmos.DrawSphere(path.destination, 1 * scale);

      path.DrawGizmo(50);
    }

    Gizmos.color = Color.red;
    Gizmos.DrawLine(rawPos, rawPos + 1*10*rawFwd*scale);
  }
}
