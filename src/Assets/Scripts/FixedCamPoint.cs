/*
 * On entry, fades the camera to a fixed camera; on exit, fades it back. isActive tracks whether
 * that switch is in effect.
 */
using UnityEngine;

public class FixedCamPoint : Pickup {
    public FixedCam cam;
    public float fadeInTime = 1f;
    public float fadeOutTime = .5f;

    public bool isActive{
        get;
        private set;
    }

    public void Disable() {
        // The guard means FromFixedCam runs only when this point actually switched the camera.
        if (isActive)
            Out(); 
    }
    	
    override protected void Action(Player player) {
        isActive = true;
    	player.character.camDirector.ToFixedCam(cam, fadeInTime);
    }
    	
    override protected void Out() {
        isActive = false;
    	player.character.camDirector.FromFixedCam(fadeOutTime);
    }
}
