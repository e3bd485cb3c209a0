/*
 * Moves a CharacterController-driven character. Each call to Move builds one force from several
 * parts: input acceleration, a gravity-accumulated jumpVelocity, a decaying pushbackVelocity and,
 * on a wall, a growing slideVelocity. It then reorients that force through character.axes and
 * applies it with charController.Move. Crouching, wall sticking and ladder climbing are flags set
 * and cleared by the Start/Stop methods, which collision callbacks and other components call; Move
 * reads these flags to override or zero parts of the force. Gravity, landing detection and all of
 * these overrides happen only inside Move, and CharJump launches the character by writing
 * jumpVelocity directly. In 2D mode the position is snapped, optionally eased, onto the
 * grandparent's plane along the constrained axis.
 */
using UnityEngine;
using System;
using System.Collections;

public class CharGroundControl : MonoBehaviour 
{
    const string anim_climb = "climb loop";
    public float acceleration = 75;
    public float airAcceleration = 30;
    public float airSpeedLimit = 10;
    /// <summary>
    /// drag and crouchDrag are used only as a ratio in the velocity setter. With 7 and 2.5, a
    /// velocity set while crouching is divided by 2.8.
    /// </summary>
    public float drag = 7;
    public float crouchDrag = 2.5f;
	public float windResistY = 2.0f;
	public float windResistX = 1.0f;
    public float gravity = 30.0F;
    /// <summary>
    /// Used by StartSticking and StartClimbing in x = center.x + direction.x * (wallStickOffset -
    /// extents.x). It is measured from the collider's near face along the facing direction.
    /// </summary>
    public float wallStickOffset;
    public float stickSlideAccelleration = 2.0f;
    public float stickMaxSpeed = 15;
    public float crouchHeight = 0.7f;
    /// <summary>
    /// Overwritten in Awake with the controller's height, so StopCrouching can restore it.
    /// </summary>
    public float normalHeight;
    public float climbSpeed = 5.0f;
    public float crouchSlideTime = 1.0f;
    public Char character;
    public bool freeze;

    [HideInInspector]
    public Vector3 jumpVelocity = Vector3.zero;
    [HideInInspector]
    public Vector3 slideVelocity = Vector3.zero;
    [HideInInspector]
    public Vector3 pushbackVelocity = Vector3.zero;
    [HideInInspector]
    public CharacterController charController;
    /// <summary>
    /// Counter rather than a bool, so overlapping slopes each add one. Each true passed to
    /// walkingOnSlope needs a matching false, or ResetWalkingOnSlope to clear it.
    /// </summary>
    int slopeCount = 0;
    public System.Action landEvent;
    public bool wantCrouch;
    [HideInInspector]
    Vector3 force;
    bool wasGrounded;
    bool wasSticking;
    bool keepSliding;
    bool wantStopCrouching;
    bool sticking;
    bool crouching;
    bool climbing;
    bool climbInitating;
    public ParticleEmitter[] wallSlideParticles;
    public ParticleEmitter[] slideParticles;
    public TrailRenderer superSpeedTrail;
    bool slideEffect;
    /// <summary>
    /// Started for 0.08 s by StopSticking. HandleCollision will not stick again while it tests
    /// true, so leaving a wall does not instantly re-grab it.
    /// </summary>
    Timer wallStickInterval;
    /// <summary>
    /// Started for 0.1 s by StartSticking. While it tests true, slide gravity is held off and
    /// allowWallJump is false.
    /// </summary>
    Timer stickTimer;
    /// <summary>
    /// Bottom of the wall's bounds. Move ends sticking once the character falls below it.
    /// </summary>
    float lowerStickLimit;
    /// <summary>
    /// Top of the ladder's bounds plus 0.2. Climbing past it triggers the stair jump in Move.
    /// </summary>
    float upperClimbLimit;
    Vector3 stickDir;
    Vector3 lastMoveDir;
    float animClimbSpeed;
    Vector3 startCenter;
    ManagedClip landSound;
    ManagedClip slideSound;

