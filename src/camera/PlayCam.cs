/*
 * Main follow camera: each frame it smooths its position toward this transform plus a velocity
 * lead and turns its look toward the character. Tuning values come from a tagged CameraControl,
 * with fallbacks while none is found. While swinging it drives CamZoom to pull back with speed and
 * keeps its look. On foot it adds a velocity-based look rotation and limits pitch. lastPos carries
 * the smoothed position between frames, and HardSetPos snaps it once.
 */
using UnityEngine;

public class PlayCam : CameraScript {
  public Char character;
  
  CameraControl _camControl;
  CameraControl camControl {get {
    if (_camControl == null)_camControl = Utils.GetComponentWithTag<CameraControl>("CameraControl");
    return _camControl;
  }}
  
  /// <summary>
  /// Each value falls back to a fixed default (1, zero, 60 degrees or 0) while no CameraControl is
  /// found. The tag lookup is retried on every access until one exists.
  /// </summary>
  public float walkCamEasing {get {return camControl ? camControl.walkCamEasing : 1f;}}
  public float swingCamEasing {get {return camControl ? camControl.swingCamEasing : 1f;}}
  public float swingCamZoom {get {return camControl ? camControl.swingCamZoom : 1f;}}
  public float rotationEasing {get {return camControl ? camControl.rotationEasing : 1f;}}
  public Vector2 rotationAmount {get {return camControl ? camControl.rotationAmount : Vector2.zero;}}
	public Vector2 velocityOffset {get {return camControl ? camControl.velocityOffset : Vector2.zero;}}
	public float fieldOfView {get {return camControl == null ? 60 : camControl.cameraFieldOfView;}}
	public float heightLookOffset {get {return camControl == null ? 0 : camControl.heightLookOffset;}}
  
  
  Vector3 velocity = Vector3.zero;
  Vector3 rotationVelocity = Vector3.zero;
  Vector3 lastPos = Vector3.zero;
  
  bool lastSwingControl = false;

  bool hardSet = false;
  Vector3 hardSetPos;

  Transform trans;

  void Awake() {
    trans = transform;
  }

  public void HardSetPos(Vector3 pos) {
    // The snap point is ten units back along world -Z from pos. It is applied at the end of the
    // next GetPositionAndLookVector call.
    hardSetPos = pos + -Vector3.forward*10;
    hardSet = true;
  }

  public override void GetFieldOfView(ref float fov) {
    fov = fieldOfView;
  }

  public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 fwd, ref Vector3 up) {
    // With velocity (4,2) and velocityOffset (0.5,0.25), the lead is (2,0.5,0). Its z is always
    // zero.
    var forwardVelocityOffset = new Vector3(character.control.velocity.x * velocityOffset.x,character.control.velocity.y * velocityOffset.y,0);
    var velocityRotation = Vector3.zero;
    
    var currentPosition = trans.position + forwardVelocityOffset;
    if (character.control.swingControl) {
      // Zoom is speed times swingCamZoom, negated and clamped to -5..0, so faster swings pull back
      // by up to five units. The zoom is not set while an offset is active.
      if (!character.camDirector.offset.active) character.camDirector.zoomControl.SetZoom(Mathf.Clamp(-(character.control.velocity.magnitude*swingCamZoom),-5,0),1);
    } else {
      // Zoom is reset to 0 only on the frame swinging ends. This is not a master call, so a master
      // zoom blocks both SetZoom calls.
      if (lastSwingControl) character.camDirector.zoomControl.SetZoom(0, 1);
      velocityRotation = new Vector3(character.control.velocity.x * rotationAmount.x, character.control.velocity.y * rotationAmount.y, 0);
    }
    lastSwingControl = character.control.swingControl;

    up = Vector3.up;

    // When the player is dead or dying, the target is the last position, so the camera eases to a
    // stop.
    if (!character.player.alive || character.player.dying) currentPosition = lastPos;
    pos = Vector3.SmoothDamp(lastPos, currentPosition, ref velocity, character.control.swingControl ? swingCamEasing : walkCamEasing);

    // The look is updated only on foot and while alive. Otherwise fwd keeps the value it came in
    // with.
    if (!character.control.swingControl && character.player.alive) {
      var wanted = (character.control.position + forwardVelocityOffset + velocityRotation + Vector3.up*heightLookOffset - pos).normalized;
      if (character.camDirector.offset.active) wanted = Vector3.forward;
      
      var raw = Vector3.SmoothDamp(fwd, wanted, ref rotationVelocity, rotationEasing);
      
      var flat = raw.FlattenY();
      float angle = Vector3.Angle(flat, raw);
      
      // This limits the angle between raw and its FlattenY result to 15 degrees. If raw is 30
      // degrees off, Slerp by 15/30 = 0.5 leaves fwd 15 degrees off.
      if (angle>15) fwd = Vector3.Slerp(flat, raw, 15/angle);
      else fwd = raw;
    }
    
    lastPos = pos;

    // The snap comes after lastPos is saved and overrides both values. velocity is zeroed so
    // smoothing restarts from rest.
    if (hardSet) {
      pos = hardSetPos;
      lastPos = hardSetPos;
      velocity = Vector3.zero;
      hardSet = false;
    }
  }
}
