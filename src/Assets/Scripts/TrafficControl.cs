/*
 * Runs a level where the player moves across a sequence of vehicles. Start plays the intro pans
 * with controls locked. Each WalkableVehicle landed on calls SetActiveVehicle, which finds the
 * next vehicle and starts VehicleMode. A vehicle carrying a Wave switches to side-on fighting
 * until the wave is gone, then jump mode returns. With no next vehicle, the next scene loads.
 * TrafficLane reads currentVehicle and nextVehicle to line lanes up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrafficControl : MonoBehaviour {

	private enum Mode {
		NONE,
		WAVE_MODE,
		JUMP_MODE,
	}

	public float modeToggleDuration = 1f;

	public Vector3 finalCameraTarget = new Vector3(0,17,5);

	public PanManager panManager;

	public TrafficCam trafficCameraScript;

	public List<WalkableVehicle> vehicleSequence;

	public WalkableVehicle currentVehicle {get; private set;}
	public WalkableVehicle nextVehicle     {get; private set;}
	public WalkableVehicle lastVehicle     {get; private set;}

	private List<TrafficLane> lanes = new List<TrafficLane>();

	private CamDirector director;

	private Char playerChar;
	private CharGroundControl playerGroundControl;

	private Mode mode;

	private Transform _trans;
	public Transform trans { 
	 	get { 
			if(_trans == null){
				_trans = transform;
			}
			return _trans;
		}
	}

	/// <summary>
	/// Collects every lane tagged TrafficLane; vehicleSequence must be non-empty, since its first
	/// entry is the initial next vehicle.
	/// </summary>
	private void Awake () {

		foreach(GameObject lane in GameObject.FindGameObjectsWithTag("TrafficLane")){
			lanes.Add(lane.GetComponent<TrafficLane>());
		}

		nextVehicle = vehicleSequence[0];

		director = GameObject.FindGameObjectWithTag("CameraControl").GetComponent<CamDirector>();
	}

	private IEnumerator Start(){
		
		playerChar = GameObject.FindWithTag("Char").GetComponentInChildren<Char>();
		playerGroundControl = playerChar.groundControl;
		
		director.ToTrafficCam(trafficCameraScript, 0);
		playerChar.controls.DisallowControls();
		
		yield return panManager.StartPans();
		
		playerChar.controls.AllowControls();	
		StartCoroutine(AimCamera());
	}

	private Coroutine SetMode(Mode mode){
		// Requesting the current mode starts nothing and returns null, so a caller yielding on it
		// just resumes after a frame.
		return this.mode == mode ? null : StartCoroutine(_SetMode(mode));
	}

	private IEnumerator _SetMode(Mode mode){
		
		// The mode is stored before any yield, so a repeat request is ignored while this switch is
		// still running.
		this.mode = mode;

		playerChar.controls.DisallowControls();
		playerChar.weaponControl.Interupt();

		switch(mode){
		case Mode.JUMP_MODE:
			playerChar.weaponControl.ForceInterupt();
			playerChar.controls.DisallowWeaponSwitch();
			if(!currentVehicle.useJumpBoost){
				playerChar.jump.SetJumpDivider(2f, 1.1f);
			}
			playerGroundControl.SetConstrainAxis(ConstrainAxis.none);
			playerChar.axes.SetAxis(-Vector3.forward, Vector3.up, -Vector3.right);
			// Turns toward the next vehicle: left when it lies at larger z than the current one,
			// otherwise right; on the first vehicle the facing is kept.
			if(currentVehicle != vehicleSequence[0]){
				playerChar.control.RealignChar(
					currentVehicle.transform.position.z < nextVehicle.transform.position.z ? Direction.Left : Direction.Right
				);
			}
			yield return director.ToTrafficCam(trafficCameraScript, modeToggleDuration);
			break;
		case Mode.WAVE_MODE:
			playerChar.controls.AllowWeaponSwitch();
			if(!currentVehicle.useJumpBoost){
				playerChar.jump.ResetJumpDivider();	
			}
			playerGroundControl.SetConstrainAxis(ConstrainAxis.zAxis);
			playerChar.axes.SetAxis(Vector3.right, Vector3.up, Vector3.forward);
			playerChar.control.RealignChar(Direction.Right);
			yield return director.FromTrafficCam(trafficCameraScript, modeToggleDuration);
			break;
		}

		playerChar.controls.AllowControls();
	}

	public void SetActiveVehicle(WalkableVehicle v){
		
		if(v == currentVehicle){
			return;
		}

		lastVehicle = currentVehicle;
		currentVehicle = v;
		nextVehicle = FindNextVehicle(v);

		currentVehicle.EnableLimittingColliders();
		if(lastVehicle != null){
			lastVehicle.DisableLimittingColliders();	
		}

		if(!currentVehicle.useJumpBoost){
			if(mode == Mode.JUMP_MODE){
				playerChar.jump.SetJumpDivider(2f, 1.1f);
			} else {
				playerChar.jump.ResetJumpDivider();	
			}
		} 

		// No next vehicle means the run is over; the boss fight only starts if the player is still
		// alive.
		if(nextVehicle == null){
			if(playerChar.player.alive){
				StartCoroutine(GoToBossFight());
			}
		} else {
			StartCoroutine(VehicleMode());
		}
	}

	private IEnumerator VehicleMode(){

		Wave w = currentVehicle.gameObject.GetComponentInChildren<Wave>();

		// With a Wave child, the player fights it in 2D with half a second of invulnerability. The
		// loop then waits until that Wave object is gone before jumping resumes.
		if(w != null){
			SetMode(Mode.WAVE_MODE);
			StartCoroutine(CantBeAttacked(0.5f));
			playerChar.groundControl.SetMode(CharGroundControl.Mode._2D);
			while(currentVehicle.gameObject.GetComponentInChildren<Wave>() != null){
				yield return null;
			}
		}

		yield return new WaitForSeconds(0.5f);

		yield return SetMode(Mode.JUMP_MODE);
		playerChar.groundControl.SetMode(CharGroundControl.Mode._3D);
	}

	private IEnumerator CantBeAttacked(float time){
		playerChar.controls.CantBeAttacked();
		yield return new WaitForSeconds(time);
		playerChar.controls.CanBeAttacked();
	}

	private IEnumerator GoToBossFight(){
		playerChar.player.cantDie = true;
		Fader.color = Color.black;
		Fader.Clear();
		ManagedAudio.GetClip("motorbike_crash").PlayOnce();
		yield return Fader.FadeOut(0.1f);
		yield return new WaitForSeconds(3.6f);
		Utils.LoadScene(Application.loadedLevel + 1);
	}

	private IEnumerator AimCamera(){

		bool isAimed = false;

		while(true){
			// Standing on the second-to-last vehicle aims the camera at finalCameraTarget, and
			// leaving it restores the default; isAimed limits this to one call per change. Needs
			// at least two vehicles.
			if(currentVehicle == vehicleSequence[vehicleSequence.Count - 2]){
				if(!isAimed){
					isAimed = true;
					trafficCameraScript.AimCamera(finalCameraTarget);
				}
			} else {
				if(isAimed){
					isAimed = false;
					trafficCameraScript.AimCamera(trafficCameraScript.defaultLookAt);
				}
			}

			yield return null;
		}

	}

	private WalkableVehicle FindNextVehicle(Vehicle v){

		WalkableVehicle best = null;
		float bestDist = Mathf.Infinity;

		for(int i = 0; i < vehicleSequence.Count; i++){

			// A vehicle in the list returns its successor, or null for the last one, so the
			// distance search never decides for it.
			if(vehicleSequence[i] == v){
				return i < (vehicleSequence.Count - 1) ? vehicleSequence[i+1] : null;
			}

			// For a vehicle not in the list, the nearest entry along x within 6 units in z wins.
			// Example: v at x 10, z 2, entries at x 4, z 5 and x 13, z 20: only the first is close
			// in z, so it wins.
			Vector3 delta = v.center - vehicleSequence[i].center;

			float  dist = Mathf.Abs(delta.x);
			bool closeInZ = Mathf.Abs(delta.z) <= 6;

			if(closeInZ && dist < bestDist){
				best = vehicleSequence[i];
				bestDist = dist;
			}
		}

		return best;
	}

	/// <summary>
	/// Editor view: blue sequence links, black current, magenta next, grey link between them.
	/// </summary>
	private void OnDrawGizmos(){

		Gizmos.color = Color.blue;
		for(int i = 0; i < vehicleSequence.Count-1; i++){
			Vehicle a = vehicleSequence[i];
			Vehicle b = vehicleSequence[i+1];
			if(a != null && b != null) {
				Gizmos.DrawLine(a.transform.position, b.transform.position);
			}
		}

		Gizmos.color = Color.black;
		if(currentVehicle != null){
			Gizmos.DrawWireSphere(currentVehicle.center, 0.4f);
		}

		Gizmos.color = Color.magenta;
		if(nextVehicle != null){
			Gizmos.DrawWireSphere(nextVehicle.center, 0.4f);
		}

		Gizmos.color = Color.grey;
		if(currentVehicle != null && nextVehicle != null){
			Gizmos.DrawLine(currentVehicle.center, nextVehicle.center);
		}
	}

}