    /// <summary>
    /// Reads the controller's actual velocity but writes through SetForce, so setting it adds a
    /// push rather than replacing the motion. While crouching the push is scaled down by
    /// drag/crouchDrag.
    /// </summary>
    public Vector3 velocity
    {
        get
        {
            return charController.velocity;
        }
        set
        {
            if(isCrouching)
            {
                SetForce(value/(drag/crouchDrag));
            }else
            {
                SetForce(value);
            }
        }
    }

    public bool walkingOnSlope
    {
        get
        {
            return slopeCount > 0;
        }
        set
        {
            if (value) slopeCount++;
            else slopeCount--;
        }
    }

    public void ResetWalkingOnSlope()
    {
        slopeCount = 0;
    }

    public bool isGrounded
    {
        get
        {
            return charController.isGrounded  || walkingOnSlope;
        }
    }

    /// <summary>
    /// Setting false detaches through StopSticking; setting true does nothing, because sticking
    /// needs the wall that StartSticking takes.
    /// </summary>
    public bool isSticking
    {
        get
        {
            return sticking;
        }
        set
        {
            if(!value) StopSticking();
        }
    }

    public bool isCrouching
    {
        get
        {
            return crouching;
        }
    }

    public bool isClimbing
    {
        get
        {
            return climbing;
        }
        set
        {
            if(!value) StopClimbing();
        }
    }

    /// <summary>
    /// False during the first 0.1 s after grabbing a wall.
    /// </summary>
    public bool allowWallJump
    {
        get
        {
            return !stickTimer;
        }
    }
    
    public Mode mode { get; private set; }

    Transform _trans;
    /// <summary>
    /// Caches the Transform on first use.
    /// </summary>
    Transform trans {
        get {
            if (_trans == null)
            {
                _trans = transform;
            }
            return _trans;
        }
    }

    /// <summary>
    /// Move multiplies horizontal force by 1 - crouchValue, so crouch-sliding speed fades as the
    /// crouch timer progresses over crouchSlideTime. Inside a slide zone the value is capped at
    /// 0.3, keeping at least 70% of the force. Setting 0 replaces the timer with a zero-length one;
    /// other values are ignored.
    /// </summary>
    public float crouchValue
    {
        get
        {
            if(keepSliding) return Mathf.Min(crouchTimer.progress, 0.3f);
            return crouchTimer.progress;
        }
        set
        {
            if(value == 0)
                crouchTimer = new Timer(0.0f);

        }
    }

    public void SetForce(Vector3 v)
    {
        pushbackVelocity += v;
    }

    /// <summary>
    /// With additive false the pending push is replaced instead of added to.
    /// </summary>
    public void SetForce(Vector3 v, bool additive)
    {
        if(additive)
        {
            SetForce(v);
        }
        else
        {
            pushbackVelocity = v;
        }
    }

    public void ResetSpeed()
    {
        jumpVelocity = Vector3.zero;
        slideVelocity = Vector3.zero;
        pushbackVelocity = Vector3.zero;
    }

    /// <summary>
    /// Height and center are captured here before any crouch alters them. The trail starts hidden
    /// until Move sees super speed.
    /// </summary>
    void Awake()
    {
        superSpeedTrail.gameObject.active = false;
        charController = GetComponent<CharacterController>();
        normalHeight = charController.height;
        startCenter = charController.center;

        landEvent += Land;
    }

    void Start()
    {
        // The authored climb speed is stored so Move can play the clip forward, reverse it or
        // pause it, and later restore it.
        animClimbSpeed = character.anim[anim_climb].speed;

        landSound = ManagedAudio.GetClip("land");
        slideSound = ManagedAudio.GetClip("slide");

        SetConstrainAxis(ConstrainAxis.zAxis);
    }
    

    ConstrainAxis constrainAxis = ConstrainAxis.zAxis;
    public void SetConstrainAxis(ConstrainAxis axis)
    {
        constrainAxis = axis;
    }

