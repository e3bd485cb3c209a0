/*
 * Bobbing vehicle that finds the TrafficControl and, when soundLoop is set, starts that looping
 * sound on itself.
 */
using UnityEngine;

public class Vehicle : Bobber {

	[HideInInspector]
	public TrafficLane lane;
	protected TrafficControl control;

	public string soundLoop;

	public float endPositionOffset = -5.5f;

	public Vector3 endPosition {
		get {
			// The default offset of -5.5 puts this 5.5 units toward negative x.
			return trans.position + endPositionOffset * Vector3.right;	
		}
	}

	protected void Awake () {
		base.Awake();
		control = GameObject.FindGameObjectWithTag("TrafficControl").GetComponent<TrafficControl>();

		if(soundLoop != string.Empty){
			ManagedAudio.GetClip(soundLoop).PlayLooping(gameObject);
		}
		
	}

}
