/*
 * Moves this object every frame to a point distToChar back along world -Z and heightOffset above
 * the character's control position. It uses 5 and 0.4 while no tagged CameraControl is found. The
 * loop in Start never exits on its own.
 */
using UnityEngine;
using System.Collections;

public class SetCamPoint : MonoBehaviour {

  public Char c;

  public float distToChar {get {return camControl == null ? 5 : camControl.distToChar;}}
  public float heightOffset {get{return camControl == null ? 0.4f : camControl.heightOffset;}}

  CameraControl _camControl;
  CameraControl camControl {get {
    if (_camControl == null)_camControl = Utils.GetComponentWithTag<CameraControl>("CameraControl");
    return _camControl;
  }}

  IEnumerator Start() {
    while (true) {
      transform.position = c.control.position + (-Vector3.forward*distToChar) + new Vector3(0,heightOffset,0);
      yield return null;
    }
  }
}
