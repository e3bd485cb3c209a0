/*
 * Toggles a grapple swing for the player character: each StartUse either fires a rope or releases
 * the current swing, depending on the swinging flag. Firing runs the BeginSwing coroutine, which
 * waits partway into the shoot animation before asking the rope point manager for an anchor, then
 * hands the result to the character's InitGrapple. Whether the weapon counts as active is read
 * from the character's swing state, not from this class. Invisibility swaps every child renderer's
 * materials and remembers the originals so BecomeVisible can put them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrappleGun : Weapon {

    #region Constant

    const string anim_shoot = "grapple shoot";
	
    #endregion

    #region Private

    RopePointManager rpm;
    Char c;
	GameObject gfx;
	
    bool swinging;
    bool orgsMatsInitialized;

    Dictionary<string, Material> orgMatsList = new Dictionary<string, Material>();
	
	ManagedClip shootSound;
	
	#endregion
    #region MonoBehaviour

    public GrappleGun(GameObject grappleGunGfx) {
		
        // Both lookups need objects tagged RopePointManager and Char to exist when the weapon is
        // built; otherwise the chained GetComponent call fails on null.
        GameObject gO = GameObject.FindWithTag("RopePointManager");
        rpm = gO.GetComponent<RopePointManager>();

        c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();

		gfx = grappleGunGfx;
		
		shootSound = ManagedAudio.GetClip("grapple_shoot");
		
		visible = true;
    }
	
	#endregion
	
	#region Interface Properties
	
	public Weapons name {
		get { return Weapons.GrappleGun; }
	} 
	
	public WeaponType weaponType {
		get { return WeaponType.NoHarm; }
	}
	
	public bool active {
		// Any swing state other than None counts as in use, whatever this class's own swinging
		// flag says.
		get { return !(c.initGrapple.swingState == InitGrapple.State.None); }
	}
	
	public bool useWhileCrouching {
		get { return false; }	
	}
	
	public bool useAmmo {
		get { return false; }	
	}
	
	public bool interuptAble {
		get { return true; }	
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
		
		if (swinging) { 
			EndSwing();
		} else { 
			StartSwing();
		}
	}
	
	IEnumerator BeginSwing() {
		
		shootSound.PlayOnce(c.control.position);
		
		c.anim.CrossFade(anim_shoot);
		// The anchor is only picked once the shoot animation is 40% through.
		while (c.anim[anim_shoot].normalizedTime < 0.4f) {
			yield return null;	
		}
		
		bool succes;
		// On failure the returned point is still passed to FailSwing.
		Vector3 closestPoint = rpm.GetPoint(c.control.position, c.control.direction, out succes);
		if (succes) {
			swinging = true;
			
			if (!c.control.swingControl) {
				c.control.ToSwingControl();
			}
			
			c.initGrapple.InitSwing(closestPoint);
		} else {		
			c.initGrapple.FailSwing(closestPoint);
		}
		
		// The rest of the animation is waited out before stopping it, whether or not an anchor was
		// found.
		while (c.anim[anim_shoot].normalizedTime < 1f) {
			yield return null;	
		}
		c.anim.Stop(anim_shoot);
	}
	
	void StartSwing() {
		
        // A new shot starts only from the None state and never while the character is sticking.
        if (c.initGrapple.swingState == InitGrapple.State.None && !c.groundControl.isSticking) {
            Coroutines.Run(BeginSwing());
		}
	}
	
	void EndSwing() {
		
        // Only a live swing is stopped; in state None the flag is just cleared, and any other
        // state leaves it set so the next StartUse tries to end again.
        if (c.initGrapple.swingState == InitGrapple.State.Swinging) {

            swinging = false;
            c.initGrapple.StopSwing();

        } else if (c.initGrapple.swingState == InitGrapple.State.None) {
            
            /* Stay */
            
            swinging = false;
        }
    }
	
	public void StopUse() {
		
	}
	
	public void Interupt() {
		EndSwing();
	}
	
	public void Select() {
        gfx.SetActiveRecursively(true);
        gfx.renderer.enabled = true;
        Renderer[] renderers = gfx.GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = true;

        }
    }
	
	public void Deselect() { 
		gfx.active = false;
		gfx.SetActiveRecursively(false);
    }
	
	public void ReceiveMessage(string message) {
		
	}
	
	public bool visible { get; private set; }
	
	public void BecomeInvisible(Material mat) {

        foreach (Renderer renderer in gfx.GetComponentsInChildren<Renderer>()) {

            Material[] tempMats = renderer.materials;
            List<Material> tempList = new List<Material>();

            for (int i = 0; i < tempMats.Length; i++) {

                tempList.Add(tempMats[i]);

                // Originals are recorded only on the first call, keyed by renderer object name
                // plus slot, as in name_0; two renderers with the same name would collide in Add.
                if (!orgsMatsInitialized) {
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
		
		// Nothing was recorded yet, so there is nothing to restore.
		if (orgMatsList.Count <= 0 ) { return; }
		
        foreach (Renderer renderer in gfx.GetComponentsInChildren<Renderer>()) { 
			
            Material[] tempMats = renderer.materials;

            for (int i = 0; i < tempMats.Length; i++) {
                // Every slot must have a recorded key; a renderer or slot added after the first
                // BecomeInvisible makes this lookup throw.
                tempMats[i] = orgMatsList[renderer.gameObject.name + "_" + i];
            }


            renderer.materials = tempMats;
        }

        visible = true;
	}
	
	#endregion

}