    bool useSoftSnapping;
    public void SoftSnapPosition()
    {
        useSoftSnapping = true;
    }
    /// <summary>
    /// Replaces one coordinate of the position with the grandparent's coordinate on the constrained
    /// axis; with no grandparent, zero is used. The transform must have a parent. With soft
    /// snapping the result is only eased toward that target.
    /// </summary>
    Vector3 SnapPosition()
    {
        Transform parent = trans.parent.parent;
        Vector3 pos = (parent == null) ? Vector3.zero : parent.position;

        Vector3 finalPos;

        switch(constrainAxis)
        {
            case ConstrainAxis.xAxis:
                finalPos = new Vector3(pos.x, 
				                       trans.position.y, 
				                       trans.position.z);
                break;
            case ConstrainAxis.yAxis:
                finalPos = new Vector3(trans.position.x, 
				                       pos.y, 
				                       trans.position.z);
                break;
            case ConstrainAxis.zAxis:
                finalPos = new Vector3(trans.position.x, 
				                       trans.position.y, 
				                       pos.z);
                break;
            case ConstrainAxis.none:
            default:
                finalPos = trans.position;
                break;
        }

        if(useSoftSnapping)
        {
            // Covers 2*deltaTime of the remaining gap per call, e.g. 4% at deltaTime 0.02. Easing
            // stops once within 0.2.
            Vector3 softPos = Vector3.Lerp(trans.position, finalPos, 2.0f*Time.deltaTime);
            
            if(Vector3.Distance(transform.position, finalPos) < 0.2f)
            {
                useSoftSnapping = false;
            }
            
            return softPos;
        }

        return finalPos;
    }
    /// <summary>
    /// Entering 2D turns on soft snapping, so the character eases back onto the plane instead of
    /// jumping there.
    /// </summary>
    public void SetMode(Mode mode)
    {
        if(mode == this.mode) return;

        this.mode = mode;
        if(mode == Mode._2D)
        {
            SoftSnapPosition();
        }        
    }

    public enum Mode
    {
        _2D,
        _3D
    }
    
