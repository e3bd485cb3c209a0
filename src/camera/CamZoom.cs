/*
 * Additive camera script that smooths a push or pull along the look direction, using the same
 * master-lock scheme as CamOffset.
 */
using UnityEngine;

public class CamZoom : AdditiveCameraScript {
  public float currentZoom {get{return wantedOffset;}}

  float wantedOffset;
	Vector3 velocity = Vector3.zero;
	Vector3 lastOffset = Vector3.zero;
	float damping;

  bool masterZoom;
  bool masterCall;

  public void SetZoom(float amount, float damping) {
    if (masterZoom && !masterCall) return;
    wantedOffset = amount;
    this.damping = damping;
  }

  public void SetZoom(float amount, float damping, bool masterZoom) {
    masterCall = masterZoom;
    this.masterZoom = masterZoom;
    SetZoom(amount,damping);
    masterCall = false;
  }

	public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up) {
		// Unlike CamOffset, this adds to the incoming offset. A zoom of -3 eases the camera three
		// units back along fwd, on top of earlier offsets.
		offset = Vector3.SmoothDamp(lastOffset, offset + fwd * wantedOffset, ref velocity, damping);
		lastOffset = offset;
	}
}
