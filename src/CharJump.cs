/*
 * Runs jumps as coroutines. Each waits for its prep clip to finish, then writes launch speeds into
 * groundControl.jumpVelocity; CharGroundControl.Move then applies gravity and landing. Jump picks
 * the alternate animation set one time in three. Wall and stair jumps flip facing and reuse Jump,
 * with wallJumping and stairJump choosing the vertical speed. The Start loop clears jumping once
 * grounded or sticking and stops leftover jump clips.
 */
using UnityEngine;
using System.Collections;

public class CharJump : MonoBehaviour 
{
    const float jumpSpeed = 12;
    const float horWallJump = 9;
    const float verWallJump = 13;
    const float stairSpeed = 10;
    const string anim_jumpPrep = "jump prep";
    const string anim_jumpUp = "jump up";
	const string altAnim_jumpPrep = "jump prep alt";
    const string altAnim_jumpUp = "jump up alt";
	const string altAnim_jumpDown = "jump down alt";
    const float altJumpPercentage = 30;

	public Char character;
	Animation anim;
    bool jumping;
    bool wallJumping;
    bool stairJump;
    Timer jumpPreping;
    ManagedClip jumpSound;
	/// <summary>
	/// Launch speeds are divided by these, so 1 means full speed and 2 halves it. Wall and stair
	/// vertical speeds ignore yDivider.
	/// </summary>
	float jumpYSpeedDivider = 1;
	float jumpXSpeedDivider = 1;

	public float CurrentXDivider
	{
		get
		{
			return jumpXSpeedDivider;
		}
	}

	public float CurrentYDivider
	{
		get
		{
			return jumpYSpeedDivider;
		}
	}

	void Awake()
	{
		anim = GetComponentInChildren<Animation>();
	}

	public void SetJumpDivider(float xDivider, float yDivider)
	{
		jumpYSpeedDivider = yDivider;
		jumpXSpeedDivider = xDivider;
	}

	public void ResetJumpDivider()
	{
		jumpYSpeedDivider = 1;
		jumpXSpeedDivider = 1;
	}

	/// <summary>
	/// Any running jump is stopped by name first. Random.Range(0, 3) yields 0, 1 or 2, so the
	/// alternate jump runs one time in three.
	/// </summary>
	public Coroutine Jump(float horVelo)
	{
		character.camDirector.zoomControl.SetZoom(-3.0f, 0.5f);

        if(jumping)
        {
            StopCoroutine("_Jump");
            StopCoroutine("_AltJump");
        }

        if(Random.Range(0, 3) == 0)
        {
            return StartCoroutine("_AltJump", horVelo);
        }

		return StartCoroutine("_Jump", horVelo);
	}

    public Coroutine Jump()
    {
		return Jump(0);
    }
    
    /// <summary>
    /// Releases the wall and ladder through the property setters before launching.
    /// </summary>
    public Coroutine WallJump()
    {
        character.groundControl.isSticking = false;
        character.groundControl.isClimbing = false;

        if(wallJumping)
        {
            StopCoroutine("_WallJump");
            StopCoroutine("_Jump");
            StopCoroutine("_AltJump");
        }

        return StartCoroutine("_WallJump", horWallJump);
    }
    
    public Coroutine WallJump(float velocity)
    {
        character.groundControl.isSticking = false;
        character.groundControl.isClimbing = false;
        
        if(wallJumping)
        {
            StopCoroutine("_WallJump");
            StopCoroutine("_Jump");
            StopCoroutine("_AltJump");
        }
        
        return StartCoroutine("_WallJump", velocity);
    }

    public Coroutine StairJump(float velocity)
    {
        stairJump = true;
        return WallJump(velocity);
    }

    /// <summary>
    /// Facing right (1,0,0) with velocity 9, the character turns left and launches with x = -9,
    /// away from the wall. The flags clear only after the nested jump coroutine finishes.
    /// </summary>
    IEnumerator _WallJump(float velocity)
    {
        wallJumping = true;

        Vector3 charDir = character.control.direction;
        character.control.direction = new Vector3(-charDir.x, charDir.y, charDir.z);

        yield return Jump(-charDir.x * velocity);

        wallJumping = false;
        stairJump = false;
    }
    
