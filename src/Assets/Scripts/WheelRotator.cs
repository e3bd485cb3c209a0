/*
 * Spins a wheel about the forward axis at the rate its travel along x implies, and hides it when
 * far from the character. Speed is the wheel's own x movement per frame, plus road speed for
 * OnlyLocalMovement. The rendered height is used as the diameter.
 */
using UnityEngine;
using System.Collections;

public class WheelRotator : MonoBehaviour {

	public enum Type {
		OnlyLocalMovement,
		Moving
	};

	public Type type;

	public bool reverseDir;
	public bool rotateWhenOffScreen;
	
	public bool hideWheels = true;
	public int hideDistanceInfront = 75;
	public int hideDistanceBehind  = 5;
	
	private  Char _c;
	private Char c {
		get {
			if(!_c){
				_c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
			}
			return _c;
		}
	}

	private RoadManager rm;

	private Vector3 lastPos;

	private bool hidden;

	private float localVelocity {
		get {
			float vel = 0;
			if(!Utils.ApproximatelyEqual(Time.deltaTime, 0, 0.00001f)){
				vel = (transform.position.x - lastPos.x)/Time.deltaTime;
			}
			// Reading this resets lastPos, so a second read in the same frame returns 0.
			lastPos = transform.position;
			return vel;
		}
	}

	private float speed {
		get {
			return type == Type.OnlyLocalMovement ? rm.speed + localVelocity : localVelocity;
		}
	}

	private float _diameter;
	private float diameter {
		get {
			if(_diameter == 0){
				_diameter = renderer.bounds.size.y;
			}
			return _diameter;
		}
	}

	private float circumference {
		get {
			return Mathf.PI * diameter;
		}
	}

	private float rps {
		get {
			return speed/circumference;
		}
	}

	private float dps {
		get {
			// Example: diameter 2 gives circumference about 6.28, so speed 6.28 is one revolution,
			// 360 degrees per second.
			return rps * 360;
		}
	}

	private IEnumerator Start () {

		rm = GameObject.FindGameObjectWithTag("RoadManager").GetComponent<RoadManager>();

		if(hideWheels){
			StartCoroutine(DisableRenOnDist());
		}

		lastPos = transform.position;

		while(true){

			// Skipped frames still update lastPos, so the next velocity reading leaves out the
			// distance moved meanwhile.
			if(!rotateWhenOffScreen && !renderer.isVisible || hidden){
				lastPos = transform.position;
				yield return null;
				continue;
			}

			float rot = dps * Time.deltaTime * Mathf.Deg2Rad;
			if(reverseDir){
				rot *= -1;
			}

			transform.RotateAround(-Vector3.forward, rot);
			yield return null;
		}
	}
	
	private IEnumerator DisableRenOnDist(){

		GameObject go = GameObject.FindGameObjectWithTag("PanManager");

		// Without a PanManager this coroutine ends and the wheel is never hidden.
		if(go == null){
			yield break;
		}

		PanManager pm = go.GetComponent<PanManager>();
		while(true){

			if(pm.isPanning){
				renderer.enabled = true;
				hidden = false;
				yield return null;
				continue;
			}
			
			// A wheel ahead in x hides beyond hideDistanceInfront, one behind beyond
			// hideDistanceBehind: with the defaults, 10 units ahead stays shown but 10 behind is
			// hidden.
			if(c.control.position.x < transform.position.x){
				hidden = Mathf.Abs(c.control.position.x - transform.position.x) > hideDistanceInfront;
			} else {
				hidden = Mathf.Abs(c.control.position.x - transform.position.x) > hideDistanceBehind;
			}
			
			renderer.enabled = !hidden;
			yield return null;
		}
	}
}
