/*
 * Collects the camera components on this object and offers paired To and From calls that
 * cross-fade the CameraControl to a fixed, traffic or frozen camera script and back to null over a
 * given time. Awake registers the zoom and offset scripts as additive cameras and builds a child
 * FrozenCam. Each pair passes the same integer to CrossFade, so a From call undoes the fade its To
 * call started.
 */
using UnityEngine;

public class CamDirector : MonoBehaviour {

  public CamZoom zoomControl {get;private set;}
  public CamOffset offset {get;private set;}
  
  [HideInInspector] public PlayCam playCam;
  [HideInInspector] public CameraControl control;
  
  FrozenCam frozen;
  private FixedCam currentFixed;

  void Awake() {
    control = GetComponent<CameraControl>();
    offset = GetComponent<CamOffset>();
    zoomControl = GetComponent<CamZoom>();

    GameObject frozenHolder = new GameObject("FrozenCamera");
    frozenHolder.transform.parent = this.transform;
    frozen = frozenHolder.AddComponent<FrozenCam>();

    control.AddAdditiveCamera(zoomControl);
    control.AddAdditiveCamera(offset);
  }

  public Coroutine FromFixedCam(float time) {
    currentFixed = null;
    return control.CrossFade(null,time,2,EasingType.easeInOut);
  }

  /// <summary>
  /// If the camera is already current, no fade starts and null is returned. FromFixedCam clears
  /// currentFixed, so a later call with the same camera fades again.
  /// </summary>
  public Coroutine ToFixedCam(FixedCam cam, float time) {
    if (cam != currentFixed) {
      currentFixed = cam;
      return control.CrossFade(cam,time,2,EasingType.easeInOut);
    }
    return null;
  }

  public Coroutine ToTrafficCam(TrafficCam script, float time) {
    script.FadeIn(time);
    return control.CrossFade(script,time,3,EasingType.easeInOut);
  }

  public Coroutine FromTrafficCam(TrafficCam script, float time) {
    script.FadeOut(time);
    return control.CrossFade(null,time,3,EasingType.easeInOut);
  }
  
  public Coroutine FreezeCam() {
    // The affected camera's pose is copied into the frozen holder first, so the view holds exactly
    // where it was while fading over 0.2 seconds.
    Transform affectedTrans = control.affectedCamera.transform;
    frozen.transform.position = affectedTrans.position;
    frozen.transform.rotation = affectedTrans.rotation;
    return control.CrossFade(frozen,0.2f,4,EasingType.easeInOut);
  }
  
  public Coroutine UnfreezeCam() {
    return control.CrossFade(null,0.2f,4,EasingType.easeInOut);
  }
}