    IEnumerator _AltJump(float horVelo)
    {
        jumpPreping = new Timer(0.3f);
        jumping = true;
        anim.CrossFade(altAnim_jumpPrep);

        while(anim[altAnim_jumpPrep].normalizedTime < 1.0f)
        {
            yield return null;
        }

        // Normal jumps use 12/yDivider, stair jumps 10 and wall jumps 13.
        if(!wallJumping)
            character.groundControl.jumpVelocity.y = jumpSpeed/jumpYSpeedDivider;
        else
            character.groundControl.jumpVelocity.y = stairJump ? stairSpeed : verWallJump;

        // play sound
        jumpSound.PlayOnce(character.control.position);

		character.groundControl.jumpVelocity.x = horVelo/jumpXSpeedDivider;
		
        if(character.groundControl.isSticking)
            character.groundControl.StopSticking();
		
        anim.CrossFade(altAnim_jumpUp);
        while(anim[altAnim_jumpUp].normalizedTime < 1.0f)
        {
            yield return null;
        }
        
        anim.Stop(altAnim_jumpPrep);
        anim.Stop(altAnim_jumpUp);
        anim.Play(altAnim_jumpDown);
        jumping = false;
        character.camDirector.zoomControl.SetZoom(0.0f, 1.0f);
        
        while(anim[altAnim_jumpDown].normalizedTime < 1.0f)
        {
            yield return null;
        }

        // The alternate variant holds the last frame of its fall clip while charAnim reports
        // falling.
        while(character.charAnim.keepPlayingFallAnim())
        {
            anim[altAnim_jumpDown].normalizedTime = 1.0f;
            yield return null;
        }

        anim.Blend(altAnim_jumpDown, 0, 0.1f);

        yield return new WaitForSeconds(0.1f);
        anim.Stop(altAnim_jumpDown);
    }

    IEnumerator _Jump(float horVelo)
    {
        jumpPreping = new Timer(0.3f);
        jumping = true;
        anim.CrossFade(anim_jumpPrep);
        
        while(anim[anim_jumpPrep].normalizedTime < 1.0f)
        {
            yield return null;
        }

        if(!wallJumping)
            character.groundControl.jumpVelocity.y = jumpSpeed/jumpYSpeedDivider;
        else
            character.groundControl.jumpVelocity.y = stairJump ? stairSpeed : verWallJump;

        // play sound
        jumpSound.PlayOnce(character.control.position);
        
        character.groundControl.jumpVelocity.x = horVelo/jumpXSpeedDivider;
		
        if(character.groundControl.isSticking)
            character.groundControl.StopSticking();
		
        anim.CrossFade(anim_jumpUp);
        while(anim[anim_jumpUp].normalizedTime < 1.0f)
        {
            yield return null;
        }
        
        // Holds the last jump-up frame until the controller's vertical velocity drops to -0.1 or
        // below.
        while(character.groundControl.velocity.y > -0.1f)
        {
            anim[anim_jumpUp].normalizedTime = 1.0f;
            yield return null;
        }
        
        anim.Blend(anim_jumpUp, 0, 0.3f);

        yield return new WaitForSeconds(0.3f);
        anim.Stop(anim_jumpUp);
        jumping = false;

        character.camDirector.zoomControl.SetZoom(0.0f, 1.0f);
    }
	

	// Use this for initialization
	IEnumerator Start () 
	{
        // Chooses the jump sound by the selected character's name, falling back to a fixed name
        // when none is selected.
        jumpSound = ManagedAudio.GetClip(string.Format("jump_{0}", CharacterSelection.selectedCharacter != null ? CharacterSelection.selectedCharacter.name : "mike"));

		while(true)
		{
            // The 0.3 s jumpPreping timer keeps takeoff from being read as landing. Jump state is
            // left alone while swingControl tests true.
            if(!jumpPreping && !character.control.swingControl)
            {
                if(character.groundControl.isGrounded || character.groundControl.isSticking)
                {
                    jumping = false;
                }
            }

            if(!jumping)
            {
                // Once not jumping, clips left enabled by an interrupted coroutine are stopped.
                if(anim[anim_jumpUp].enabled ||
                   anim[anim_jumpPrep].enabled ||
					anim[altAnim_jumpUp].enabled ||
					anim[altAnim_jumpPrep].enabled)
                {
                    anim.Stop(anim_jumpUp);
                    anim.Stop(anim_jumpPrep);
					anim.Stop(altAnim_jumpUp);
					anim.Stop(altAnim_jumpPrep);
                }
            }
			
			yield return null;
		}
	}
}
