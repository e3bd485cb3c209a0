/*
 * Runs nunchuck attacks and keeps the weapon's two graphics in step with the character's
 * animation. StartUse alternates between two attack animations by a combo timer and runs Attack,
 * which locks movement, enables the nunchuck collider for the swing, then starts cooldown and
 * combo timers. A LateUpdate callback registered in the constructor finds the top playing
 * animation and shows the animated nunchuck for idle, block and attack clips and the static one
 * otherwise. Invisibility swaps the materials of both graphics' skinned renderers and restores the
 * originals recorded on the first swap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Nunchucks : CloseRangeWeapon, Weapon {
	
	#region Constant
	
    const string attack1 = "nunchuck attack1";
    const string attack2 = "nunchuck attack2";
	
    #endregion

    #region Protected

    protected string currentAnim;
    protected int currentIndex;

    #endregion

    #region Private

    Char c;

    MeleeCollider _nunchuck;

    bool _active;
    bool interupt;
	bool selected;

    /// <summary>
    /// One shared Damage for every hit, enemy or player.
    /// </summary>
    Damage damage = new Damage(7, new Vector3(4,0,0), true, true, Damage.Type.Other);

    Timer comboTimer;
    Timer coolDown;
	
	GameObject owner;

    /// <summary>
    /// The clip found on the last run, so graphics only change when the clip does; Select sets it
    /// to null to force a refresh.
    /// </summary>
    string lastAnim = "";
	
	GameObject nunchuckGfx;
	GameObject nunchuckStaticGfx;
	

	bool orgsMatsInitialized;
	
	Dictionary<string, Material> orgMatsList = new Dictionary<string, Material>();
	
	#endregion
	
    #region MonoBehaviour
	
    public Nunchucks(GameObject owner, MeleeCollider nunchuck, GameObject nunchuckGfx, GameObject nunchuckStaticGfx) {
		
		this.owner = owner;
		
        // With playerNunchuck false only the owner is stored: no character, collider, graphics,
        // LateUpdate callback or visible flag.
        if (playerNunchuck) {
            c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();

            _nunchuck = nunchuck;

			this.nunchuckGfx = nunchuckGfx;
			this.nunchuckStaticGfx = nunchuckStaticGfx;

			Init();
			
			UpdateEvents.RegisterLateUpdate(LateUpdate);
			
			visible = true;
        }
    }
	
	#endregion
	
	#region Interface Methods
	
	public Weapons name {
		get { return Weapons.Nunchucks; }	
	}
	
	public WeaponType weaponType {
		get { return WeaponType.CloseRange; }
	}
	
	public bool active {
		get { return _active; }
	}
	
	public bool useWhileCrouching {
		get { return false; }	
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
	
	public bool interuptAble {
		get { return true; }	
	}
	
	#endregion

    #region Virtual Values

    protected virtual float coolDownTime {
        get { return .5f; }
    }


    protected virtual Animation animation {
        get { return c.animation; }
    }

    protected virtual AnimationProperties animProperties {
        get { return c.animProperties; }
    }

    protected virtual bool allowControl {
        get { return c.controls.allowMovement; }
        set {
            if (value) {
                c.controls.AllowMovement();
            } else {
                c.controls.DisallowMovement();
            }
        }
    }
	
	protected virtual bool playerNunchuck{
		get { return true; }
	}
	
    #endregion

    #region Virtual Objects

    protected virtual MeleeCollider nunchuck {
        get { return _nunchuck; }
    }

    #endregion
	
	void LateUpdate() {
		
		if (selected) {
			
			if (c.animation != null) {
				
				string curAnim = "";
				int curLayer = 0;
				
				// The winner is the playing state with weight above zero on the highest layer; on
				// equal layers a later state in iteration order replaces an earlier one.
				foreach (AnimationState animState in c.animation) {

					if (animState.weight > 0 && animState.layer >= curLayer && c.animation.IsPlaying(animState.name)) {
						curAnim = animState.name;
						curLayer = animState.layer;	
					}
				}
				
				// curAnim is never null (at least ""), so after Select sets lastAnim to null the
				// first check always differs and applies a graphics state.
				if (curAnim != lastAnim) {
					
					if (curAnim == "idle nunchuck") {
						
						nunchuckGfx.gameObject.SetActiveRecursively(true);
						nunchuckGfx.renderer.enabled = true;
						nunchuckStaticGfx.SetActiveRecursively(false);
						
					} else if (curAnim == "block nunchuck start") {
						
						nunchuckGfx.gameObject.SetActiveRecursively(true);
						nunchuckGfx.renderer.enabled = true;
						nunchuckStaticGfx.SetActiveRecursively(false);
						
					} else if (curAnim == "block nunchuck end") {
						
						nunchuckGfx.gameObject.SetActiveRecursively(true);
						nunchuckGfx.renderer.enabled = true;
						nunchuckStaticGfx.SetActiveRecursively(false);
						
					} else if (curAnim == "block nunchuck frame") {
						
						nunchuckGfx.gameObject.SetActiveRecursively(true);
						nunchuckGfx.renderer.enabled = true;
						nunchuckStaticGfx.SetActiveRecursively(false);
						
					} else if (curAnim == "nunchuck attack1") {
						
						nunchuckGfx.gameObject.SetActiveRecursively(true);
						nunchuckGfx.renderer.enabled = true;
						nunchuckStaticGfx.SetActiveRecursively(false);
						
					} else if (curAnim == "nunchuck attack2") {
						
						nunchuckGfx.gameObject.SetActiveRecursively(true);
						nunchuckGfx.renderer.enabled = true;
						nunchuckStaticGfx.SetActiveRecursively(false);
						
					} else {
						
						// Any other clip, including none found, shows the static nunchuck instead.
						nunchuckGfx.gameObject.SetActiveRecursively(false);
						nunchuckStaticGfx.SetActiveRecursively(true);
						nunchuckStaticGfx.renderer.enabled = true;
						
					}
				}
				
				lastAnim = curAnim;
			}
		}
	}
	
	#region Interface Methods
	
    protected void Init() {
		// Uses the virtual nunchuck property, so a subclass override decides which collider gets
		// this owner and master.
		nunchuck.owner = owner;
        nunchuck.master = this;
    }

    public void StartUse() {
        // Attacks only when not in swing control, grounded, not already attacking, and when the
        // cooldown Timer tests false.
        if (!c.control.swingControl && c.groundControl.isGrounded && !_active && !coolDown) {
			
			currentAnim = attack1;
			
			// Combo alternates: currentIndex 0 gives (0+1)%2 = 1, i.e. attack2, and 1 gives 0.
			if (comboTimer) {
				SetAttackType( (currentIndex + 1) % 2 );
			} else {
				SetAttackType(0);
			}
			
			Coroutines.Run(Attack());
        }
    }

    /// <summary>
    /// Indexes outside 0 and 1 keep the current animation but are still stored.
    /// </summary>
    protected virtual void SetAttackType(int index) {
        switch (index) {
            case 0:
                currentAnim = attack1;
                break;
            case 1:
                currentAnim = attack2;
                break;
        }
        currentIndex = index;
    }
    
    public void StopUse() {}
	
	#endregion

    IEnumerator Attack() {

        if (animation == null) {
            yield break;
        }

        // Movement stays locked for the whole swing and is given back at the end, even after an
        // interrupt.
        allowControl = false;
        _active = true;
		
        _nunchuck.gameObject.SetActiveRecursively(true);
        _nunchuck.Activate();
		
        string anim = currentAnim;
        animation.CrossFade(currentAnim, animProperties.GetFadeInTime(currentAnim));
		
		ManagedAudio.GetClip("nunchuck_noHit").PlayOnce(c.control.position);

        while (!interupt && animation != null && animation[currentAnim].normalizedTime < 1) {

            // If the animation state was disabled, currentAnim is reset to the name taken at the
            // start.
            if (!animation[currentAnim].enabled) {
                currentAnim = anim;
            }
            yield return null;
        }

        // Skipping the fade when interrupted lets the interrupting action take over at once.
        if (!interupt && animation != null) {
            animation.Blend(currentAnim, 0, animProperties.GetFadeInTime(currentAnim));
            yield return new WaitForSeconds(animProperties.GetFadeInTime(currentAnim));
        }

        if (animation != null) {
            animation.Stop(currentAnim);
        }

        // The collider is switched off whether or not the Animation still exists.
        _nunchuck.gameObject.SetActiveRecursively(false);

        interupt = false;
        allowControl = true;
        _active = false;
        // StartUse tests both timers for truth, so the values set here shape the cooldown and
        // combo windows.
        coolDown = new Timer(0);
        comboTimer = new Timer(0.6f);
    }
	
    #region Public Methods

    public void HitEnemy(Enemy target, Vector3 collTarget) {
        // The hit sound needs canReceiveDamage, but DoDamage is called either way.
        if (target.canReceiveDamage) {
            ManagedAudio.GetClip("nunchuck_hit").PlayOnce(c.control.position);
        }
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
		lastAnim = null;
		// Both graphics start hidden; LateUpdate shows the right one on its next run.
		nunchuckGfx.SetActiveRecursively(false);
		nunchuckStaticGfx.SetActiveRecursively(false);
	}
	
	public void Deselect() { 
        _nunchuck.gameObject.SetActiveRecursively(false);
		nunchuckGfx.SetActiveRecursively(false);
		nunchuckStaticGfx.SetActiveRecursively(false);
		selected = false;
    }
	
	public void ReceiveMessage(string message) {
        switch (message) {
            case "StartLethal":
                _nunchuck.lethal = true;
                break;
            case "EndLethal":
                _nunchuck.lethal = false;
                break;
        }
    }

    #endregion
	
	public bool visible { get; private set; }
	
	public void BecomeInvisible(Material mat) {

		List<Renderer> rendererList = new List<Renderer>();
		// The true argument includes inactive children, so the hidden graphic's renderers are
		// swapped too.
		rendererList.AddRange( nunchuckGfx.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true) );
		rendererList.AddRange( nunchuckStaticGfx.GetComponentsInChildren<SkinnedMeshRenderer>(true) );

        foreach (Renderer renderer in rendererList) {


            var tempMats = renderer.materials;
			var tempList = new List<Material>();
			
			for (int i = 0; i < tempMats.Length; i++) {
				
				tempList.Add(tempMats[i]);
				
				// Originals are keyed by object name plus slot and recorded only on the first
				// call; a repeated name among these renderers makes Add throw.
				if(!orgsMatsInitialized){
					orgMatsList.Add(renderer.gameObject.name + "_" + i, tempMats[i]);
				}
				
				tempMats[i] = mat;
			}

			renderer.materials = tempMats;
        }
		
		orgsMatsInitialized = true;
		
		visible = false;
	}
	
	public void BecomeVisible() {
		
		List<Renderer> rendererList = new List<Renderer>();
		rendererList.AddRange( nunchuckGfx.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true) );
		rendererList.AddRange( nunchuckStaticGfx.GetComponentsInChildren<SkinnedMeshRenderer>(true) );

        foreach (Renderer renderer in rendererList) {

            var tempMats = renderer.materials;

            for (int i = 0; i < tempMats.Length; i++) {
                // Expects BecomeInvisible to have recorded every key; otherwise the lookup throws.
                tempMats[i] = orgMatsList[renderer.gameObject.name + "_" + i];
            }

            renderer.materials = tempMats;
        }

        visible = true;
        
	}
	
}
