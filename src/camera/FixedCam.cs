/*
 * Camera at this transform that looks mostly along world forward, turning its yaw with the
 * character's velocity and easing that direction over about a second.
 */
using UnityEngine;

public class FixedCam : CameraScript {
  Char _character;
  Char character {get {
    if (_character == null) _character = Utils.GetComponentWithTag<Char>("Char");
    return _character;
  }}

  Vector3 rotationVelocity = Vector3.zero;
  float rotEasing = 1f;
  float rotTiltAmount = 0.05f;

  public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up) {
    up = Vector3.up;
    pos = transform.position;

    // With velocity (10,0,0) the raw direction is (0.5,0,1) normalized, about 27 degrees to the
    // right. The y part is dropped next, so the camera only turns horizontally.
    var raw = (Vector3.forward + character.control.velocity*rotTiltAmount).normalized;

    fwd = Vector3.SmoothDamp(fwd,new Vector3(raw.x,0,raw.z),ref rotationVelocity,rotEasing);
  }
}
