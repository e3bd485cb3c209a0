/*
 * Keeps the character's list of owned weapons and which one is selected, and routes use,
 * interrupt, switching and ammo calls to the selected weapon. On Start it finds the weapon
 * graphics and colliders in the scene and hides them, then restores the saved weapons from
 * GameInfo.weaponStates and reselects GameInfo.activeWeapon. PickupWeapon, RemoveWeapon, GiveAmmo
 * and ChangeWeapon keep GameInfo in step with the list, so the same loadout comes back the next
 * time Start runs. SpecialMoves reads activeWeapon to hide or show it, and ChangeWeapon reads the
 * invisibility state back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharWeaponControl : MonoBehaviour {
    private Char c;

    public Weapon activeWeapon { get; private set; }
    private List<Weapon> weapons = new List<Weapon>();

    /// <summary>
    /// Index into weapons of the selected weapon, kept in step by both SwitchWeapon overloads that
    /// take an index and by the wrap-around in the up/down overload.
    /// </summary>
    private int weaponIterator;

    /// <summary>
    /// True between StartUse and StopUse; while set, switching weapons is refused.
    /// </summary>
    private bool weaponUse = false;

    private ManagedClip switchSound;
    private ManagedClip noAmmoSound;

    private MeleeCollider staff;
    private MeleeCollider nunchucks;
    private MeleeCollider groundPunch;
    private MeleeCollider backFlip;
    private MeleeCollider corkScrew;

    private GameObject staffGfx;
    private GameObject nunchuckGfx;
    private GameObject nunchuckStaticGfx;
    private GameObject grappleGunGfx;
    private GameObject shurikenGfx;

    //weapon access
    public Weapon PickupWeapon(Weapons weapon) {
        // A second pickup of a type already held returns null and changes nothing, not even
        // GameInfo.
        foreach(Weapon w in weapons) {
            if(w.name == weapon) {
                return null;
            }
        }
        Weapon newWeapon = null;

        switch(weapon) {
            case Weapons.Shurikens:
                newWeapon = AddWeapon(new Shurikens(gameObject, shurikenGfx));
                break;
            case Weapons.GrappleGun:
                newWeapon = AddWeapon(new GrappleGun(grappleGunGfx));
                break;
            case Weapons.Staff:
                newWeapon = AddWeapon(new Staff(gameObject, staff, staffGfx));
                break;
            case Weapons.SuperSpeed:
                newWeapon = AddWeapon(new SuperSpeed(this, c));
                break;
            case Weapons.Invisibility:
                newWeapon = AddWeapon(new Invisibility(this, c));
                break;
            case Weapons.GroundPunch:
                // Start disables these collider objects, and only looks them up for the matching
                // character, so the move's collider is switched back on here when the move is
                // gained.
                groundPunch.gameObject.SetActiveRecursively(true);
                newWeapon = AddWeapon(new GroundPunch(this, c, groundPunch));
                break;
            case Weapons.BackFlip:
                backFlip.gameObject.SetActiveRecursively(true);
                newWeapon = AddWeapon(new BackFlip(this, c, backFlip));
                break;
            case Weapons.CorkScrew:
                corkScrew.gameObject.SetActiveRecursively(true);
                newWeapon = AddWeapon(new CorkScrew(this, c, corkScrew));
                break;
            case Weapons.Nunchucks:
                newWeapon = AddWeapon(new Nunchucks(gameObject, nunchucks, nunchuckGfx, nunchuckStaticGfx));
                break;
            case Weapons.Melee:
                newWeapon = AddWeapon(new Melee(gameObject));
                break;
            case Weapons.ThrowMode:
                newWeapon = AddWeapon(new ThrowMode(this, c));
                break;
        }

        // Marks the weapon owned with zero ammo; Start adds the saved ammo back afterwards through
        // GiveAmmo.
        GameInfo.weaponStates[weapon] = new WeaponState(true, 0);
        // Selects the new weapon, which is last in the list, but only if the SwitchWeapon(int)
        // guards let it through.
        SwitchWeapon(weapons.Count-1);
        
        return newWeapon;
    }
    
    private Weapon AddWeapon(Weapon weapon) {
        weapons.Add(weapon);
        return weapon;
    }

    public void RemoveWeapon(Weapon weap) {
        if(weapons.Contains(weap)) {
            weapons.Remove(weap);
            // The saved state is reset to not owned with zero ammo, so Start will not restore this
            // weapon.
            GameInfo.weaponStates[weap.name] = new WeaponState(false, 0);
        }
    }

    //unity event functions

    private void Awake() {
        c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
    }
    private void Start() {
        switchSound = ManagedAudio.GetClip("weaponchange");
        noAmmoSound = ManagedAudio.GetClip("noAmmo");


        grappleGunGfx = GameObject.Find("GrappleGun");
        grappleGunGfx.SetActiveRecursively(false);

        staff = GameObject.Find("Large_staff").GetComponent<MeleeCollider>();
        staff.gameObject.SetActiveRecursively(false);
        staffGfx = GameObject.Find("Large_staff_Gfx");
        staffGfx.SetActiveRecursively(false);

        shurikenGfx = GameObject.Find("Shuriken_Gfx");
        shurikenGfx.SetActiveRecursively(false);


        nunchuckGfx = Utils.Find(gameObject, "Nunchucks");
        nunchuckGfx.SetActiveRecursively(false);
        nunchuckStaticGfx = Utils.Find(gameObject, "NunchuckGfx");
        nunchuckStaticGfx.SetActiveRecursively(false);
        nunchucks = Utils.Find(gameObject, "NunchucksColl").GetComponent<MeleeCollider>();
        nunchucks.gameObject.SetActiveRecursively(false);

        // With no selected character, the default prefab's name decides; otherwise the character
        // id does (1, 2, 3). Each special-move collider is looked up only for its own character
        // and stays null for the others.
        if((CharacterSelection.selectedCharacter == null ?
            Game.instance.defaultPlayerPrefab.name == "Mike" : CharacterSelection.selectedCharacter.id == 1)) {  //is mike
            groundPunch = GameObject.Find("GroundPunchCollider").GetComponent<MeleeCollider>();
            groundPunch.gameObject.SetActiveRecursively(false);
        }
        if((CharacterSelection.selectedCharacter == null ?
            Game.instance.defaultPlayerPrefab.name == "Owen" : CharacterSelection.selectedCharacter.id == 2)) {    //is owen
            backFlip = GameObject.Find("BackFlipCollider").GetComponent<MeleeCollider>();
            backFlip.gameObject.SetActiveRecursively(false);

        }
        if((CharacterSelection.selectedCharacter == null ?
            Game.instance.defaultPlayerPrefab.name == "Amanda" : CharacterSelection.selectedCharacter.id == 3)) { //is amanda
            corkScrew = GameObject.Find("CorkScrewCollider").GetComponent<MeleeCollider>();
            corkScrew.gameObject.SetActiveRecursively(false);
        }


		//load Weapon state
		Weapons savedWeapon = GameInfo.activeWeapon;

        // The picked-up entries are copied out first because PickupWeapon writes into
        // GameInfo.weaponStates, which must not change while it is being enumerated.
        Dictionary<Weapons, WeaponState> pickedUpWeapons = new Dictionary<Weapons,WeaponState>();

        foreach(var w in GameInfo.weaponStates) {
            if(w.Value.pickedUp) {
                pickedUpWeapons.Add(w.Key, w.Value);
            }
        }

        foreach(var w in pickedUpWeapons) {
            Weapon weapon = PickupWeapon(w.Key);
            if(w.Value.ammo > 0) {
                // Example: saved ammo 5, PickupWeapon resets the stored value to 0, then GiveAmmo
                // adds 5 back to both GameInfo and the weapon.
                GiveAmmo(weapon, w.Value.ammo);    //if it is ok it uses all that ammo
            }
        }

        // The saved type read before the loop is used, since each PickupWeapon call overwrites
        // GameInfo.activeWeapon; if the type is not held, the index is -1, SwitchWeapon ignores
        // it, and the last weapon picked up stays selected.
        int index = FindIndexOfType(savedWeapon);

        SwitchWeapon(index);
    }

    public void StartUse() {
        // Use is refused for a dead player, and, unless swing control is on, while blocking or
        // while crouching with a weapon not usable crouched.
        if((!c.control.swingControl && ((c.groundControl.isCrouching && !activeWeapon.useWhileCrouching) || c.player.blocking)) || !c.player.alive) return;
        // An empty ammo weapon is dropped on use: the no-ammo sound plays, the weapon is removed,
        // and slot 0 is forced active past the usual switching guards.
        if(activeWeapon.useAmmo && ((WeaponWithAmmo)activeWeapon).ammo <= 0) {
            noAmmoSound.PlayOnce();
            RemoveWeapon(activeWeapon);
            SwitchWeapon(0, true);
            return;
        }
        weaponUse = true;
        activeWeapon.StartUse();
    }

    public void StopUse() {
        if(!c.control.swingControl && ((c.groundControl.isCrouching && !activeWeapon.useWhileCrouching) || c.player.blocking)) return;
        weaponUse = false;
        activeWeapon.StopUse();
    }

    private void ChangeWeapon(Weapon weapon) {
        if(activeWeapon == weapon) return;
        // The switch sound is skipped while the no-ammo sound still plays, so an empty-weapon
        // switch does not layer both.
        if(!noAmmoSound.isRunning)
            switchSound.PlayOnce();

        if(activeWeapon != null) activeWeapon.Deselect();

		// Recording the type here is what lets Start reselect it.
		GameInfo.activeWeapon = weapon.name;
        activeWeapon = weapon;
        activeWeapon.Select();

        // A newly selected weapon is made to match the current invisibility state of the
        // character.
        if(c.specialMoves.invisibilityActive && activeWeapon.visible) {
            activeWeapon.BecomeInvisible(c.specialMoves.invisibilityMaterial);
        }
        else if(!c.specialMoves.invisibilityActive && !activeWeapon.visible) {
            activeWeapon.BecomeVisible();
        }

        HUD.instance.UpdateWeapon(weapon);
    }

    public void Interupt() {
        // Nothing happens unless the weapon is in use or reports itself active; this overload also
        // honours interuptAble, ForceInterupt does not.
        if(!weaponUse && ! activeWeapon.active) return;
        if(activeWeapon.interuptAble) {
            activeWeapon.Interupt();
        }
    }

    public void ForceInterupt() {
        if(!weaponUse && !activeWeapon.active) return;
        activeWeapon.Interupt();
    }

    public void SwitchWeapon(bool up) {
        if(weaponUse || (activeWeapon != null && activeWeapon.active) || !c.player.alive) return;
        if(up) {
            weaponIterator++;
        }
        else {
            weaponIterator--;
        }
        // Wraps in both directions: with 3 weapons, stepping down from 0 gives (-1 + 3) % 3 = 2,
        // stepping up from 2 gives 5 % 3 = 0.
        weaponIterator = (weaponIterator + weapons.Count) % weapons.Count;

        ChangeWeapon(weapons[weaponIterator]);
    }
    public void SwitchWeapon(int index) {
        if(weaponUse || (activeWeapon != null && activeWeapon.active) || !c.player.alive) return;
        if(index < 0 || index >= weapons.Count) return;

        weaponIterator = index;
        ChangeWeapon(weapons[index]);
    }
    //force actvates the weapon even if it is the current weapon
    public void SwitchWeapon(int index, bool force) {
        if(force) {
            weaponIterator = index;
            ChangeWeapon(weapons[index]);
        }
        else {
            SwitchWeapon(index);
        }
    }

    public void GiveAmmo(Weapons weapon, int amount) {
        // Every held weapon of that type receives the amount.
        foreach(Weapon w in weapons) {
            if(w.name == weapon) {
                GiveAmmo(w, amount);
            }
        }
    }

    public void GiveAmmo(Weapon weapon, int amount) {
        if(!weapon.useAmmo) return;
        // Keeps the owned flag and adds to the saved count: stored 5 plus 3 gives 8.
        GameInfo.weaponStates[weapon.name] = new WeaponState(GameInfo.weaponStates[weapon.name].pickedUp, GameInfo.weaponStates[weapon.name].ammo + amount);
        ((WeaponWithAmmo)weapon).GiveAmmo(amount);
    }

    /// <summary>
    /// Messages for a weapon type that is not selected are dropped.
    /// </summary>
    public void SendMessageToWeapon(Weapons weapon, string message) {
        if(weapon == activeWeapon.name) {
            activeWeapon.ReceiveMessage(message);
        }
    }

    public int FindIndexOfWeapon(Weapon weapon) {
        for(int i = 0; i < weapons.Count; i++) {
            if(weapons[i] == weapon) return i;
        }
        return -1;
    }
    /// <summary>
    /// Returns the first weapon of that type, or -1 when none is held.
    /// </summary>
    public int FindIndexOfType(Weapons type) {
        for(int i = 0; i < weapons.Count; i++) {
            if (weapons[i].name == type) return i;
        }
        return -1;
    }
}
