/*
 * Camera that reports this transform's position, forward and up unchanged and caches the Transform
 * on first use. CamDirector moves it to freeze the view.
 */
using UnityEngine;

public class FrozenCam : CameraScript {
  Transform _trans;
  Transform trans {get {
    if (_trans == null) _trans = transform;
    return _trans;
  }}

  public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up) {
    pos = trans.position;
    forward = trans.forward;
    up = trans.up;
  }
}