    public void Move(float inputX, float inputY)
    {
        if(!character.player.alive)
            return;
            
        if(freeze)
            return;
        
        force = Vector3.zero;
	
        // On a ceiling hit the character is pushed down 0.15 and jumpVelocity keeps only x, ending
        // upward motion.
        if((charController.collisionFlags & CollisionFlags.Above) != 0)
        {
            trans.position = new Vector3(trans.position.x, trans.position.y-0.15f, trans.position.z);
            jumpVelocity = new Vector3(jumpVelocity.x, 0, 0);
        }
	
        // A side hit cancels horizontal jump speed and keeps y.
        if((charController.collisionFlags & CollisionFlags.Sides) != 0)
        {
            jumpVelocity = new Vector3(0, jumpVelocity.y, 0);
        }

        // With gravity 30, a jump launched at 12 peaks after 0.4 s. Falling speed from gravity
        // never exceeds 15.
        jumpVelocity.y -= gravity * Time.deltaTime;
        jumpVelocity.y = Mathf.Clamp(jumpVelocity.y, -15f, float.PositiveInfinity);

        switch(mode)
        {
            case Mode._2D:
                if(constrainAxis != ConstrainAxis.none)
                {
                    trans.position = SnapPosition();
                }
                
                // The trailing factor is 1 or 0. It blocks input after leaving a wall (until
                // grounded), when controls disallow movement, or while blocking.
                force.x = inputX * acceleration * character.control.speedMultiplier * 
                    (!wasSticking && 
                     character.controls.allowMovement &&
                     !character.player.blocking ? 1 : 0);

                // Climbing sets force outright later, and sticking uses slideVelocity instead, so
                // jump and gravity are left out here.
                if(!climbing && !sticking)
                    force += jumpVelocity;

                break;
            case Mode._3D:
                force = Vector3.zero;
                inputY *= -1;
                
                force.x = inputX * acceleration * character.control.speedMultiplier * 
                                    (!wasSticking && 
                                     character.controls.allowMovement && 
                                     !character.player.blocking? 1 : 0);
                force.z = inputY * acceleration * character.control.speedMultiplier *
                                    (!wasSticking && 
                                     character.controls.allowMovement &&
                                     !character.player.blocking ? 1 : 0);
                force += jumpVelocity;
                
                Vector3 v = force.normalized;
                character.control.SetCharModelDirHard(new Vector3(-v.z, 0, -v.x));
                
                break;
        }

        // Inside a slide zone the push comes from the facing direction, not input. Either way it
        // is scaled by 1 - crouchValue, e.g. 0.3 leaves 70%.
        if(crouching)
        {
            if(keepSliding)
                force.x = character.control.direction.x * acceleration;

            force.x *= 1-crouchValue;
        }
        
        // Facing follows horizontal force only in 2D and only when free of wall and ladder.
        if(!Mathf.Approximately(force.x, 0) && !sticking && !climbing &&
            mode == Mode._2D)
            character.control.direction = force.normalized;

        // Anything on physics layer 15 within 0.8 in the input direction cancels horizontal force.
        if(Physics.Raycast(trans.position, character.axes.x * inputX, 
           0.8f, 1<<15))
        {
            force.x = 0;
        }

        // landEvent fires on the first controller-grounded call after a call where isGrounded was
        // false.
        if(charController.isGrounded)
        {
            wasSticking = false;

            if(!wasGrounded && landEvent != null)
                landEvent();
        }
        force += pushbackVelocity;
        // Each call removes 5*deltaTime of the push, about 8% per call at 60 fps. A push of 10
        // falls below magnitude 1 after roughly 27 calls and is then zeroed.
        pushbackVelocity = pushbackVelocity - pushbackVelocity*(Time.deltaTime*5);

        if(pushbackVelocity.sqrMagnitude < 1)
        {
            pushbackVelocity = Vector3.zero;
        }
        
        // Clearing only non-positive values stops gravity accumulating while supported, but still
        // lets a fresh upward launch leave the ground.
        if(charController.isGrounded || sticking || climbing)
        {
            if(jumpVelocity.y <= 0)
                jumpVelocity = Vector3.zero;
        }
        
        wasGrounded = isGrounded;
        // After the 0.1 s grace period, slide speed grows downward by stickSlideAccelleration per
        // second up to stickMaxSpeed. Zeroing x keeps the character on the wall.
        if(sticking)
        {
            if(!stickTimer)
            {
                slideVelocity += Vector3.down * (stickSlideAccelleration * Time.deltaTime);
                slideVelocity.y = Mathf.Max(slideVelocity.y, -stickMaxSpeed);
                force += slideVelocity;
            }

            force.x = 0;

            if(isGrounded || trans.position.y < lowerStickLimit)
                StopSticking();
        }
        else
        {
            slideVelocity = Vector3.zero;
        }

        // Vertical input alone drives climbing: up, down, or stop. climbInitating is set while
        // GoToStairs is moving the character, and it suppresses this block.
        if(climbing && !climbInitating)
        {
            if(inputY > 0.0f)
            {
                character.anim[anim_climb].speed = animClimbSpeed;
                force = Vector3.up * climbSpeed;
            }
            else if (inputY < 0.0f)
            {
                if(isGrounded)
                {
                    StopClimbing();
                }
                else
                {
                    force = Vector3.down * climbSpeed;
                    character.anim[anim_climb].speed = -animClimbSpeed;
                }
            }
            else
            {
                character.anim[anim_climb].speed = 0;
                force = Vector3.zero;
            }
            
            // Standing on layer 8 within 1.2 below while pushing away from the ladder (input
            // opposite the facing) steps off.
            if(Physics.Raycast(trans.position, -trans.up, 1.2f, 1<<8))
            {
                if(character.control.directionAsEnum == Direction.Right ? 
                   inputX < 0 : inputX > 0)
                {
                    StopClimbing();
                }
            }
            
            if(trans.position.y > upperClimbLimit)
            {
                StopClimbing();
                // Direction is flipped here and flipped back by CharJump._WallJump. Facing right,
                // the hop ends facing right with jumpVelocity.x = 8 and y = stairSpeed, carrying
                // the character over the top.
                character.control.direction = -character.control.direction;
                character.jump.StairJump(8.0f);
            }
        }

        // Slide particles turn on when crouching with |force.x| of at least 0.5, and turn off when
        // either condition fails.
        const float minLevel = 0.5f;
        float absForceX = Mathf.Abs(force.x);

        if(crouching && !slideEffect && absForceX >= minLevel)
        {
            slideEffect = true;
            SetParticleEmiters(slideParticles, true);
        }
        else if(slideEffect)
        {
            if(!crouching || absForceX < minLevel)
            {
                slideEffect = false;
                SetParticleEmiters(slideParticles, false);
            }
        }
        
        if(character.specialMoves.superSpeedActive)
        {
            superSpeedTrail.gameObject.active = true;
        }
        else
        {
            superSpeedTrail.gameObject.active = false;
        }

        // Force is in per-second units along character.axes. It is reoriented to world space and
        // scaled by deltaTime for this step.
        Vector3 moveDir = character.axes.ReorientVector(force);
        charController.Move(moveDir * Time.deltaTime);
    }

