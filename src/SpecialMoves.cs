/*
 * Runs the timed special moves, throw mode (5 s), super speed (10 s) and invisibility (6 s), each
 * as a coroutine. A move sets up its effect, waits until its Timer runs out or the shared interupt
 * flag is raised, then undoes its changes and clears its active flag. InteruptSpecialMoves raises
 * that flag and keeps it raised until both invisibility and super speed have ended, so those two
 * stop early together. Throw mode also stops when the flag is raised, but the wait does not check
 * it. CharWeaponControl reads invisibilityActive when it changes weapons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialMoves : MonoBehaviour {
    private Char character;

    public Material invisibilityMaterial;

    public Renderer outlineRenderer;

    public Color superSpeedOutline;
    public Color throwModeOutline;

    public bool superSpeedActive { get; private set; }
    public bool invisibilityActive { get; private set; }
    public bool throwModeActive { get; private set; }

    /// <summary>
    /// Shared early-stop request checked by every move's wait loop.
    /// </summary>
    private bool interupt = false;

    void Start() {
        character = GetComponent<Char>();
		superSpeedActive = false;
    }

    public void InteruptSpecialMoves() {
        StartCoroutine(Interupt());
    }

    private IEnumerator Interupt() {
        interupt = true;
        while(invisibilityActive || superSpeedActive) {
            yield return null;
        }
        // The flag is cleared only after the flash has been interrupted as well.
        yield return character.flash.InteruptFlash();
        interupt = false;
    }

    public void DoThrowMode() {
        // A repeat request is ignored while throwModeActive is set.
        if(!throwModeActive) StartCoroutine(ThrowMode());
    }
    private IEnumerator ThrowMode() {
        character.flash.DisableFlash();

        yield return character.flash.InteruptFlash();

        SetOutline(throwModeOutline);
        throwModeActive = true;

        Timer t = new Timer(5f);
        // Waits one frame at a time until the Timer evaluates false or an interrupt is requested.
        while(t && !interupt) {
            yield return null;
        }

        throwModeActive = false;

        character.flash.EnableFlash();
        RemoveOutline();
    }

    public void DoSuperSpeed() {
        if(!superSpeedActive) StartCoroutine(SuperSpeed());
    }
    private IEnumerator SuperSpeed() {
        character.flash.DisableFlash();

        yield return character.flash.InteruptFlash();

        SetOutline(superSpeedOutline);
        // Animations get a factor of 2 and movement a factor of 1.5; at the end the movement
        // multiplier is set back to 1 and MultiplyAllSpeed is called with 1.
        character.animProperties.MultiplyAllSpeed(2f);
        character.control.speedMultiplier = 1.5f;
        superSpeedActive = true;

        Timer t = new Timer(10f);
        while(t && !interupt) {
            yield return null;
        }

        character.animProperties.MultiplyAllSpeed(1f);
        character.control.speedMultiplier = 1f;
        superSpeedActive = false;

        character.flash.EnableFlash();
        RemoveOutline();
    }

    public void DoInvisibility() {
        if(!invisibilityActive) StartCoroutine(Invisibility());
    }
    private IEnumerator Invisibility() {
        // The flag is set and the character made unattackable before the first yield, so both hold
        // even while the flash is still being interrupted.
        invisibilityActive = true;
        character.controls.CantBeAttacked();

        character.flash.DisableFlash();

        yield return character.flash.InteruptFlash();


        List<Material> orgMats = new List<Material>();
        Material[] mats = character.charRenderer.materials;
        // Each material is swapped for a new copy of invisibilityMaterial that carries over the
        // original normal map; the originals are kept so they can be put back.
        for(int i = 0; i < mats.Length; i++) {
            orgMats.Add(mats[i]);
            mats[i] = new Material(invisibilityMaterial);
            mats[i].SetTexture("_BumpMap", orgMats[i].GetTexture("_BumpMap"));
        }
        character.charRenderer.materials = mats;

        // The held weapon is hidden too; later weapon changes copy this state through
        // invisibilityActive.
        character.weaponControl.activeWeapon.BecomeInvisible(invisibilityMaterial);

        Timer t = new Timer(6);
        while(t && !interupt) yield return null;

        // An effect object is spawned one unit toward negative z from the character.
        GameObject.Instantiate(character.projectiles.invisibilityEffect, character.control.position + new Vector3(0,0,-1), Quaternion.identity);

        character.charRenderer.materials = orgMats.ToArray();
        character.weaponControl.activeWeapon.BecomeVisible();

        character.flash.EnableFlash();
        invisibilityActive = false;

        character.controls.CanBeAttacked();
    }

    public void SetOutline(Color c) {
        // Only materials that have an _OutlineColor property are changed.
        foreach(Material m in outlineRenderer.materials) {
            if(m.HasProperty("_OutlineColor")) {
                m.SetColor("_OutlineColor", c);
            }
        }
    }
    public void RemoveOutline() {
        SetOutline(Color.black);
    }
}
