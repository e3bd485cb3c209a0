using UnityEngine;
using System.Collections;

/// <summary>
/// Used for managing individual goon shuriken attacks
/// </summary>
public class GoonShurikens : Weapon, AiWeapon
{
  #region Weapon Member Variables
  private const float fireInterval = 1.0f; // number of seconds between firing of shurikens
  #endregion

  #region Custom Member Variables
  private const string anim = "shuriken throw";
  private GameObject owner;
  private Goon goon;
  private bool fireing;
  private bool coolDown;
  private bool interupt;
  private ManagedClip throwSound;
  #endregion

  public GoonShurikens(Goon owner)
  {
    this.owner = owner.gameObject;
    this.goon = owner;
    throwSound = ManagedAudio.GetClip("shuriken_throw");

    // Shuriken graphics stay hidden until Select is called.
    goon.shurikenGfx.SetActiveRecursively(false);
    visible = true;
  }

  public float disiredDistance { get { return 4.0f; } }
  public float minDist { get { return 0.0f; } }
  public float maxDist { get { return 6.0f; } }

  public new Weapons name { get { return Weapons.Shurikens; } }

  public WeaponType weaponType { get { return WeaponType.LongRange; } }
  /// <summary>
  /// This stays true through the cooldown after a volley, not just while throwing.
  /// </summary>
  public bool active { get { return fireing || coolDown; } }
  public bool useWhileCrouching { get { return false; } }
  public bool useAmmo { get { return false; } }
  public bool interuptAble { get { return true; } }

  public int ammo { get { return 0; } set { } }
  public bool allowPushBack { get { return true; } }

  /// <summary>
  /// Attempt to start the shuriken attack
  /// </summary>
  public void StartUse()
  {
    if (coolDown)
      return;

    fireing = true;
    Coroutines.Run(Throw());
  }

  /// <summary>
  /// Unused for now
  /// </summary>
  public void StopUse()
  {
  }

  /// <summary>
  /// Fires off a number of shurikens toward the target
  /// </summary>
  /// <returns></returns>
  private IEnumerator Throw()
  {
    if (interupt)
      yield break;

    goon.allowControl = false;
    // Plays the throw clip goon.throwShurikens times. With zero throws, control is still released
    // and the cooldown still applies.
    for (int i = 0; i < goon.throwShurikens; ++i)
    {
      if (goon.anim != null)
        goon.anim.CrossFade(anim);

      // Waits for the clip to finish one full play, or stops waiting early on interrupt or when
      // the animation is gone.
      while (!interupt && goon.anim != null && goon.anim[anim].normalizedTime < 1.0f)
      {
        yield return null;
      }

      if (!interupt && goon.animProperties != null && goon.anim != null)
      {
        // Fades the clip's weight to 0 over its fade-in time, waits the same time, then stops it.
        goon.anim.Blend(anim, 0.0f, goon.animProperties.GetFadeInTime(anim));
        yield return new WaitForSeconds(goon.animProperties.GetFadeInTime(anim));
        if (goon.anim != null)
          goon.anim.Stop(anim);
      }
    }

    goon.allowControl = true;
    fireing = false;
    coolDown = true;
    // interupt is cleared only after the 1 second cooldown ends.
    yield return new WaitForSeconds(fireInterval);
    coolDown = false;
    interupt = false;
  }

  /// <summary>
  /// Spawns a shuriken
  /// </summary>
  /// <param name="pos">Location to spawn</param>
  /// <param name="dir">Direction to travel</param>
  /// <param name="initVelo">Initial velocity inherited from parent</param>
  private void SpawnShuriken(Vector3 pos, Vector3 dir, Vector3 initVelo)
  {
    var shurikenGo = Object.Instantiate(goon.prefab_Shuriken) as GameObject;
    var shuriken = shurikenGo.GetComponent<Shuriken>();
    // The shuriken is aimed at the player's target bone, not along dir.
    shuriken.LaunchAt(pos, dir, initVelo, owner, goon.player.control.targetBone.position);
  }

  /// <summary>
  /// Called to throw a shuriken
  /// </summary>
  private void ThrowShuriken()
  {
    // Shurikens are spawned here from the "Throw" animation event, not by the Throw coroutine.
    if (!interupt && goon != null)
    {
      throwSound.PlayOnce(goon.transform.position);
      SpawnShuriken(goon.leftHand.position, goon.walker.dir.normalized, goon.walker.rigidbody.velocity);
    }
  }

  /// <summary>
  /// Interrupte the shuriken attack sequence
  /// </summary>
  public void Interupt()
  {
    // Throw's wait loops see this within a frame, and setting coolDown makes StartUse refuse to
    // restart.
    interupt = true;
    fireing = false;
    coolDown = true;
  }

  /// <summary>
  /// Choose the weapon to be active
  /// </summary>
  public void Select()
  {
    goon.shurikenGfx.SetActiveRecursively(true);
  }

  /// <summary>
  /// Deselect the weapon as active
  /// </summary>
  public void Deselect()
  {
    goon.shurikenGfx.SetActiveRecursively(false);
  }

  /// <summary>
  /// Relay function for receiving messages (such as animation events)
  /// </summary>
  /// <param name="message">Message that was received</param>
  public void ReceiveMessage(string message)
  {
    if (message == "Throw")
    {
      ThrowShuriken();
    }
  }

  public bool visible {get; private set;}

  public void BecomeInvisible(Material mat)
  {
    visible = false;
  }
  
  public void BecomeVisible()
  {
    visible = true;
  }
}
