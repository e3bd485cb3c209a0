/*
 * Plays the camPans list in order on a PanCamera that it adds to itself. It hard-cuts to that
 * camera on camLayer and cross-fades back when the list ends. A side coroutine watches for any key
 * while unpaused and, if the current pan allows it, fades to black, stops the pan and skips the
 * rest. Fades go through the static Fader, and only one runs at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanManager : MonoBehaviour {
  public List<CamPan> camPans;
  
  const int camLayer = 10;
  const float fadeOutTime = 0;
  const float fadeToBlackTime = 1f;
  
  bool panning = false;
  bool interupt = false;
  CamPan currentPan;
  
  PanCamera camScript;
  
  Char _c;
  Char c {get {
    if (!_c) _c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
    return _c;
  }}
  
  public bool isPanning {get {return panning;}}

  void Start() {
    camScript = gameObject.AddComponent<PanCamera>();
  }
  
  void Interupt() {
    if (currentPan.interuptAble)
      StartCoroutine(DoInterupt());
  }
  
  IEnumerator DoInterupt() {
    // Waits for the fade to black before stopping, so the cut is hidden. If another fade is
    // running, Fade returns null and this goes on after one frame. The fade back in is not waited
    // on.
    yield return Fade(fadeToBlackTime);
    interupt = true;
    camScript.Interupt();
    yield return null;
    Fade(0);
  }

  IEnumerator CheckInterupt() {
    while(panning) {
      // A timeScale of 0 is treated as paused, and keys pressed then are ignored.
      if (Input.anyKeyDown && Time.timeScale != 0) {
        Interupt();
      }
      yield return null;
    }
  }

  public Coroutine StartPans() {
    if (panning) return null;
    return StartCoroutine(DoPans());
  }

  IEnumerator DoPans() {
    panning = true;
    interupt = false;
    StartCoroutine(CheckInterupt());
    c.camDirector.control.HardCut(camScript, camLayer);
    foreach(var pan in camPans) {
      if (interupt) break;
      currentPan = pan;
      // Waits for the pan to finish. If the PanCamera was already panning, Pan returns null and
      // the loop moves on after a frame.
      yield return camScript.Pan(pan);
      if (pan.useFade) {
        yield return Fade(fadeToBlackTime);
        Fade(0);
      }
    }
    // fadeOutTime is 0, so this cross-fade on camLayer takes no time.
    c.camDirector.control.CrossFade(null,fadeOutTime,camLayer,EasingType.easeInOut);
    panning = false;
  }
  
  bool fading = false;
  /// <summary>
  /// DoFade always lasts 0.5 seconds, and the argument is the fader's target value.
  /// fadeToBlackTime, which is 1, arrives here as that target, and 0 fades back.
  /// </summary>
  Coroutine Fade(float to) {
    if (fading) return null;
    return StartCoroutine(DoFade(0.5f, to));
  }

  IEnumerator DoFade(float time, float to) {
    fading = true;
    Fader.color = Color.black;
    yield return Fader.FadeTo(to, time);
    fading = false;
  }
}
