/*
 * Runs unarmed attacks: StartUse picks a jump kick in the air, a crouch kick when crouching, or
 * the next step of a punch, punch, kick combo on the ground, then runs the Attack coroutine.
 * Attack plays the animation with the chosen limb collider enabled, clears its flags at the end
 * and starts the combo timer that decides whether the next grounded hit advances the combo.
 * Colliders report back through HitEnemy or HitPlayer, which choose the Damage by the current
 * attack type, while messages switch the lethal window. Virtual properties let subclasses replace
 * the character lookups, damage values and colliders.
 */
using UnityEngine;
using System.Collections;

public class Melee : CloseRangeWeapon, Weapon {
	
	#region Constant
	
	const string anim_punch1 = "punch1";
	const string anim_punch2 = "punch2";
	const string anim_kick1 = "roundhouse kick";
	const string anim_crouchKick = "crouch kick";
	const string anim_jumpKick = "jump kick";

    protected enum Type { Punch, Kick, CrouchKick}

    #endregion

    #region Protected

    protected string currentAnim;
    protected int currentIndex;
    protected Type type;
	protected MeleeCollider currentCollider;
    #endregion

    #region Private

    bool _active;
    bool interupt;
    bool playing;
	bool queued;
	
    /// <summary>
    /// Filled by Init from scene objects; left unset when playerMelee is false.
    /// </summary>
    public MeleeCollider leftHand;
    public MeleeCollider rightHand;
    public MeleeCollider rightFoot;
    public MeleeCollider leftFoot;
	
	Damage punchDamage;
	Damage kickDamage;
	Damage crouchKickDamage;
	
    Timer comboTimer;
	
    Char c;
	#endregion

    public Melee(GameObject owner) {

        c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();

        // Only a player melee wires up colliders, damage and the landing event here; otherwise
        // nothing is set up in this constructor and visible stays false.
        if (playerMelee) {
			Init();
			if (useJumpKick) {
				c.groundControl.landEvent += HitGround;
			}
			visible = true;
		}
    }
	
	#region Interface properties
	
	public Weapons name {
		get { return Weapons.Melee; }
	}
	
	public WeaponType weaponType {
        get { return WeaponType.CloseRange; }
    }
	
	public bool active {
		get { return _active; }
	}
	
	public bool useWhileCrouching {
		get { return true; }	
	}
	
	public bool interuptAble {
		get { return true; }	
	}

    public bool useAmmo {
        get { return false; }
    }

    public int ammo {
        get { return 0; }
        set { /* Do Nothing */ }
    }
	
	public bool allowPushBack {
		get { return true; }	
	}
	
	#endregion
	
	#region Interface Methods
	
	public void StartUse() {

        if (playerMelee) {
            // Pressing during the tail of an attack (still playing but no longer active) queues
            // one follow-up, which QueInput fires as soon as the current attack finishes.
            if (!_active && playing && !queued) {
                queued = true;
                Coroutines.Run(QueInput());
            }
        }

        // allowActivation is false while the character is in swing control.
        if (allowActivation && !_active && !playing) {

            if (!isGrounded) {

				// Without jump kick, airborne input is ignored and StartHit is not called.
				if (useJumpKick) {
					
	                currentAnim = anim_jumpKick;
	                type = Type.Kick;
					currentCollider = leftFoot;
					Coroutines.Run(Attack(true));
					
				} else {
					return;	
				}

			} else if (isCrouching) {
	
	            currentAnim = anim_crouchKick;
	            type = Type.CrouchKick;
				currentCollider = leftFoot;
				Coroutines.Run(Attack(false));
				
			} else {

	            currentAnim = anim_punch1;
	
	            // Uses the Timer's own bool test; when true the combo advances, e.g. currentIndex
	            // 2 gives (2+1)%3 = 0, back to the first punch; otherwise it restarts at 0.
	            if (comboTimer) { // If Combo Timer has been Created
	                SetAttackType((currentIndex + 1) % 3);
	            } else {
	                SetAttackType(0);
	            }
				Coroutines.Run(Attack(false));
			}
			
			// Hook for subclasses, called right after the attack coroutine is handed to
			// Coroutines.Run.
			StartHit();
        }
    }
	
	public void StopUse() {
		
	}
	
	#endregion

