/*
 * A grounded spinning lunge driven by one animation and the "Begin" and "End" messages passed to
 * ReceiveMessage. Between those messages the collider is lethal and Action pushes the character
 * forward each frame. Action's first loop ends when the animation completes, when something blocks
 * the path or the floor ends, on an interrupt, or when a hit enemy survives. After that, motion
 * and lethality are cleared and the animation is left to finish before it fades out. The
 * collider's game object is active only while Action runs.
 */
using UnityEngine;
using System.Collections;

public class CorkScrew : SpecialMove, CloseRangeWeapon {
  string anim = "specialmove1";

  Damage damage = new Damage(20, new Vector3(5, 0, 0), true, false, Damage.Type.Other);

  const float speed = 6f;

  bool abort = false;
  bool spinning = false;
  MeleeCollider collider;

  public CorkScrew(CharWeaponControl weapControl, Char character, MeleeCollider meleeCollider) 
    : base(weapControl, character) {
    collider = meleeCollider;
    collider.master = this;
    collider.gameObject.SetActiveRecursively(false);
  }

  public override Weapons name { get { return Weapons.CorkScrew; } }

  public override WeaponType weaponType { get { return WeaponType.CloseRange; } }

  public override bool useWhileCrouching { get { return false; } }

  public override  bool allowPushBack { get { return false; } }

  protected override bool allowActivation {
    get {
      return
        !c.control.swingControl && 
        c.groundControl.isGrounded;
    }
  }

  /// <summary>
  /// Same check as the back flip. It is true when the forward ray hits its mask or the downward ray
  /// from one unit ahead finds no ground within 2 units.
  /// </summary>
  bool CheckObstruction() {
    bool front = Physics.Raycast(c.control.position + Vector3.down * 0.3f, c.control.direction, 1f, 18874624);
    bool behind = Physics.Raycast(c.control.position + c.control.direction, Vector3.down, 2f, 16777472);

    return front || !behind;
  }

  protected override IEnumerator Action() {
    c.controls.DisallowControls();
    abort = false;

    collider.gameObject.SetActiveRecursively(true);
    collider.Activate();

    c.anim.CrossFade(anim);
    // Force is applied only while spinning is set, so before the "Begin" message the character
    // does not move forward.
    while (c.anim[anim].normalizedTime < 1 && !CheckObstruction() && !abort) {
      yield return null;
      if (spinning)
        c.groundControl.SetForce(c.control.direction * speed, false);
    }

    // An early exit still lets the animation play to its end, but with no force and no lethality.
    // Clearing spinning here keeps a late "End" message from doing anything.
    collider.lethal = false;
    c.groundControl.SetForce(Vector3.zero, false);
    spinning = false;
    while (c.anim[anim].normalizedTime < 1)
      yield return null;

    c.anim.Blend(anim, 0, c.animProperties.GetFadeInTime(anim));
    yield return new WaitForSeconds(c.animProperties.GetFadeInTime(anim));
    c.anim.Stop(anim);

    c.controls.AllowControls();
    collider.gameObject.SetActiveRecursively(false);
  }

  /// <summary>
  /// A killed enemy re-arms the collider after one frame. A surviving enemy aborts the lunge.
  /// </summary>
  public void HitEnemy(Enemy target, Vector3 collTarget) {
    target.DoDamage(damage);
    if (target.dead)
      Coroutines.Run(ResetCollider());
    else 
      abort = true;
  }

  public override void Interupt() {
    abort = true;
  }

  IEnumerator ResetCollider() {
    yield return null;

    this.collider.Activate();
  }

  /// <summary>
  /// The spinning guards make a repeated "Begin" or "End" message a no-op.
  /// </summary>
  public override void ReceiveMessage(string message) {
    if (message == "Begin" && !spinning) {
      collider.lethal = true;
      spinning = true;
    }
    if (message == "End" && spinning) {
      c.groundControl.SetForce(Vector3.zero, false);
      collider.lethal = false;
      spinning = false;
    }
  }

  public void HitPlayer() { }
}
