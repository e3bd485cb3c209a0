using UnityEngine;
using System.Collections;

/// <summary>
/// Used for managing individual goon melee attacks
/// </summary>
public class GoonMelee : Melee, AiWeapon
{
  #region Weapon Member Variables
  public string anim_punch1 = "punch1";             //Animation clip for punch 1
  public string anim_punch2 = "punch2";             //Animation clip for punch 2
  public string anim_kick1 = "kick1";               //Animation clip for kick
  #endregion

  #region Custom Member Variables
  private Goon goon;
  private Timer rampageCoolDown;
  private bool rampage;
  #endregion

  /// <summary>
  /// goon must be set before any overridden member below is read, since they all dereference it.
  /// </summary>
  public GoonMelee(Goon owner)
    : base(owner.gameObject)
  {
    goon = owner;

    // Initialize all the custom button input information
    Init();
  }

  /// <summary>
  /// Goon melee distances
  /// </summary>
  public float disiredDistance { get { return 1.3f; } }
  /// <summary>
  /// The desired distance of 1.3 lies inside the 0 to 1.6 range the AI keeps to.
  /// </summary>
  public float minDist { get { return 0.0f; } }
  public float maxDist { get { return 1.6f; } }

  protected override void StartHit()
  {
    // Only a TwoTon below half health can rampage, with a 1 in 3 chance per hit (Range(0, 3) gives
    // 0, 1 or 2): 2 seconds at 2.5 times animation speed.
    if ( goon.modelType == Goon.Model.TwoTon && goon.health < goon.maxHealth / 2.0f && UnityEngine.Random.Range(0, 3) == 0)
      Rampage(2.0f, 2.5f);
  }

  /// <summary>
  /// Sets the current attack
  /// </summary>
  /// <param name="index"> index for the attack</param>
  protected override void SetAttackType(int index)
  {
    // A crouching goon that is not swinging always kicks, whatever index was asked for.
    if (!goon.player.control.swingControl && goon.player.groundControl.isCrouching)
      index = 2;

    // An index outside 0 to 2 leaves the previous clip, type and collider but still stores the
    // index.
    switch (index)
    {
      case 0:
        currentAnim = anim_punch1;   // Set the animation clip for punch 1
        type = Melee.Type.Punch;     // Set the type of attack to be a punch
        // Subsider models use the left limbs for punch 1 and the kick; every other model uses the
        // right.
        if (goon.modelType == Goon.Model.Subsider)
          currentCollider = leftHand;        // Set the collider for attacks
        else
          currentCollider = rightHand;        // Set the collider for attacks
        break;
      case 1:
        currentAnim = anim_punch2;   // Set the animation clip for punch 2
        type = Melee.Type.Punch;     // Set the type of attack to be a punch
        // These models throw punch 2 with the left hand.
        if (goon.modelType == Goon.Model.MaleGoon ||
            goon.modelType == Goon.Model.TwoTonGoon ||
            goon.modelType == Goon.Model.TwoTon )
          currentCollider = leftHand;        // Set the collider for attacks
        else
          currentCollider = rightHand;        // Set the collider for attacks
        break;                     // exit from the case
      case 2:
        currentAnim = anim_kick1;    // Set the animation clip for kick 1
        type = Melee.Type.Kick;      // Set the type of attack to be a kick
        if (goon.modelType == Goon.Model.Subsider)
          currentCollider = leftFoot;        // Set the collider for attacks
        else
          currentCollider = rightFoot;        // Set the collider for attacks
        break;                     //exit the case
    }
    currentIndex = index;          // Set the current index
  }

  public void Rampage(float time, float speedMult)
  {
    // No new rampage starts while one runs or while rampageCoolDown tests true. The cooldown is
    // only set once a rampage ends.
    if (!rampage && !rampageCoolDown)
      Coroutines.Run(_Rampage(time, speedMult));
  }

  private IEnumerator _Rampage(float time, float speedMult)
  {
    rampage = true;
    // Base speeds are saved so they can be restored exactly, e.g. 1.0 becomes 2.5 for the rampage
    // and then 1.0 again.
    var orgPunch1Speed = animation[anim_punch1].speed;
    var orgPunch2Speed = animation[anim_punch2].speed;
    var orgKick1Speed = animation[anim_kick1].speed;

    animation[anim_punch1].speed = orgPunch1Speed * speedMult;
    animation[anim_punch2].speed = orgPunch2Speed * speedMult;
    animation[anim_kick1].speed = orgKick1Speed * speedMult;
    yield return new WaitForSeconds(time);
    animation[anim_punch1].speed = orgPunch1Speed;
    animation[anim_punch2].speed = orgPunch2Speed;
    animation[anim_kick1].speed = orgKick1Speed;
    rampage = false;
    // The 4 second cooldown starts only after the speeds are restored.
    rampageCoolDown = new Timer(4.0f);
  }

  #region Abstract functions (implement the inherited classes abstract members)
  protected override bool useJumpKick { get { return false; } } //Returns whether jump kick is allowed
  protected override bool allowActivation { get { return true; } } // check if we're currently not inerrupting another combo
  protected override Animation animation { get { return goon.anim; } }  // Return the animation of the character
  protected override AnimationProperties animProperties { get { return goon.animProperties; } } // Return the animation properties of the animation
  protected override bool isCrouching { get { return false; } } // Cannot crouch

  protected override bool isGrounded { get { return goon.walker.grounded; } }

  protected override bool allowMovement
  {
    set { goon.allowControl = value; }
  }

  protected override Damage kickDamageAmount
  {
    get {
      // TwoTon kicks deal 10 damage with a push of 35 on x instead of 3 and 1, and the fourth flag
      // is false.
      var da = new Damage(3.0f, new Vector3(1,0,0), true, true, Damage.Type.Other);
      if ( goon.modelType == Goon.Model.TwoTon )
        da = new Damage(10.0f, new Vector3(35,0,0), true, false, Damage.Type.Other);
      da.sender = goon.gameObject;
      return da;
    }
  }
  protected override Damage punchDamageAmount
  {
    get {
      var da = new Damage(3.0f, new Vector3(6,0,0), true, true, Damage.Type.Other);
      if ( goon.modelType == Goon.Model.TwoTon )
        da = new Damage(7.0f, new Vector3(10,0,0), true, true, Damage.Type.Other);
      da.sender = goon.gameObject;
      return da;
    }
  }
  protected override MeleeCollider leftFootCollider { get { return goon.leftFootCollider; } }
  protected override MeleeCollider leftHandCollider { get { return goon.leftHandCollider; } }
  protected override MeleeCollider rightFootCollider { get { return goon.rightFootCollider; } }
  protected override MeleeCollider rightHandCollider { get { return goon.rightHandCollider; } }
  protected override Vector3 position { get { return goon.transform.position; } }
  protected override float coolDownTime { get { return 0.4f; } }
  protected override bool playerMelee { get { return false; } }
  #endregion
}
