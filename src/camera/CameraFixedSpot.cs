/*
 * Camera set at this transform that aims at target when one is set and otherwise along the
 * transform's forward, always using the transform's up.
 */
using UnityEngine;

public class CameraFixedSpot : TargetedCameraScript {
  public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up) {
    pos = transform.position;
    if (target != null) {
      fwd = (target.position-pos).normalized;
    } else {
      fwd = transform.forward;
    }
    up = transform.up;
  }
}
