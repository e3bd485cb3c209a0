/*
 * Runs one pan at a time, moving a stored pose from end A to end B over pan.time with easing, and
 * reports that stored pose as its camera output. Each end comes from a CameraScript's raw pose if
 * one is set and otherwise from a Transform. Both ends are read again every frame, so moving ends
 * are followed. CamPan holds the data for a single pan.
 */
using UnityEngine;
using System.Collections;

public class PanCamera : CameraScript {
  bool panning = false;
  Vector3 pos, fwd, up;
  EasingFunction ease;
  bool interupt = false;

  void Awake() {
    ease = EasingFunction.easeInOut;
  }

  public Coroutine Pan(CamPan pan) {
    // While a pan runs, further calls start nothing and return null. A caller that yields on null
    // waits only one frame.
    if (!panning) return StartCoroutine(DoPan(pan));
    return null;
  }

  public void Interupt() {
    // The flag is cleared only when DoPan ends. An interrupt sent with no pan running therefore
    // stops the next pan at once.
    interupt = true;
  }

  IEnumerator DoPan(CamPan pan) {
    panning = true;
    var t = new Timer(pan.time);
    while(t && !interupt) {
      Vector3 posA = Vector3.zero;
      Vector3 posB = Vector3.zero;
      Vector3 fwdA = Vector3.zero;
      Vector3 fwdB = Vector3.zero;
      Vector3 upA = Vector3.zero;
      Vector3 upB = Vector3.zero;
      if (pan.scriptA != null) {
        pan.scriptA.GetRawPositionAndLookVector(ref posA, ref fwdA, ref upA);
      } else {
        posA = pan.transA.position;
        fwdA = pan.transA.forward;
        upA = pan.transA.up;
      }
      if (pan.scriptB != null) {
        pan.scriptB.GetRawPositionAndLookVector(ref posB, ref fwdB, ref upB);
      } else {
        posB = pan.transB.position;
        fwdB = pan.transB.forward;
        upB = pan.transB.up;
      }

      // The same eased progress blends all three vectors. fwd and up are lerped, not slerped, so
      // they are not unit length midway.
      pos = Vector3.Lerp(posA,posB,ease.Ease(t.progress));
      fwd = Vector3.Lerp(fwdA,fwdB,ease.Ease(t.progress));
      up = Vector3.Lerp(upA,upB,ease.Ease(t.progress));

      yield return null;
    }
    interupt = false;
    panning = false;
  }

  public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up) {
    pos = this.pos;
    fwd = this.fwd;
    up = this.up;
  }
}

[System.Serializable]
public class CamPan {
  public Transform transA;
  public Transform transB;
  public CameraScript scriptA;
  public CameraScript scriptB;
  public float time;
  public bool useFade = true;
  public bool interuptAble = true;
}
