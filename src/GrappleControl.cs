/*
 * Moves the grapple hook and its SpringJoint for the character's rope swing. Launch lerps the hook
 * to a target at a constant speed, and DeActivate pulls it back to the character's nozzle the same
 * way. The launching and deactivating flags refuse a second launch meanwhile. While launching,
 * hitting any collider other than the character or a rope point cancels the launch, so Launch
 * retracts the hook and notifies InitGrapple. Expand and Retract change the rope length each frame
 * within the min and max distance. The spring strength can be zeroed and later restored.
 */
using UnityEngine;
using System.Collections;

public class GrappleControl : MonoBehaviour
{
	const float   launchSpeed = 25f;
	const float   expandSpeed = 4f;
	const float   retractSpeed = 5f;
	const float   minDist = 2f;
	const float   maxDist = 10f;
	const float	  pointWidth = 0.1f;
    #region Properties
    public float minRopeDist
    {
        get
        {
            return GrappleControl.minDist;
        }
    }
    
    public float maxRopeDist
    {
        get
        {
            return GrappleControl.maxDist;
        }
    }
    
    /// <summary>
    /// Reports maxDist, the same value as maxRopeDist.
    /// </summary>
    public float ropeLenght
    {
        get
        {
            return GrappleControl.maxDist;
        }
    }
    
    public SpringJoint joint { get; private set; }
    
    public bool active
    {
        get
        {
            return this.gameObject.active;
        }
        set
        {
            this.gameObject.active = value;
            SetChilderenState(this.gameObject, value);
        }
    }
    
    /// <summary>
    /// Recurses so every descendant is set, not just direct children.
    /// </summary>
    void SetChilderenState(GameObject parent, bool state)
    {
        int childrenCount = parent.transform.childCount;
        for(int i = 0; i < childrenCount; i++)
        {
            Transform child = parent.transform.GetChild(i);
            child.gameObject.active = state;
            if(child.childCount > 0)
            {
                SetChilderenState(child.gameObject, state);
            }
        }
    }
    #endregion
    #region Fields
    public Char character;
    public Damage damage;
    private float cachedSpring;
    bool launching = false, deactivating = false;
    #endregion
    RopePointManager rpm;
    #region Methods
    void Awake()
    {
        this.joint = this.GetComponent<SpringJoint>();
        this.joint.minDistance = GrappleControl.minDist;
        GameObject rpmGameObject = GameObject.FindWithTag("RopePointManager");
        rpm = rpmGameObject.GetComponent<RopePointManager>();
		// The rope point manager's range matches the full rope length of 10.
		rpm.maxRange = ropeLenght;
    }
    
    public void Expand()
    {
        if(this.joint.maxDistance < GrappleControl.maxDist)
        {
            // Grows by 4 units per second while below maxDist; the last frame can overshoot it
            // slightly.
            this.joint.maxDistance += GrappleControl.expandSpeed * Time.deltaTime;
		}
	}
    
    public void Retract()
    {
        if(this.joint.maxDistance > GrappleControl.minDist)
        {
            this.joint.maxDistance -= GrappleControl.retractSpeed * Time.deltaTime;
        }
    }
    
    public IEnumerator Launch(Vector3 target)
    {
		if(launching || deactivating)
		{//If we're already launching or deactivating, don't do it again!
			Debug.LogWarning("Trying to launch while already launching: " + launching + " deactivating: " + deactivating);
			yield break;
		}
		
		launching = true;
	    
		// dir points from the target back to the hook, so shifting the target by pointWidth along
		// it stops the hook 0.1 short of the hit point.
		Vector3 dir = (transform.position - target).normalized;
		transform.rotation = Quaternion.LookRotation(dir);
		target += dir * pointWidth;
		
        float launchDist = Vector3.Distance(transform.position, target);
        Vector3 initPos = transform.position;
        // Example: a target 5 units away takes 5 / 25 = 0.2 Timer seconds.
        float launchTime = launchDist / GrappleControl.launchSpeed;
        Timer t = new Timer(launchTime);
        
        while(t)
        {//<=here's the meat of this function
        	// OnTriggerEnter clears launching when the hook hits something, which ends the launch
        	// here.
        	if(!launching)
        	{//if we shouldn't be launching anymore, cancel this
        		yield return StartCoroutine("DeActivate");
				character.initGrapple.LaunchFailed();
				launching = false;
        		yield break;
        	}
            transform.position = Vector3.Lerp(initPos, target, t.progress);
			yield return null;
        }
        
        transform.position = target;
        
        launching = false;
    }
    
    public IEnumerator DeActivate()
    {
		launching = false;
		deactivating = true;
		float dist = Vector3.Distance(this.character.grappleNozzle.position, transform.position);
		Vector3 initpos = transform.position;
		
		Timer t = new Timer(dist/ launchSpeed);
		while(t)
		{//<=here's the meat of this function				
			transform.position = Vector3.Lerp(initpos, this.character.grappleNozzle.position, t.progress);
			yield return null;
		}
		
		deactivating = false;
    }

    void OnTriggerEnter( Collider victim )
	{
        if(victim.tag == "Character" || victim.tag == "RopePoint")
        {
            return;
        }

		if(launching)
		{
			launching = false;
		}
	}
    
    public void DisableSpring()
    {
        if(joint.connectedBody == null)
        {
            return;
        }
        // A zero spring is not cached, so a second DisableSpring keeps the original strength for
        // EnableSpring.
        if(joint.spring != 0)
        {
            this.cachedSpring = joint.spring;
		}
		
        joint.spring = 0f;
    }
    
    public void EnableSpring()
    {
        if(!this.character.control.swingControl || this.joint.connectedBody == null)
        {
            return;
        }
        joint.spring = this.cachedSpring;
    }
    #endregion
}
