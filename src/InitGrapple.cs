/*
 * Drives the grapple swing as a state machine over GrappleControl. FailSwing and InitSwing start
 * their coroutine only from None, and StopSwing only from Swinging. Each coroutine moves
 * swingState through its starting or stopping value, then back to None or on to Swinging. A failed
 * swing shoots the hook half the rope length and pulls it back. A real swing attaches the joint to
 * the character's swing rigidbody and launches to the point. Unless the launch failed, it then
 * sets the rope length and plays the hit sound.
 */
using UnityEngine;
using System.Collections;

public class InitGrapple : MonoBehaviour
{
	#region Properties
	public State swingState { get; private set; }
	public Vector3 swingPoint { get ; private set; }
    #endregion
    #region Fields
    public float initLaunchFraction = 3;
    public Char c;
    public enum State
    {
        None,
        StartingFailSwing,
        StartingSwing,
        Swinging,
        StoppingSwing,
    }
    bool launchFailed = false;
	#endregion
	
	ManagedClip hitSound;
	RopePointManager rpm;
    void Awake()
    {
        GameObject rpmGameObject = GameObject.FindWithTag("RopePointManager");
        rpm = rpmGameObject.GetComponent<RopePointManager>();
    }
    
    void Start()
    {
    	hitSound = ManagedAudio.GetClip("grapple_hit");
        // The hook starts with its whole hierarchy inactive.
        this.c.grappleControl.active = false;
    }

    public void FailSwing(Vector3 point)
    {
        if(this.swingState == State.None)
        {
            StartCoroutine("_FailSwing", point);
        }
	}
    
    public void InitSwing(Vector3 point)
    {
        if(this.swingState == State.None)
        {
            StartCoroutine("_StartSwing", point);
        }
    }
    
    public void StopSwing()
    {
        if(this.swingState == State.Swinging)
        {
            StartCoroutine("_StopSwing");
        }
    }
    
    IEnumerator _FailSwing(Vector3 point)
    {
        this.swingState = State.StartingFailSwing;
        Vector3 maxPoint = Vector3.zero;
        // A zero point means no target, so the hook flies along control.direction instead.
        if(point != Vector3.zero)
        {
            maxPoint = this.c.control.position + (point - this.c.control.position).normalized * (this.c.grappleControl.ropeLenght / 2);
        }else
		{
			maxPoint = this.c.control.position + this.c.control.direction.normalized * (this.c.grappleControl.ropeLenght / 2);
        }
        this.c.grappleControl.active = true;
        this.c.grappleControl.transform.position = this.c.grappleNozzle.position;
        this.c.hookGfx.renderer.enabled = false;
        yield return StartCoroutine(this.c.grappleControl.Launch(maxPoint));
        
        yield return StartCoroutine(this.c.grappleControl.DeActivate());
		this.c.hookGfx.renderer.enabled = true;
		this.c.grappleControl.active = false;
        this.launchFailed = false;
        this.swingState = State.None;
        
    }
    
    IEnumerator _StartSwing(Vector3 point)
    {
        this.swingState = State.StartingSwing;
        
        this.c.swingControl.rigidbody.isKinematic = false;
        this.c.grappleControl.active = true;
        this.c.grappleControl.transform.position = this.c.control.position;
        this.c.grappleControl.joint.connectedBody = this.c.swingControl.rigidbody;
        // The joint is connected but its spring stays at zero while the hook travels.
        this.c.grappleControl.DisableSpring();
        this.c.grappleControl.transform.position = this.c.grappleNozzle.position;
        this.c.hookGfx.renderer.enabled = false;
        yield return StartCoroutine(this.c.grappleControl.Launch(point));
        
        if(this.launchFailed || !this.c.control.swingControl)
        {//If for some reason the swing failed mid execution, we should clean up after it.
            this.c.grappleControl.EnableSpring();
			rpm.DisablePoint(point);
            this.c.grappleControl.joint.connectedBody = null;
            this.c.hookGfx.renderer.enabled = true;
            this.c.grappleControl.active = false;
            this.launchFailed = false;
            this.swingState = State.None;
			yield break;
		}
        
        this.swingPoint = point;
        this.c.grappleControl.EnableSpring();
        // Sets the rope to the distance minus its initLaunchFraction share, clamped to 2..10: a
        // point 9 units away with fraction 3 gives 9 - 3 = 6.
        this.c.grappleControl.joint.maxDistance = Mathf.Clamp((point - this.c.control.position).magnitude - (point - this.c.control.position).magnitude / this.initLaunchFraction, this.c.grappleControl.minRopeDist, this.c.grappleControl.maxRopeDist);
        this.swingState = State.Swinging;
		hitSound.PlayOnce(point);
    }

    /// <summary>
    /// Set by GrappleControl when a hit cancels the launch, and checked by _StartSwing once its
    /// launch finishes.
    /// </summary>
    public void LaunchFailed()
    {
        this.launchFailed = true;
    }
    
    IEnumerator _StopSwing()
    {
        this.swingState = State.StoppingSwing;
        // The swing point is released in the rope point manager, as on a failed start, before the
        // hook is pulled back.
        this.rpm.DisablePoint(this.swingPoint);
        yield return StartCoroutine(this.c.grappleControl.DeActivate());
        this.c.hookGfx.renderer.enabled = true;
        this.c.grappleControl.joint.connectedBody = null;
        this.c.grappleControl.active = false;
        this.swingPoint = Vector3.zero;
        this.swingState = State.None;
    }
}
