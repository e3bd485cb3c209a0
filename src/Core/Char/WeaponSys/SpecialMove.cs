/*
 * The base for one-shot special moves. StartUse runs DoSpecialMove, which runs the subclass's
 * Action and then switches to weapon slot 0 and removes this move from the weapon control. Nothing
 * in this class clears the private activated flag, so each instance starts at most once.
 * Subclasses override the descriptive properties, allowActivation, Action, Interupt and
 * ReceiveMessage, and the remaining members do nothing.
 */
using UnityEngine;
using System.Collections;

public class SpecialMove : Weapon {
  protected CharWeaponControl weapControl;
  protected Char c;
  bool activated;

  public SpecialMove(CharWeaponControl weapControl, Char character) {
    this.weapControl = weapControl;
    c = character;

    visible = true;
  }

  public virtual Weapons name { get { return Weapons.Melee; } }

  public virtual WeaponType weaponType { get { return WeaponType.NoHarm; } }

  public virtual bool useWhileCrouching { get { return true; } }

  public bool active { get { return _active; } }

  public bool useAmmo { get { return false; } }

  public bool interuptAble { get { return false; } }

  protected bool _active { get; private set; }

  public virtual bool allowPushBack { get { return true; } }

  protected virtual bool allowActivation { get { return true; } }

  /// <summary>
  /// Needs the subclass's allowActivation check to pass, with no run in progress and no earlier
  /// activation.
  /// </summary>
  public void StartUse() {
    if (allowActivation && !_active && !activated)
      Coroutines.Run(DoSpecialMove());
  }

  /// <summary>
  /// After Action, _active is cleared before the switch to slot 0 and the removal of this move.
  /// </summary>
  IEnumerator DoSpecialMove() {
    activated = true;
    _active = true;
    yield return Coroutines.Run(Action());
    _active = false;
    weapControl.SwitchWeapon(0, true);
    weapControl.RemoveWeapon(this);
  }

  protected virtual IEnumerator Action() { yield break; }

  public void StopUse() { }

  public virtual void Interupt() { }

  public void Select() { }

  public void Deselect() { }

  public virtual void ReceiveMessage(string message) { }

  // FX

  public bool visible { get; private set; }

  public void BecomeInvisible(Material mat) { visible = false; }

  public void BecomeVisible() { visible = true; }
}