    void Land()
    {
        landSound.PlayOnce(character.control.position);
    }

    Timer crouchTimer;

    /// <summary>
    /// Requires ground, no active weapon and no blocking. The speed checks use force from the last
    /// Move.
    /// </summary>
    public void StartCrouching()
    {
        if(!crouching && charController.isGrounded && 
           !character.weaponControl.activeWeapon.active &&
           !character.player.blocking)
        {
            wantCrouch = true;
            
            if(Mathf.Abs(force.x) > 1.0f)
                slideSound.PlayOnce();
            
            crouching = true;
            crouchTimer = new Timer(crouchSlideTime);
            
            charController.height = crouchHeight;
            // Shifts the center down by half the height lost, so the feet stay put: from height 2
            // to 0.7 the center drops 0.65.
            charController.center =  startCenter + 
                new Vector3(0, (crouchHeight-normalHeight)/2.0f,0);
            
            if(Mathf.Abs(force.x) > 0.5f)
            {
                slideEffect = true;
                SetParticleEmiters(slideParticles, true);
            }
        }
    }

    /// <summary>
    /// Inside a slide zone the stand-up is deferred through wantStopCrouching until ExitSlideZone.
    /// </summary>
    public void StopCrouching()
    {
        wantCrouch = false;
        if(crouching)
        {
            if(keepSliding)
            {
                wantStopCrouching = true;
            }
            else
            {
                crouching = false;
                charController.height = normalHeight;
                charController.center = startCenter;
            }
        }
    }

    /// <summary>
    /// Stands up but leaves wantCrouch set, so the crouch request survives the interruption.
    /// </summary>
    public void InteruptCrouch()
    {
        StopCrouching();
        wantCrouch = true;
    }

    public void EnterSlideZone()
    {
        keepSliding = true;
    }

    public void ExitSlideZone()
    {
        keepSliding = false;
        if(wantStopCrouching)
        {
            StopCrouching();
            wantStopCrouching = false;
        }
    }

    /// <summary>
    /// Sticks only to objects tagged Building, and only while airborne, not already sticking,
    /// outside the re-stick interval and with no layer 8 surface within 1 below.
    /// </summary>
    public void HandleCollision(GameObject target, Vector3 normal)
    {
        if(target.tag != "Building" || charController.isGrounded || sticking || 
           wallStickInterval || Physics.Raycast(
                                    transform.position, 
                                    Vector3.down, 
                                    1.0f, 
                                    1<<8))
            return;

        // |dot| must be at least 0.5, i.e. the wall normal lies within 60 degrees of ±X.
        float hitDotRight = Vector3.Dot(normal, Vector3.right);
        
        if(Mathf.Abs(hitDotRight) < 0.5f)
            return;
        
        StartSticking(target);
    }

    void OnControllerColliderHit(ControllerColliderHit collision)
    {
        HandleCollision(collision.gameObject, collision.normal);
    }

