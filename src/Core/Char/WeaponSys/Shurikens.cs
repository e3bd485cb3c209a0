/*
 * An ammo-based throwing weapon. StartUse launches a Throw coroutine that repeats the throw
 * animation while firing is set and ammo remains. The projectile itself is spawned only when a
 * "Throw" message reaches ReceiveMessage, which calls ThrowShuriken. Each throw takes one ammo,
 * writes the count to GameInfo.weaponStates and the HUD, and hides the graphic at zero. StopUse
 * and Interupt clear firing and start a cooldown, and BecomeInvisible and BecomeVisible swap the
 * graphic's materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Long range weapon; throws shurikens at an enemy
/// </summary>
public class Shurikens : Weapon, WeaponWithAmmo {
  GameObject owner, gfx;
  Char c;

  const float fireInterval = 0.2f;
  bool fireing, _active;

  const string anim = "shuriken throw";

  Timer coolDown;

  ManagedClip throwSound;
  int _ammo;

  public Shurikens(GameObject owner, GameObject shurikenGfx) {
    this.owner = owner;
    c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
    gfx = shurikenGfx;
    throwSound = ManagedAudio.GetClip("shuriken_throw");

    visible = true;
  }

  public Weapons name { get { return Weapons.Shurikens; } }

  public WeaponType weaponType { get { return WeaponType.LongRange; } }

  /// <summary>
  /// Stays true between throws while the button is held, not only while an animation plays.
  /// </summary>
  public bool active { get { return this._active || fireing; } }

  public bool useWhileCrouching { get { return true; } }

  public bool useAmmo { get { return true; } }
  public int ammo { set { _ammo = value; } get { return _ammo; } }

  public bool allowPushBack { get { return true; } }

  public bool interuptAble { get { return true; } }

  public void StartUse() {
    // A running cooldown, an active throw loop or a playing animation makes a new press a no-op.
    if (coolDown || fireing || _active)
      return;
    fireing = true;
    // Counted once per press, however many shurikens the held press then throws.
    Scoring.instance.AddShuriken();
    Coroutines.Run(Throw());
  }

  public void StopUse() {
    if (!fireing)
      return;
    fireing = false;
    coolDown = new Timer(fireInterval);
  }

  /// <summary>
  /// When ammo becomes positive and this is the selected weapon, Select shows the graphic again.
  /// </summary>
  public void GiveAmmo(int amount) {
    ammo += amount;
    if (ammo > 0)
      if (c.weaponControl.activeWeapon == this)
        Select();
  }

  void TakeAmmo() {
    ammo--;
    GameInfo.weaponStates[name] = new WeaponState(true, ammo);
    HUD.instance.UpdateAmmo(ammo);
    if (ammo <= 0)
      Deselect();
  }

  IEnumerator Throw() {
    // Firing is checked once per cycle, so releasing mid-animation still finishes the current
    // throw. Each cycle ends with a fireInterval (0.2 s) pause.
    while (fireing && ammo > 0) {
      _active = true;
      c.anim.CrossFade(anim);
      while (c.anim[anim].normalizedTime < 1)
        yield return null;

      c.anim.Blend(anim, 0, c.animProperties.GetFadeInTime(anim));
      yield return new WaitForSeconds(c.animProperties.GetFadeInTime(anim));
      c.anim.Stop(anim);
      _active = false;

      coolDown = new Timer(fireInterval);
      yield return new WaitForSeconds(fireInterval);
    }
  }

  void SpawnShuriken(Vector3 pos, Vector3 dir, Vector3 initVelo) {
    GameObject go = (GameObject)GameObject.Instantiate(c.projectiles.prefab_Shuriken);
    Shuriken shuriken = go.GetComponent<Shuriken>();
    // Spawned 0.5 above the hand when crouching and 0.15 above it otherwise.
    shuriken.Launch(c.groundControl.isCrouching ? pos + Vector3.up * 0.5f : pos + Vector3.up * 0.15f, dir, initVelo, owner);
  }

  void ThrowShuriken() {
    throwSound.PlayOnce(c.control.position);
    SpawnShuriken(c.leftHand.position, c.control.direction.normalized, c.control.velocity);
    TakeAmmo();
  }

  public void Interupt() {
    fireing = false;
    coolDown = new Timer(fireInterval);
  }

  public void Select() {
    HUD.instance.UpdateAmmo(ammo);
    if (ammo > 0) {
      gfx.SetActiveRecursively(true);
      gfx.renderer.enabled = true;
    }
  }

  public void Deselect() {
    gfx.SetActiveRecursively(false);
  }

  public void ReceiveMessage(string message) {
    if (message == "Throw")
      ThrowShuriken();
  }

  // FX

  bool orgsMatsInitialized = false;
  Dictionary<string, Material> orgMatsList = new Dictionary<string, Material>();

  public bool visible { get; private set; }

  /// <summary>
  /// Originals are stored only on the first call, keyed by object name and material index; a
  /// renderer on object A with two materials gives A_0 and A_1. Every slot is then set to mat.
  /// </summary>
  public void BecomeInvisible(Material mat) {
    foreach (Renderer r in gfx.GetComponentsInChildren<Renderer>()) {
      Material[] mats = r.materials;
      List<Material> matsList = new List<Material>();
      for (int i = 0; i < mats.Length; ++i) {
        matsList.Add(mats[i]);
        if (!orgsMatsInitialized)
          orgMatsList.Add(r.gameObject.name + "_" + i, mats[i]);
        mats[i] = mat;
      }
      r.materials = mats;
    }

    orgsMatsInitialized = true;
    visible = false;
  }

  /// <summary>
  /// Does nothing if no originals were ever stored. Otherwise it restores each slot by the same
  /// name_index key.
  /// </summary>
  public void BecomeVisible() {
    if (orgMatsList.Count <= 0)
      return;

    foreach (Renderer r in gfx.GetComponentsInChildren<Renderer>()) {
      Material[] mats = r.materials;
      for (int i = 0; i < mats.Length; ++i)
        mats[i] = orgMatsList[r.gameObject.name + "_" + i];
      r.materials = mats;
    }

    visible = true;
  }
}
