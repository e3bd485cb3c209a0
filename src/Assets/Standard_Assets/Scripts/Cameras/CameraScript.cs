using UnityEngine;
using System.Collections;

public class CameraScript : MonoBehaviour {
	bool moving = false;

	Vector3 rawPos = Vector3.zero;
	Vector3 rawFwd = Vector3.forward;
	Vector3 rawUp = Vector3.up;

	//Called while a CameraLayer shows this script; pos, fwd and up come in as the camera's last pose
	public virtual void GetPositionAndLookVector( ref Vector3 pos, ref Vector3 fwd, ref Vector3 up ) {
	}

	public virtual void GetFieldOfView( ref float fov ) {
	}

	//This script's own pose, fed with its previous raw pose instead of the camera's
	public void GetRawPositionAndLookVector( ref Vector3 pos, ref Vector3 fwd, ref Vector3 up ) {
		GetPositionAndLookVector( ref rawPos, ref rawFwd, ref rawUp );
		pos = rawPos;
		fwd = rawFwd;
		up = rawUp;
	}

	public void StartMoving() {
		if ( moving ) {
			return;
		}
		moving = true;
		OnStartShot();
		OnStartMoving();
	}

	public void StopMoving() {
		if ( !moving ) {
			return;
		}
		moving = false;
		OnStopShot();
	}

	public virtual void OnStartMoving() {
	}

	public virtual void OnStartShot() {
	}

	public virtual void OnStopShot() {
	}
}
