/*
 * A special move plays a single punch animation with the controls locked and then fades it out.
 * Action never sets lethality itself. The "StartLethal" and "EndLethal" messages switch the
 * collider, and "HitGround" spawns the impact effect and sound. Each hit passes 15 damage to the
 * enemy, and there is no abort, so the punch keeps hitting for its full length.
 */
using UnityEngine;
using System.Collections;

public class GroundPunch : SpecialMove, CloseRangeWeapon {
  string anim_punch = "specialmove1";

  Damage damage = new Damage(15, new Vector3(20, 0, 0), true, false, Damage.Type.Other);
  MeleeCollider collider;

  public GroundPunch(CharWeaponControl weapControl, Char character, MeleeCollider meleeCollider) 
    : base(weapControl, character) {
    collider = meleeCollider;
    collider.master = this;
    collider.gameObject.SetActiveRecursively(false);
  }

  public override Weapons name { get { return Weapons.GroundPunch; } }

  public override WeaponType weaponType { get { return WeaponType.CloseRange; } }

  public override bool useWhileCrouching { get { return false; } }

  /// <summary>
  /// Allowed only when a ray cast 3 units straight up from the character hits nothing in the given
  /// layer mask.
  /// </summary>
  protected override bool allowActivation {
    get {
      return !Physics.Raycast(c.control.position, Vector3.up, 3, 256);
    }
  }

  protected override IEnumerator Action() {
    c.controls.DisallowControls();

    collider.gameObject.SetActiveRecursively(true);
    collider.Activate();

    c.anim.CrossFade(anim_punch);
    while (c.anim[anim_punch].normalizedTime < 1)
      yield return null;

    c.anim.Blend(anim_punch, 0, c.animProperties.GetFadeInTime(anim_punch));
    yield return new WaitForSeconds(c.animProperties.GetFadeInTime(anim_punch));
    c.anim.Stop(anim_punch);

    c.controls.AllowControls();
    collider.gameObject.SetActiveRecursively(false);
  }

  public void HitEnemy(Enemy target, Vector3 collTarget) {
    target.DoDamage(damage);
  }

  public void HitPlayer() { }

  public override void ReceiveMessage(string message) {
    switch (message) {
    case "StartLethal":
      collider.lethal = true;
      break;
    case "EndLethal":
      collider.lethal = false;
      break;
    // The effect goes at the bottom centre of the character's bounds, which is the centre minus
    // half the height; a centre y of 1 and a height of 2 give y 0. The effect is parented to the
    // character's parent, not to the character.
    case "HitGround":
      GameObject go = (GameObject)GameObject.Instantiate(
        c.projectiles.groundPunchEffect,
        c.control.bounds.center + Vector3.down * (c.control.bounds.size.y / 2),
        Quaternion.identity);
      go.transform.parent = c.transform.parent;

      ManagedAudio.GetClip("GroundPunch_HitGround").PlayOnce(collider.transform.position);
      break;
    }
  }
}
