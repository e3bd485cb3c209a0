/*
 * Additive camera script that eases the camera toward an offset given in the camera's own frame,
 * with an optional master lock that blocks ordinary SetOffset calls.
 */
using UnityEngine;

public class CamOffset : AdditiveCameraScript {
  public Vector3 currentOffset {get{return wantedOffset;}}
  public bool active {get {return wantedOffset != Vector3.zero;}}
  
  Vector3 lastOffset;
  Vector3 wantedOffset;
  Vector3 velocity;
  float damping;

  bool masterOffset;
  bool masterCall;

  public void SetOffset(Vector3 amount, float damping) {
    // Once a master call has set masterOffset, plain calls are ignored until another
    // three-argument call passes false.
    if (masterOffset && !masterCall) return;
    wantedOffset = amount;
    this.damping = damping;
  }

  public void SetOffset(Vector3 amount, float damping, bool masterOffset) {
    masterCall = masterOffset;
    this.masterOffset = masterOffset;
    SetOffset(amount,damping);
    masterCall = false;
  }

  public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up) {
    // wantedOffset is rotated by the look direction, so (0,0,-2) eases two units back along fwd.
    // The incoming offset is replaced, not added to.
    offset = Vector3.SmoothDamp(lastOffset, Quaternion.LookRotation(fwd) * wantedOffset, ref velocity, damping);
    lastOffset = offset;
  }
}
