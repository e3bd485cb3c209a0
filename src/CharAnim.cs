/*
 * Drives the character's animation clips from its movement state. Start is a coroutine that polls
 * every frame and cross-fades between run and idle by speed. It also launches separate coroutines
 * for the crouch, block, fall and wall-stick poses. Each pose coroutine sets a bool on entry and
 * clears it on exit, and the poll loop checks that bool so it does not start the same pose again
 * while one is still running.
 */
using UnityEngine;
using System.Collections;

public class CharAnim : MonoBehaviour
{
    public Char character;

    const string anim_idle = "idle";
    const string anim_run = "run";
    const string anim_fall = "jump down";
    const string altAnim_fall = "jump down alt";
    const string anim_stick = "stick to wall";
    const string anim_hurt1 = "gethit1";
    const string anim_hurt2 = "gethit2";
    const string anim_crouch = "crouch frame";
    const string anim_crouchStart = "crouch start";
    const string anim_crouchEnd = "crouch end";
    const string anim_block = "block frame";
    const string anim_blockStart = "block start";
    const string anim_blockEnd = "block end";

    public bool walkingOnSlope;
    /// <summary>
    /// This is the speed above which the run clip plays. It is compared squared, so 0.5 means a
    /// squared speed of 0.25.
    /// </summary>
    public float minRunSpeed = 0.5f;

    CharacterAnimationSets anim;
    bool falling;
    bool wallSticking;
    bool crouching;
    bool blocking;
    ManagedClip footStepSound;

    Timer footStepTimer;

    IEnumerator Start()
    {
        anim = GetComponentInChildren<CharacterAnimationSets>();
        GetComponentInChildren<Animation>().Stop();

        footStepSound = ManagedAudio.GetClip("footStep1");

        while(true)
        {
            if (!character.control.swingControl)
            {
                // The velocity is flattened before the test and compared against the squared
                // threshold, which avoids taking a square root.
                if (Utils.FlattenY(character.control.velocity).sqrMagnitude > minRunSpeed * minRunSpeed)
                {
                    // footstep sound
                    if (!footStepTimer &&
                        !character.control.swingControl &&
                        character.groundControl.isGrounded)
                    {
                        footStepSound.PlayOnce(character.control.position);
                        // A fresh timer on each step spaces footsteps by the 0.3 interval. A step
                        // sounds only while grounded.
                        footStepTimer = new Timer(0.3f);
                    }

                    anim.CrossFade(anim_run);
                }
                else
                    anim.CrossFade(anim_idle);

                // crouching, blocking, falling
                if (character.groundControl.isCrouching && !crouching)
                    StartCoroutine("Crouching");
                if (character.player.blocking && !blocking)
                    StartCoroutine("Block");
                // A fall starts once the body descends faster than 0.2 and is not grounded. It is
                // also restarted if the fall clip is no longer enabled.
                if (character.control.velocity.y < -0.2f)
                {
                    if (!falling || !anim[anim_fall].enabled)
                    {
                        if (!character.groundControl.isGrounded)
                            StartCoroutine("Fall");
                    }
                }
            }
            else
            {
                if (character.initGrapple.swingState == InitGrapple.State.None)
                {
                    if (!falling || !anim[anim_fall].enabled)
                        StartCoroutine("Fall");
                }
            }

            if (character.groundControl.isSticking && !wallSticking)
                StartCoroutine("WallStick");

            yield return null;
        }
    }

    public void Hurt()
    {
        // Skips while either hurt clip is playing. The int overload of Random.Range excludes its
        // upper bound, so each clip has an even chance.
        if (anim[anim_hurt1].enabled || anim[anim_hurt2].enabled) return;
        if (Random.Range(0, 2) == 0)
            StartCoroutine(PlayAnim(anim_hurt1));
        else
            StartCoroutine(PlayAnim(anim_hurt2));
    }

    IEnumerator Block()
    {
        blocking = true;

        StartCoroutine(PlayAnim(anim_blockStart));
        anim.CrossFade(anim_block);

        // The 0.1 timer holds the pose for a short minimum even if blocking is released at once.
        // Leaving ground mode ends the hold immediately.
        Timer t = new Timer(0.1f);
        while (!character.control.swingControl && (character.player.blocking || t))
        {
            // Pinning normalizedTime at 0 holds the block clip on its first frame instead of
            // letting it play through.
            anim[anim_block].normalizedTime = 0;
            yield return null;
        }

        StartCoroutine(PlayAnim(anim_blockEnd));
        yield return new WaitForSeconds(character.animProperties.GetFadeInTime(anim_blockEnd));

        anim.Stop(anim_block);

        blocking = false;
    }

    IEnumerator Crouching()
    {
        crouching = true;

        StartCoroutine(PlayAnim(anim_crouchStart));
        anim.CrossFade(anim_crouch);

        Timer t = new Timer(0.1f);
        while (!character.control.swingControl && (character.groundControl.isCrouching || t))
        {
            anim[anim_crouch].normalizedTime = 0;
            yield return null;
        }

        StartCoroutine(PlayAnim(anim_crouchEnd));
        yield return new WaitForSeconds(character.animProperties.GetFadeInTime(anim_crouchEnd));

        anim.Stop(anim_crouch);

        crouching = false;
    }

    IEnumerator PlayAnim(string animation)
    {
        anim.CrossFade(animation);
        // Waits for one full pass of the clip, then fades its weight to 0 over the clip's
        // configured fade time and stops it.
        while (anim[animation].normalizedTime < 1)  
            yield return null;
        anim.Blend(animation, 0, character.animProperties.GetFadeInTime(animation));
        yield return new WaitForSeconds(character.animProperties.GetFadeInTime(animation));
        anim.Stop(animation);
    }

    IEnumerator WallStick()
    {
        wallSticking = true;

        anim.CrossFade(anim_stick);
        while (character.groundControl.isSticking)
        {
            // The yield comes before the reset, so the clip advances one frame in each loop and is
            // then pulled back to its start.
            yield return null;
            anim[anim_stick].normalizedTime = 0;
        }

        anim.Stop(anim_stick);

        wallSticking = false;
    }

    IEnumerator Fall()
    {
        falling = true;
        anim.CrossFade(anim_fall);
        // On the rope, the fall clip jumps straight to its last frame.
        if (character.control.swingControl)
            anim[anim_fall].normalizedTime = 1;
        while (anim[anim_fall].normalizedTime < 1)
            yield return null;

        // keep playing the last frame of the fall anim for a while
        while (keepPlayingFallAnim())
        {
            anim[anim_fall].normalizedTime = 1;
            yield return null;
        }

        // Fades the fall clip out over 0.2 seconds, then stops it and clears the flag so that a
        // new fall can start.
        anim.Blend(anim_fall, 0, 0.2f);
        yield return new WaitForSeconds(0.2f);
        anim.Stop(anim_fall);
        falling = false;
    }

    /// <summary>
    /// On the rope, the last fall frame holds while no swing state is active. On the ground, it
    /// holds while the character is still descending faster than 0.2, is airborne and is flagged as
    /// falling.
    /// </summary>
    public bool keepPlayingFallAnim()
    {
        if (character.control.swingControl)
            return character.initGrapple.swingState == InitGrapple.State.None;
        else
        {
            return character.control.velocity.y < -0.2f && 
                falling && 
                !character.groundControl.isGrounded;
        }
    }
}