	#region Private Methods
	
	protected virtual void StartHit() {
	}
	
	/// <summary>
	/// Index 0 and 1 are the two punches on the right then left hand, 2 the roundhouse kick on the
	/// right foot; any other value keeps the previous animation, type and collider but still stores
	/// the index.
	/// </summary>
	protected virtual void SetAttackType(int index) {
		
        switch (index) {
            case 0:
                currentAnim = anim_punch1;
                type = Type.Punch;
				currentCollider = rightHand;
                break;
            case 1:
                currentAnim = anim_punch2;
                type = Type.Punch;
				currentCollider = leftHand;
                break;
            case 2:
                currentAnim = anim_kick1;
                type = Type.Kick;
				currentCollider = rightFoot;
                break;
        }
        currentIndex = index;
    }
    
    IEnumerator Attack(bool allowMove) {
        // Without an Animation the coroutine ends before touching any flag or control.
        if (animation == null) { yield break; }
		
		// Only the jump kick keeps movement; grounded attacks lock controls until the end of
		// Attack.
		if (!allowMove) {
			allowMovement = false;
		}
		
        _active = true;
        playing = true;

        currentCollider.gameObject.SetActiveRecursively(true);
        currentCollider.Activate();
		// Local copy of the name, restored below if the state of currentAnim gets disabled
		// mid-loop.
		string anim = currentAnim;
        animation.CrossFade(currentAnim, animProperties.GetFadeInTime(currentAnim));
		
		// Random.Range with ints excludes the max, so the clip is one of fist_swoosh_1 to
		// fist_swoosh_7.
		int rand = Random.Range(1, 8);
		ManagedClip fistSwoosh = ManagedAudio.GetClip("fist_swoosh_" + rand);
		
		fistSwoosh.PlayOnce(position, 1, Random.Range(0.5f, 1.0f));

        while (!interupt && animation != null && animation[currentAnim].normalizedTime < 1) {
            
			// Dropping active at 80% is what lets StartUse queue the next hit while the tail still
			// plays.
			if (playerMelee && animation[currentAnim].normalizedTime >= 0.8f) {
				_active = false;
            }
			
            
            if (!animation[currentAnim].enabled) {
                currentAnim = anim;
            }
            yield return null;
        }

        // A queued follow-up or an interrupt skips the fade-out wait, so the next action starts
        // sooner.
        if (!interupt && animation != null && !queued) {
            animation.Blend(currentAnim, 0, animProperties.GetFadeInTime(currentAnim));
            yield return new WaitForSeconds(animProperties.GetFadeInTime(currentAnim));
        }

        if (animation != null) {
            animation.Stop(currentAnim);

            if (currentCollider != null) {
                currentCollider.gameObject.SetActiveRecursively(false);
            }
        }
		
		playing = false;
        interupt = false;
		
		if (!allowMove) {
        	allowMovement = true;
		}
		
		_active = false;
		
        // Recreated after every attack; its bool test in StartUse decides whether the combo
        // continues.
        comboTimer = new Timer(0.6f);
    }
	
	#endregion

    #region  public Mehtods
	
	public void HitEnemy(Enemy target, Vector3 collTarget) {
		
		switch(type){
            case Type.Kick:
                target.DoDamage(kickDamage);
                break;
            case Type.Punch:
                target.DoDamage(punchDamage);
                break;
            case Type.CrouchKick:
                target.DoDamage(crouchKickDamage);
                break;
		}
	}

    /// <summary>
    /// Only Kick and Punch have a case here, so a CrouchKick type applies nothing to the player.
    /// </summary>
    public void HitPlayer() {
        switch (type) {
            case Type.Kick:
                c.player.DoDamage(kickDamage);
                break;
            case Type.Punch:
                c.player.DoDamage(punchDamage);
                break;
        }
    }
	
	public void Interupt() {
		interupt = true;
	}

    public void HitGround() {
        // Landing ends an active jump kick through the same interrupt flag the loop in Attack
        // checks.
        if (active && currentAnim == anim_jumpKick) {
            interupt = true;

        }
    }
	
	/// <summary>
	/// Waits until the running attack ends, then clears queued and replays StartUse to start the
	/// follow-up.
	/// </summary>
	IEnumerator QueInput() {

        while (playing) { yield return null; }
		
		queued = false;
        StartUse();
    }

