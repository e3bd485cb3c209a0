/*
 * A player melee weapon with a three-step combo. Each StartUse picks attack1, attack2 or attack3
 * by whether the previous attack ended within the last 0.6 s, then runs Attack. Attack locks
 * movement, plays the animation with a random swoosh and gives control back. Lethality and the
 * ground-hit sound come from the "StartLethal", "EndLethal" and "HitGround" messages. A coroutine
 * started in the constructor swaps between the collider-bearing staff and the separate graphic to
 * match the playing animation. Virtual members let a subclass supply its own animation, controls
 * and collider, and skip player setup through playerStaff.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Close range weapon; generic melee attack
/// </summary>
[System.Serializable]
public class Staff : CloseRangeWeapon, Weapon {
  protected string currentAnim;
  protected int currentIndex = 0;

  Damage damage = new Damage(9, new Vector3(8, 0, 0), true, true, Damage.Type.Other);
  string attack1 = "staff attack1";
  string attack2 = "staff attack2";
  string attack3 = "staff attack3";

  Char c;
  MeleeCollider _staff;
  bool _interuptAble = true;

  bool _active;
  bool interupt;

  GameObject owner;
  GameObject staffGfx;
  bool selected;

  Timer comboTimer;
  Timer coolDown;

  /// <summary>
  /// When playerStaff is false, only owner is stored. c, _staff and staffGfx stay unset, Init is
  /// not called and no toggle coroutine starts.
  /// </summary>
  public Staff(GameObject owner, MeleeCollider staff, GameObject staffGfx) {
    this.owner = owner;

    if (!playerStaff)
      return;

    c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
    _staff = staff;
    this.staffGfx = staffGfx;

    Init();

    Coroutines.Run(ToggleStaffGfx());

    visible = true;
  }

  public Weapons name { get { return Weapons.Staff; } }

  public WeaponType weaponType { get { return WeaponType.CloseRange; } }

  public bool active { get { return _active; } }

  public bool useWhileCrouching { get { return false; } }

  public bool useAmmo { get { return false; } }
  public int ammo { get { return 0; } set { } }

  public bool allowPushBack { get { return true; } }

  public bool interuptAble { get { return this._interuptAble; } }

  protected virtual float coolDownTime { get { return 0.5f; } }

  protected virtual Animation animation { get { return c.animation; } }
  protected virtual AnimationProperties animProperties { get { return c.animProperties; } }
  protected virtual bool allowControl {
    get { return c.controls.allowMovement; }
    set {
      if (value)
        c.controls.AllowMovement();
      else
        c.controls.DisallowMovement();
    }
  }

  protected virtual bool playerStaff { get { return true; } }
  protected virtual MeleeCollider staff { get { return _staff; } }

  /// <summary>
  /// While selected, each frame finds the playing animation with positive weight on the highest
  /// layer; on equal layers the later one in enumeration wins. When that animation changes, the
  /// collider staff is shown for the listed staff animations and the other graphic otherwise.
  /// Setting lastAnim to null while deselected makes the first frame after reselection always apply
  /// a swap, since null never equals a name or the empty string.
  /// </summary>
  IEnumerator ToggleStaffGfx() {
    string lastAnim = string.Empty;
    while (true) {
      if (selected) {
        string currentPlaying = string.Empty;
        int currentLayer = 0;
        foreach (AnimationState anim in c.animation) 
          if (anim.weight > 0 && anim.layer >= currentLayer && c.animation.IsPlaying(anim.name)) {
            currentPlaying = anim.name;
            currentLayer = anim.layer;
          }

        if (currentPlaying != lastAnim) {
          if (currentPlaying == "idle staff" || currentPlaying == "run staff" ||
            currentPlaying == "block staff start" || currentPlaying == "block staff end" ||
            currentPlaying == "block staff frame" ||currentPlaying == "staff attack1" ||
            currentPlaying == "staff attack2" || currentPlaying == "staff attack3") {

            staff.gameObject.SetActiveRecursively(true);
            staff.renderer.enabled = true;
            staffGfx.SetActiveRecursively(false);
          }
          else {
            staff.gameObject.SetActiveRecursively(false);
            staffGfx.SetActiveRecursively(true);
            staffGfx.renderer.enabled = true;
          }
        }
        lastAnim = currentPlaying;
      }
      else
        lastAnim = null;
      yield return null;
    }
  }

  protected void Init() {
    staff.owner = owner;
    staff.master = this;
  }

  /// <summary>
  /// Ignored while swinging, in the air, mid-attack or cooling down. With the combo timer running
  /// the index advances modulo 3, so after attack3 (index 2) the next press gives (2+1)%3 = 0, back
  /// to attack1.
  /// </summary>
  public void StartUse() {
    if (c.control.swingControl || !c.groundControl.isGrounded || _active || coolDown) {
      return;
    }

    currentAnim = attack1;
    if (comboTimer)
      SetAttackType((currentIndex + 1) % 3);
    else
      SetAttackType(0);

    Coroutines.Run(Attack());
  }

  protected virtual void SetAttackType(int index) {
    switch (index) {
    case 0:
      currentAnim = attack1;
      break;
    case 1:
      currentAnim = attack2;
      break;
    // The third hit cannot be interrupted. Attack turns interruptibility back on when it ends.
    case 2:
      currentAnim = attack3;
      _interuptAble = false;
      break;
    }
    currentIndex = index;
  }

  public void StopUse() { }

  IEnumerator Attack() {
    if (animation == null)
      yield break;

    allowControl = false;

    _active = true;
    _staff.Activate();

    // Keeps the name chosen at the start; if the state named by currentAnim becomes disabled
    // mid-loop, currentAnim is set back to it.
    string anim = currentAnim;

    animation.CrossFade(currentAnim, animProperties.GetFadeInTime(currentAnim));
    ManagedAudio.GetClip("stick_swoosh_" + UnityEngine.Random.Range(1, 4)).PlayOnce(c.control.position, 1, UnityEngine.Random.Range(0.5f, 1f));
    while (!interupt && animation != null && animation[currentAnim].normalizedTime < 1) {
      if (!animation[currentAnim].enabled)
        currentAnim = anim;
      yield return null;
    }
    // An interrupt skips the fade-out and stops the animation at once.
    if (!interupt && animation != null) {
      animation.Blend(currentAnim, 0, animProperties.GetFadeInTime(currentAnim));
      yield return new WaitForSeconds(animProperties.GetFadeInTime(currentAnim));
    }
    if (animation != null) 
      animation.Stop(currentAnim);
    // These resets run on both the normal and the interrupted path, so interrupt and the attack3
    // lock never carry over to the next attack.
    _interuptAble = true;
    interupt = false;
    allowControl = true;

    _active = false;

    coolDown = new Timer(0);
    // The 0.6 s combo window starts when the attack ends, not when it starts.
    comboTimer = new Timer(0.6f);
  }

  /// <summary>
  /// The hit sound plays only when the target can take damage. The damage call is made either way.
  /// </summary>
  public void HitEnemy(Enemy target, Vector3 collTarget) {
    if (target.canReceiveDamage)
      ManagedAudio.GetClip("stick_hit_" + UnityEngine.Random.Range(1, 4)).PlayOnce(c.control.position);
    target.DoDamage(damage);
  }

  public void HitPlayer() {
    c.player.DoDamage(damage);
  }

  public void Interupt() {
    interupt = true;
  }

  public void Select() {
    selected = true;
  }

  public void Deselect() {
    staff.gameObject.SetActiveRecursively(false);
    staffGfx.SetActiveRecursively(false);

    selected = false;
  }

  public void ReceiveMessage(string message) {
    switch (message) {
    case "StartLethal":
      _staff.lethal = true;
      break;
    case "EndLethal":
      _staff.lethal = false;
      break;
    case "HitGround":
      ManagedAudio.GetClip("stick_hit_ground").PlayOnce(c.control.position);
      break;
    }
  }

  // FX

  bool orgsMatsInitialized = false;
  Dictionary<string, Material> orgMatsList = new Dictionary<string, Material>();

  public bool visible { get; private set; }

  /// <summary>
  /// Gathers mesh renderers from the collider staff and the graphic, including inactive children.
  /// Each slot gets a new copy of mat that carries over the original's _BumpMap. Originals are
  /// stored on the first call only, keyed by object name and index.
  /// </summary>
  public void BecomeInvisible(Material mat) {
    List<Renderer> r = new List<Renderer>();
    r.AddRange(staff.gameObject.GetComponentsInChildren<MeshRenderer>(true));
    r.AddRange(staffGfx.GetComponentsInChildren<MeshRenderer>(true));

    foreach (Renderer renderer in r) {
      Material[] mats = renderer.materials;
      List<Material> matsList = new List<Material>();
      for (int i = 0; i < mats.Length; ++i) {
        matsList.Add(mats[i]);
        if (!orgsMatsInitialized)
          orgMatsList.Add(renderer.gameObject.name + "_" + i, mats[i]);
        mats[i] = new Material(mat);
        mats[i].SetTexture("_BumpMap", matsList[i].GetTexture("_BumpMap"));
      }
      renderer.materials = mats;
    }
    orgsMatsInitialized = true;
    visible = false;
  }

  /// <summary>
  /// Puts each slot back from orgMatsList, using the same name_index keys that BecomeInvisible
  /// stored.
  /// </summary>
  public void BecomeVisible() {
    List<Renderer> r = new List<Renderer>();
    r.AddRange(staff.gameObject.GetComponentsInChildren<MeshRenderer>(true));
    r.AddRange(staffGfx.GetComponentsInChildren<MeshRenderer>(true));

    foreach (Renderer renderer in r) {
      Material[] mats = renderer.materials;
      for (int i = 0; i < mats.Length; ++i)
        mats[i] = orgMatsList[renderer.gameObject.name + "_" + i];
      renderer.materials = mats;
    }
    visible = true;
  }
}
