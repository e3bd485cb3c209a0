/*
 * Shuriken weapon for an AI goon: StartUse runs the Throw coroutine, which plays the throw
 * animation once per shuriken the goon throws and then holds a one-second cooldown, while the
 * projectiles are spawned only when a "Throw" message arrives. For the Rhymer model, repeated uses
 * within the wave timer push the desired distance out for ten seconds. The weapon counts as active
 * while firing or cooling down.
 */
using UnityEngine;
using System.Collections;

public class RhymerShurikens : Weapon, AiWeapon {
	
	#region Constant
	
	const float fireInterval = 1;
	const string anim = "shuriken throw";
	
	#endregion
	
	#region Private
	
	GameObject owner;
	Goon goon;
	
	bool fireing;
	bool coolDown;
	bool interupt;

    ManagedClip throwSound;
	
	float normalDisDist;
	/// <summary>
	/// Normal desired distance; WaveCoolDown replaces it for a while.
	/// </summary>
	float disDist = 6;
	int wave;
	
	Timer waveTimer;
	
	#endregion

    public RhymerShurikens(Goon owner) {

        this.owner = owner.gameObject;
        goon = owner;
        throwSound = ManagedAudio.GetClip("shuriken_throw");
		
		goon.shurikenGfx.SetActiveRecursively(false);
		// Captures the default 6 so WaveCoolDown can restore it.
		normalDisDist = disiredDistance;
		
		visible = true;
    }
	
	#region Interface Properties
	
	public float disiredDistance {
		get { return disDist; }
	}
	
	public float minDist {
		get { return 0; }
	}
	
	public float maxDist {
		get { return 6; }
	}
	
	public Weapons name {
		get { return Weapons.Shurikens; }
	} 
	
	public WeaponType weaponType {
		get { return WeaponType.LongRange; }
	}
	
	public bool active {
		get { return fireing || coolDown; }
	}
	
	public bool useWhileCrouching {
		get { return false; }	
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
		
		if (coolDown) { return; }
		
		
		if (goon.modelType == Goon.Model.Rhymer) {
			// The Timer's bool test decides whether this use continues a wave: the first use gives
			// wave 0, a second while the timer tests true gives wave 1 and starts WaveCoolDown.
			if (waveTimer) { 
				wave++; 
			} else { 
				wave = 0;
			}
			
			waveTimer = new Timer(5);
			
			if (wave >= 1) {
				Coroutines.Run(WaveCoolDown());	
			}
		}
		
        fireing = true;
        Coroutines.Run(Throw());
    }
	
	IEnumerator WaveCoolDown() {
		// Holds a desired distance of 10000 for 10 seconds, then returns to the saved default.
		disDist = 10000;
		yield return new WaitForSeconds(10);
		disDist = normalDisDist;
	} 
	
	public void StopUse() {
		
	}
	
	IEnumerator Throw() {

        if (interupt) { yield break; }

        goon.allowControl = false;

        // One pass per shuriken: crossfade the throw, wait for it to finish, fade it out and stop
        // it.
        for (int i = 0; i < goon.throwShurikens; i++) {

            if (goon.anim != null) {
                goon.anim.CrossFade(anim);
            }

            // Waiting for Throw Finish
            while (!interupt && goon.anim != null && goon.anim[anim].normalizedTime < 1) {
                yield return null;
            }

            if (!interupt && goon.animProperties != null && goon.anim != null) {
                goon.anim.Blend(anim, 0, goon.animProperties.GetFadeInTime(anim));
                yield return new WaitForSeconds(goon.animProperties.GetFadeInTime(anim));
            }

            if (goon.anim != null) {
                goon.anim.Stop(anim);
            }

        }

        // Control returns only after all throws; the weapon then stays active through the
        // fireInterval wait.
        goon.allowControl = true;

        fireing = false;
        coolDown = true;
        yield return new WaitForSeconds(fireInterval);
        coolDown = false;
        interupt = false;
    }

    void SpawnShuriken(Vector3 pos, Vector3 dir, Vector3 initVelo) {
        GameObject tempShuri = (GameObject)GameObject.Instantiate(goon.prefab_Shuriken);
        Shuriken tempShuriCS = tempShuri.GetComponent<Shuriken>();
        // Launched from the goon's left hand along its normalized walking direction with its
        // rigidbody velocity, aimed at the player's target bone.
        tempShuriCS.LaunchAt(pos, dir, initVelo, owner, goon.player.control.targetBone.position);
    }

    void ThrowShuriken() {

        if (!interupt && goon != null) {

            throwSound.PlayOnce(goon.transform.position);

            SpawnShuriken(goon.leftHand.position, goon.walker.dir.normalized, goon.walker.rigidbody.velocity);
        }
    }
	
	/// <summary>
	/// Ends the throw loop early and marks cooldown; a running Throw clears both flags after its
	/// fireInterval wait.
	/// </summary>
	public void Interupt() {
		interupt = true;
        fireing = false;
        coolDown = true;
	}
	
	public void Select() { goon.shurikenGfx.SetActiveRecursively(true); }
	
	public void Deselect() { goon.shurikenGfx.SetActiveRecursively(false); }
	
	public void ReceiveMessage(string message) {
        switch (message) {
            // This message is the only path that spawns a shuriken.
            case "Throw":
                ThrowShuriken();
                break;
        }
    }
	
	public bool visible { get; private set; }
	
	public void BecomeInvisible(Material mat) {
		visible = false;
	}
	
	public void BecomeVisible() {
		visible = true;
	}
	
	#endregion
}
