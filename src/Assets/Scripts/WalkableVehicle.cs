/*
 * Vehicle the player can land on. When a "Character"-tagged collider enters its trigger, the
 * "Char" object is parented to it and TrafficControl makes it the active vehicle.
 */
using UnityEngine;

public class WalkableVehicle : Vehicle {

	public bool useJumpBoost;

	private  Char _c;
	private Char c {
		get {
			if(!_c){
				_c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
			}
			return _c;
		}
	}

	protected void Awake () {
		base.Awake();
		DisableLimittingColliders();
	}

	private void OnTriggerEnter(Collider other){
		
		if(other.tag == "Character"){
			GameObject goPlayerControls = GameObject.FindGameObjectWithTag("Char");
			goPlayerControls.transform.parent = transform;
			control.SetActiveVehicle(this);
			
			// Runs after SetActiveVehicle, which leaves the divider alone for boost vehicles, so
			// this value stands.
			if(useJumpBoost){
				SetJumpHeight();
			}
		}
	}
	
	private void SetJumpHeight(){
		c.jump.SetJumpDivider(2f, 0.7f);
	}

	public void EnableLimittingColliders(){
	}

	public void DisableLimittingColliders(){
	}

}
