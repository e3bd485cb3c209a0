/*
 * Moves a Goon's rigidbody along the x axis, turning it to face its direction and stopping it at
 * obstacles. Awake, which Restart also runs, resets the facing and starts SetLimits; each frame,
 * SetLimits stops horizontal motion when something lies within half a unit ahead. Move pushes the
 * body only while it is grounded and control is allowed. FlyTowardCam launches a light body that
 * no longer collides, after which flyAway makes movement calls do nothing.
 */
using UnityEngine;
using System.Collections;

public class EnemyWalker : MonoBehaviour {
	private Goon 		goon;
	public Vector3		velocity {get {return rigidbody.velocity;}}
	private bool		flyAway;
	private float		force;

	public bool		grounded {
		get {
			RaycastHit hit; 
			// The ray starts one unit above the position and reaches 1.2 units down, so ground
			// within 0.2 units below counts; only layers 8, 19 and 24 are tested.
			return Physics.Raycast(transform.position + transform.up, -transform.up, out hit, 1.2f, (1 << 8) | (1 << 19) | (1 << 24));
		}
	}

	public Vector3	dir {get; private set;}

	public void Restart() {
		Awake();
	}
	
	private void Awake() {		
		StopAllCoroutines();
		goon = GetComponentInChildren<Goon>();
		SetDir(Vector3.right);
		StartCoroutine(SetLimits());
	}

	private IEnumerator SetLimits() {				
		while (goon != null) {
			RaycastHit hit;
			// Looks 0.5 units ahead from half a unit up, on every layer except 13.
			if (Physics.Raycast(transform.position + Vector3.up * 0.5f, dir, out hit, 0.5f, ~(1 << 13))) {
				Stop();					
			}
			yield return null;
		}
	}

	public void Move (float inputX, float force) 
	{
		if (flyAway) return;
		dir = Vector3.zero;
 
		dir = new Vector3(inputX, 0, 0).normalized;
 				
		this.force = force;
		if (dir != Vector3.zero) {
		 	SetDir(dir.normalized);
		}	 

		if (grounded && goon.allowControl) 
		{									
			if (force < 0) {
				goon.animControl.SetAnimDir(false);
			} else {
				goon.animControl.SetAnimDir(true);
			}

			// VelocityChange ignores mass, and scaling by deltaTime makes the added speed
			// proportional to the frame time.
			rigidbody.AddForce(dir * force * Time.deltaTime, ForceMode.VelocityChange);	
		}
	}
 	
 	void OnDrawGizmosSelected() {
		Gizmos.color = Color.blue;
		Gizmos.DrawRay(transform.position, dir);

		Gizmos.color = Color.green;
		Gizmos.DrawRay(transform.position, (dir * force).normalized);

		if (grounded) {
			Gizmos.color = Color.gray;
			Gizmos.DrawCube(transform.position, new Vector3(0.3f,0.3f,0.3f));
		}
 	}
	
	
	//immediately stops all horizontal movement
	public void Stop() {	
		if (flyAway) return;
		rigidbody.velocity = new Vector3(0, rigidbody.velocity.y, 0);
	}
 		
	public void Face(float xDir) {
		if (xDir != 0) {
			SetDir(new Vector3(xDir, 0, 0).normalized);
		}		
	}

	private void SetDir(Vector3 dir) {
		// Facing no longer changes once the goon's player is dead.
		if (dir == Vector3.zero || (goon.player != null && !goon.player.player.alive)) {
			return;
		}
		this.dir = dir;
		transform.rotation = Quaternion.LookRotation(dir);
	}

	public void FlyTowardCam() {
		rigidbody.detectCollisions = false;
		// XOR flips the Z-position freeze, releasing it if it was set.
		rigidbody.constraints ^= RigidbodyConstraints.FreezePositionZ;
		rigidbody.mass			= 0.1f;
		rigidbody.angularDrag	= 0;
		rigidbody.drag			= 0;
		// Force is called before flyAway is set, because Force does nothing once it is.
		Force(new Vector3(0,5,-10));
		goon.animControl.ForceAnim("fall down", 0.1f, 0.1f);
		flyAway = true;
	}

	public void Force(Vector3 amount) {
		if (flyAway) return;
		StartCoroutine(_Force(amount));
	}

	private IEnumerator _Force(Vector3 amount) {
		//there is a bug with unity where changing velocity on the next frame breaks the physics
		transform.position += amount.normalized * 0.5f;
		rigidbody.velocity = Vector3.zero;
		yield return new WaitForFixedUpdate();
		rigidbody.velocity = amount;		
	}
}
