/*
 * A one-shot special move. It plays the activation animation with movement locked, fades it out,
 * restores movement and then starts throw mode through c.specialMoves.
 */
using UnityEngine;
using System.Collections;

public class ThrowMode : SpecialMove {
  string anim_acti = "specialmove2";

  public ThrowMode(CharWeaponControl weapControl, Char character) 
    : base(weapControl, character) { }

  public override Weapons name { get { return Weapons.ThrowMode; } }

  public override WeaponType weaponType { get { return WeaponType.NoHarm; } }

  public override bool useWhileCrouching { get { return true; } }

  protected override IEnumerator Action() {
    ManagedAudio.GetClip("specialMove").PlayOnce();

    c.controls.DisallowMovement();
    c.anim.CrossFade(anim_acti);
    while (c.anim[anim_acti].normalizedTime < 1)
      yield return null;

    c.anim.Blend(anim_acti, 0, c.animProperties.GetFadeInTime(anim_acti));
    yield return new WaitForSeconds(c.animProperties.GetFadeInTime(anim_acti));
    c.anim.Stop(anim_acti);
    c.controls.AllowMovement();

    // The base class removes this move from the weapon control once this call returns and Action
    // ends.
    c.specialMoves.DoThrowMode();
  }
}