    public void ReceiveMessage(string message) {
        switch (message) {
            case "StartLethal":
                // Applies to whichever collider the latest attack chose; before any attack
                // currentCollider is null.
                currentCollider.lethal = true;
                break;
            case "EndLethal":
                currentCollider.lethal = false;
                break;
        }
    }
	
	public void Select() { }
	
	public void Deselect() {

        leftHand.gameObject.SetActiveRecursively(false);
        rightHand.gameObject.SetActiveRecursively(false);
        rightFoot.gameObject.SetActiveRecursively(false);
        leftFoot.gameObject.SetActiveRecursively(false);
    }
	
	#endregion

    #region Virtual Eval

    protected virtual bool useJumpKick{
		get { return true; } 
	}

    protected virtual bool isGrounded {
        get { return c.groundControl.isGrounded; }
    }

    protected virtual bool allowActivation {
        get { return !c.control.swingControl; }
    }
	
	protected virtual bool isCrouching {
		get { return c.groundControl.isCrouching; }
	}
	
	/// <summary>
	/// Setter only: true hands controls back to the character, false locks them.
	/// </summary>
	protected virtual bool allowMovement {
		set { 
			if (value) {
				c.controls.AllowControls();
			} else {
				c.controls.DisallowControls();
			}
		}
	}

    protected virtual Animation animation {
        get { return c.animation; }
    }

    protected virtual AnimationProperties animProperties {
        get { return c.animProperties; }
    }

    protected virtual Vector3 position {
        get { return c.control.position; }
    }

    protected virtual Damage punchDamageAmount {
        get {
			return new Damage(4, new Vector3(2, 0, 0), false, true, Damage.Type.Other); 
        }
    }

    protected virtual Damage kickDamageAmount {
        get {
			return new Damage(4, new Vector3(7, 0, 0), true, true, Damage.Type.Other); 
        }
    }
	
	protected virtual Damage crouchKickDamageAmount {
        get {
			return new Damage(1, new Vector3(1, 0, 0), false, true, Damage.Type.Other); 
        }
    }

    protected virtual MeleeCollider leftHandCollider {
        // Each of these getters searches the scene by object name on every read; Init reads them
        // once and keeps the results.
        get { return GameObject.Find("LeftHandCollider").GetComponent<MeleeCollider>(); }
    }

    protected virtual MeleeCollider rightHandCollider {
        get { return GameObject.Find("RightHandCollider").GetComponent<MeleeCollider>(); }
    }

    protected virtual MeleeCollider rightFootCollider {
        get { return GameObject.Find("RightFootCollider").GetComponent<MeleeCollider>(); }
    }

    protected virtual MeleeCollider leftFootCollider {
        get { return GameObject.Find("LeftFootCollider").GetComponent<MeleeCollider>(); }
    }

    protected virtual float coolDownTime {
        get { return 0; }
    }
	
	protected virtual bool playerMelee{
		get { return true; }
	}
	
	#endregion

    #region Init

    /// <summary>
    /// Needs the four named collider objects; each gets this weapon as master and starts inactive
    /// until an attack enables it.
    /// </summary>
    protected void Init() {

        leftHand = leftHandCollider;
        rightHand = rightHandCollider;
        rightFoot = rightFootCollider;
        leftFoot = leftFootCollider;

        leftHand.master = this;
        rightHand.master = this;
        rightFoot.master = this;
        leftFoot.master = this;

        leftHand.gameObject.SetActiveRecursively(false);
        rightHand.gameObject.SetActiveRecursively(false);
        rightFoot.gameObject.SetActiveRecursively(false);
        leftFoot.gameObject.SetActiveRecursively(false);
		
		// Each Damage getter builds a new instance; these three are cached once and reused for
		// every hit.
		punchDamage = punchDamageAmount;
        kickDamage = kickDamageAmount;
		crouchKickDamage = crouchKickDamageAmount;
    }

    #endregion
	
	public bool visible { get; private set; }
	
	/// <summary>
	/// Only the flag changes; no materials are swapped.
	/// </summary>
	public void BecomeInvisible(Material mat) {
		visible = false;
	}
	
	public void BecomeVisible() {
		visible = true;
	}
}
