/*
 * A grounded special move plays a start animation and then drives the character forward with a
 * lethal melee collider. The forward slide stops when the timer runs out, when something blocks
 * the path or the floor ends ahead, on an interrupt, or when a hit enemy survives. Action runs as
 * the coroutine started by SpecialMove.StartUse. HitEnemy, called by the collider, and Interupt
 * share the abort flag with Action's loop. The collider's game object is kept inactive except
 * while Action runs.
 */
using UnityEngine;
using System.Collections;

public class BackFlip : SpecialMove, CloseRangeWeapon {
  Damage damage = new Damage(20, new Vector3(5, 0, 0), true, false, Damage.Type.Other);
  MeleeCollider collider;

  const float activeTime = 2f;
  const float speed = 6f;

  const string anim_start = "specialmove1 - backflip start";
  const string anim_loop = "specialmove1 - backflip loop";

  bool abort = false;

  public BackFlip(CharWeaponControl weapControl, Char character, MeleeCollider meleeCollider) 
    : base(weapControl, character) {
    collider = meleeCollider;
    collider.master = this;
    collider.gameObject.SetActiveRecursively(false);
  }

  public override Weapons name { get { return Weapons.BackFlip; } }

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
  /// Returns true when either of two rays says stop. The first is cast 1 unit along the facing from
  /// 0.3 below the position and stops on anything in its layer mask. The second is cast 2 units
  /// down from one unit ahead and stops when it finds nothing, so the move halts at ledges.
  /// </summary>
  bool CheckObstruction() {
    bool front = Physics.Raycast(c.control.position + Vector3.down * 0.3f, c.control.direction, 1f, 18874624);
    bool behind = Physics.Raycast(c.control.position + c.control.direction, Vector3.down, 2f, 16777472);

    return front || !behind;
  }

  protected override IEnumerator Action() {
    c.controls.DisallowControls();
    // Reset on every run, since a previous run may have ended with abort set.
    abort = false;

    collider.gameObject.SetActiveRecursively(true);
    collider.Activate();

    c.anim.CrossFade(anim_start);
    while (c.anim[anim_start].normalizedTime < 1)
      yield return null;

    c.anim.Stop(anim_start);

    c.anim.CrossFade(anim_loop);
    collider.lethal = true;
    Timer t = new Timer(activeTime);
    // The loop runs while the timer t, built from activeTime (2 s), tests true and nothing stops
    // the move. The force is reapplied on each frame after the yield.
    while (t && !CheckObstruction() && !abort) {
      yield return null;

      c.groundControl.SetForce(c.control.direction * speed, false);
    }
    // Lethality and force are cleared on every exit path from the loop, not only on timeout.
    collider.lethal = false;
    c.groundControl.SetForce(Vector3.zero, false);

    c.anim.Blend(anim_loop, 0, c.animProperties.GetFadeInTime(anim_loop));
    yield return new WaitForSeconds(c.animProperties.GetFadeInTime(anim_loop));
    c.anim.Stop(anim_loop);

    c.controls.AllowControls();
    collider.gameObject.SetActiveRecursively(false);
  }

  /// <summary>
  /// A killed enemy re-arms the collider one frame later, so the slide can go on and hit others. A
  /// surviving enemy sets abort and ends the slide on the next loop check.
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

  public void HitPlayer() { }
}
