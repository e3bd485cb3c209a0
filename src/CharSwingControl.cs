/*
 * Drives the character while it hangs from a grapple on a Rigidbody with a ConfigurableJoint. Left
 * and Right pump the swing with relative forward force, and Up and Down retract or expand the line
 * through grappleControl. A downward ground probe or any collision hands control back to
 * CharGroundControl after one kinematic frame. swingLeftUsed, swingRightUsed and lastKeyPress
 * limit how far each direction can pump.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ConfigurableJoint))]
public class CharSwingControl : MonoBehaviour 
{
    bool swingLeftUsed;
    bool swingRightUsed;
	public Char character;
	
    enum KeyPress
    {
        Left,
        Right,
        None
    }
    KeyPress lastKeyPress = KeyPress.None;

    public bool grounded
    {
        get
        {
            // Three downward 1.2-unit rays on layer 8, cast from the center and from both sides at
            // half the collider's width.
            return (Physics.Raycast(transform.position, -transform.up, 1.2f, 1<<8)
                ||
                   Physics.Raycast(transform.position 
                                    + Vector3.right*(collider.bounds.size.x/2.0f),
                                    -transform.up, 1.2f, 1<<8)
                ||
                   Physics.Raycast(transform.position 
                                    - Vector3.right*(collider.bounds.size.x/2.0f),
                                    -transform.up, 1.2f, 1<<8));
        }
    }
    
    void Update()
    {
        // A body rotated to y 270 while facing right, or 90 while facing left, is turned back to
        // match.
        if((character.control.directionAsEnum == Direction.Right && 
           Mathf.Approximately(transform.eulerAngles.y, 270)) ||
           (character.control.directionAsEnum == Direction.Left && 
            Mathf.Approximately(transform.eulerAngles.y, 90)))
        {
            character.control.RotateToDir();
        }
	
        if(character.initGrapple.swingState == InitGrapple.State.None)
        {
            CheckCollisionWithGround();
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        StartCoroutine(HandleCollision(collision.gameObject, collision.contacts[0].normal));
    }

    IEnumerator HandleCollision(GameObject target, Vector3 normal)
    {
        if(character.initGrapple.swingState != InitGrapple.State.None)
            yield break;

        // Goes kinematic for one frame, faces the travel direction and lifts 0.1 so the hand-off
        // does not start inside the surface.
        rigidbody.isKinematic = true;
        transform.rotation = Quaternion.LookRotation(character.control.direction);
        transform.position += new Vector3(0, 0.1f, 0);
        yield return null;
        rigidbody.isKinematic = false;

        // The collision is forwarded so a wall hit can start sticking. The ground probe passes
        // null and skips this.
        character.control.ToGroundControl();
        
        if(target != null)
        {
            character.groundControl.HandleCollision(target, normal);
        }
    }

    public void Up()
    {
        if(character.initGrapple.swingState != InitGrapple.State.Swinging)
            return;

        character.grappleControl.Retract();
    }

    public void Down()
    {
        if(character.initGrapple.swingState != InitGrapple.State.Swinging 
           || grounded)
            return;

        character.grappleControl.Expand();
    }
    
    public void Left()
    {
        bool facingRight = character.control.directionAsEnum == Direction.Right;

        if(facingRight)
        {
            character.control.SetDirection(Direction.Left);
        }

        if(character.initGrapple.swingState != InitGrapple.State.Swinging 
           || grounded)
            return;

        swingRightUsed = false;

        // Pushes only from the right of the swing point or within 0.2 of it. With swingForce 1000
        // at deltaTime 0.02, each call adds an acceleration of 20.
        if(transform.position.x > character.initGrapple.swingPoint.x ||
           Mathf.Abs(transform.position.x - character.initGrapple.swingPoint.x) < 0.2f)
        {
            if(!swingLeftUsed)
            {
                rigidbody.AddRelativeForce(Vector3.forward*swingForce*Time.deltaTime, 
                                           ForceMode.Acceleration);
            }
        }

        // Pressing Left again while left of the pivot marks that side used, blocking further left
        // pushes until Right or NoSwing clears it.
        if(lastKeyPress == KeyPress.Left)
        {
            if(transform.position.x < character.initGrapple.swingPoint.x)
            {
                swingLeftUsed = true;
            }
        }
        lastKeyPress = KeyPress.Left;
    }

    public void Right()
    {
        bool facingLeft = character.control.directionAsEnum == Direction.Left;
        
        if(facingLeft)
        {
            character.control.SetDirection(Direction.Right);
        }

        if(character.initGrapple.swingState != InitGrapple.State.Swinging 
           || grounded)
            return;

        swingLeftUsed = false;

        if(transform.position.x < character.initGrapple.swingPoint.x ||
           Mathf.Abs(transform.position.x - character.initGrapple.swingPoint.x) < 0.2f)
        {
            if(!swingRightUsed)
            {
                rigidbody.AddRelativeForce(Vector3.forward*swingForce*Time.deltaTime, 
                                           ForceMode.Acceleration);
            }
        }

        // Mirrors Left: a repeated Right press while right of the pivot marks that side used.
        if(lastKeyPress == KeyPress.Right)
        {
            if(transform.position.x > character.initGrapple.swingPoint.x)
            {
                swingRightUsed = true;
            }
        }
        lastKeyPress = KeyPress.Right;
    }

    public void NoSwing()
    {
        lastKeyPress = KeyPress.None;
        swingLeftUsed = false;
        swingRightUsed = false;
    }

    public float swingForce = 1000;
    public float swingTorque = 500;
    public float swingConfigJointSpring = 1250;
    public float swingDegrees = 40;

    /// <summary>
    /// Reuses HandleCollision with no target, so landing from the probe skips wall handling.
    /// </summary>
    void CheckCollisionWithGround ()
    {
        if(grounded)
            StartCoroutine(HandleCollision(null, Vector3.zero));
    }
}
