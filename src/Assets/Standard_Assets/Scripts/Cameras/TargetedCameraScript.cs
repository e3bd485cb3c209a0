/*
 * Camera script that stops moving by itself duration seconds after it starts, and tells parent
 * objects when its shot starts and ends.
 */
using UnityEngine;
using System.Collections;

public abstract class TargetedCameraScript : CameraScript {
	private Transform _target = null;
	public Transform target {
		set {
			_target = value;
		}
		get {
			return _target;
		}
	}

	public float duration = 2f;

	public override void OnStartMoving() {
		// Started by name, so it can also be stopped by name.
		StartCoroutine( "WaitAndFinish" );
	}

	System.Collections.IEnumerator WaitAndFinish() {
		yield return new WaitForSeconds( duration );
		StopMoving();
	}

	//This messages get sent to the camera
	public override void OnStartShot() {
		SendMessageUpwards( "ShotStarted", this, SendMessageOptions.DontRequireReceiver );
	}

	public override void OnStopShot() {
		SendMessageUpwards( "ShotFinished", this, SendMessageOptions.DontRequireReceiver );
	}
}
