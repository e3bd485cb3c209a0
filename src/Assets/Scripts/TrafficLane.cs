/*
 * Moves a lane of vehicles along x so the player's current vehicle lines up with the next one.
 * Awake registers each child Vehicle with this lane. Every frame, Sync steers toward the next
 * vehicle's end position when this lane holds the current vehicle. When it does not, or no next
 * vehicle exists, the lane drifts back to its starting position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrafficLane : Bobber {

	public const float ACCELERATION = 3f;
	public const float MAX_SPEED = 30f;

	protected Transform playerTrans;
	protected TrafficControl control;

	private Vector3 startingPos;

	private Vector3 gizmoTarget;
	private Vector3 gizmoPos;

	public float speed {get; private set;}

	private List<Vehicle> vehicles = new List<Vehicle>();

	private struct SyncInfo {
		public Vector3 displacement;
		public float duration;

		public SyncInfo(Vector3 displacement, float duration){
			this.displacement = displacement;
			this.duration     = duration;
		}
	}

	public Vector3 syncOffSet {
		get {
			// How far the lane has moved from its start; it is subtracted when another lane
			// targets this lane's vehicles.
			return center - startingPos;
		}
	}

	protected void Awake(){

		control = GameObject.FindGameObjectWithTag("TrafficControl").GetComponent<TrafficControl>();
		startingPos = trans.position;

		foreach(Vehicle v in GetComponentsInChildren<Vehicle>()){
			v.lane = this;
			vehicles.Add(v);
		}

		vehicles.Sort((Vehicle a, Vehicle b) => a.center.x.CompareTo(b.center.x));

		base.Awake();
	}

	protected void Start(){
		playerTrans = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>().groundControl.transform;
		StartCoroutine(Sync());
	}

	private IEnumerator Sync(){

		while(true){
			if(playerTrans != null && control.currentVehicle != null && enabled){
				
				Vehicle cv = control.currentVehicle;
				Vehicle nv = control.nextVehicle;

				bool desync = !vehicles.Contains(cv) || nv == null;
				
				Vector3 target = desync ? startingPos : nv.center - nv.lane.syncOffSet - nv.lane.bobbingOffset + nv.endPositionOffset * Vector3.right;
				target.z = trans.position.z;
				
				// The player's offset from the current vehicle's transform, applied to that
				// vehicle's center.
				Vector3 pos = desync ? center : control.currentVehicle.center + (playerTrans.position - control.currentVehicle.trans.position);
				Vector3 dist = target - pos;

				// Distance needed to stop at ACCELERATION, v squared over 2a: at speed 6 that is
				// 36 / 6 = 6 units.
				float brakingDist = speed * speed / (2 * ACCELERATION);
				float dv = ACCELERATION * Time.deltaTime;
				
				if(Mathf.Abs(dist.x) < 0.2f){
					speed = Mathf.Lerp(speed, 0, Time.deltaTime);
				} else {
					// Mathf.Sign(0) is 1, so from rest a negative distance counts as the wrong
					// direction and the decrement starts motion toward negative x.
					if(Mathf.Sign(speed) != Mathf.Sign(dist.x) || brakingDist >= Mathf.Abs(dist.x)){
						speed -= dv * Mathf.Sign(speed);
					} else {
						if(Mathf.Abs(speed) < MAX_SPEED){
							speed = Mathf.Sign(speed) * Mathf.Clamp(Mathf.Abs(speed) + dv, 0, MAX_SPEED);
						}
					}
				}
				
				Vector3 newCenter = center + speed * Time.deltaTime * Vector3.right;
				// Lerping by 0.5 applies half of the step each frame.
				center = Vector3.Lerp(center, newCenter, 0.5f);
				
				gizmoTarget = target;
				gizmoPos = pos;
			}
			yield return null;
		}
	}

	private void OnDrawGizmos(){
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(gizmoTarget, 0.5f);
		Gizmos.DrawWireSphere(gizmoPos, 1);
	}
	
}