    /// <summary>
    /// Faces the wall's center, then places x by the offset formula. For center 10, extents 1,
    /// offset -0.5 and facing right, x is 10 + (-1.5) = 8.5, half a unit outside the face at 9.
    /// </summary>
    public void StartSticking(GameObject wall)
    {
        if(trans.position.x > wall.collider.bounds.center.x)
            character.control.direction = Vector3.left;
        else
            character.control.direction = Vector3.right;
        
        trans.position = new Vector3((wall.collider.bounds.center + 
              character.control.direction*(wallStickOffset + 
              -wall.collider.bounds.extents.x)).x, trans.position.y, trans.position.z);

        lowerStickLimit = wall.collider.bounds.center.y - 
            wall.collider.bounds.size.y/2.0f;
        
        sticking = true;
        stickTimer = new Timer(0.1f);

        character.control.velocity = Vector3.zero;
        stickDir = character.control.direction;

        SetParticleEmiters(wallSlideParticles, true);
    }

    public void StopSticking()
    {
        sticking = false;
        // wasSticking suppresses input force until the next grounded Move.
        wasSticking = true;
        wallStickInterval = new Timer(0.08f);

        // Steps 0.5 away from the wall so the next collision does not immediately re-stick.
        trans.position += -stickDir * 0.5f;

        stickDir = Vector3.zero;

        lowerStickLimit = 0;

        SetParticleEmiters(wallSlideParticles, false);
    }

    public void StartClimbing(GameObject obj)
    {
        if(crouching)
        {
            // A crouching character is pushed back, its crouch timer is reset, and the climb is
            // refused.
            pushbackVelocity = -character.control.direction *5;
            crouchValue = 0;
        }

        if(crouching) return;

        if(sticking)
        {
            StopSticking();
        }

        ResetSpeed();
        character.anim.CrossFade(anim_climb);

        upperClimbLimit = obj.collider.bounds.center.y + 
            obj.collider.bounds.size.y/2.0f + 0.2f;
        
        ClimbPoint climbPoint = obj.GetComponentInChildren<ClimbPoint>();

        if(climbPoint != null)
        {
            // A ladder facing right puts the character facing left and vice versa. With facing
            // none, the character faces the ladder's center. Without a ClimbPoint the facing is
            // kept.
            if(climbPoint.ladderFacing != ClimbPoint.LadderFacing.none)
            {
                if(climbPoint.ladderFacing == ClimbPoint.LadderFacing.right)
                {
                    character.control.direction = Vector3.left;
                }
                else if(climbPoint.ladderFacing == ClimbPoint.LadderFacing.left)
                {
                    character.control.direction = Vector3.right;
                }
            }
            else
            {
                if(trans.position.x > obj.collider.bounds.center.x)
                {
                    character.control.direction = Vector3.left;
                }
                else
                {
                    character.control.direction = Vector3.right;
                }
            }
        }

        // stick to the wall
        float x = (obj.collider.bounds.center + 
           character.control.direction*(wallStickOffset + 
           -obj.collider.bounds.extents.x)).x;
        float y = trans.position.y;
        float z = trans.position.z;
        trans.position = new Vector3(x, y, z);
        
        climbing = true;
        character.control.velocity = Vector3.zero;

        // Starting at or above the top moves the character down first instead of instantly
        // triggering the stair jump.
        if(trans.position.y >= upperClimbLimit)
        {
            StartCoroutine(GoToStairs());
        }
    }

    IEnumerator GoToStairs()
    {
        climbInitating = true;

        Timer t = new Timer(0.3f);
        Vector3 startPos = trans.position;
        // Lerps 1.5 units downward over 0.3 s.
        Vector3 endPos = startPos + Vector3.down *1.5f;
        while(t)
        {
            trans.position = Vector3.Lerp(startPos, endPos, t.progress);
            yield return null;
        }

        climbInitating = false;
    }

    public void StopClimbing()
    {
        // Does nothing when not climbing, so repeated calls do not push the character back twice.
        if(!climbing) return;

        character.anim.Stop(anim_climb);
        climbing = false;

        // Steps 0.5 back from the ladder face.
        trans.position += -character.control.direction * 0.5f;
    }

    void SetParticleEmiters(ParticleEmitter[] emitors, bool state)
    {
        foreach(ParticleEmitter p in emitors)
        {
            p.emit = state;
        }
    }

}
