/*
 * Positions the camera in each LateUpdate. It takes the pose and field of view from mainScript,
 * blends the numbered CameraLayers over that in ascending order by each layer's weight, adds the
 * summed offsets of all additive scripts, and applies the result to affectedCamera. Layers are
 * created on first use by CrossFade or HardCut. When mainScript is a PlayCam and fading is set,
 * fading.DoOcclusion gets the camera and character positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraControl : MonoBehaviour {
	public Camera affectedCamera;
	public CameraScript mainScript;

	public float walkCamEasing = 1f;
	public float swingCamEasing = 1f;
	public float swingCamZoom = 1f;
	public float rotationEasing = 1f;
	public Vector2 rotationAmount = Vector2.zero;
	public Vector2 velocityOffset = Vector2.zero;
	public float cameraFieldOfView = 60f;
	public float heightLookOffset = 0f;
	public float distToChar = 5f;
	public float heightOffset = 0.4f;
	public ObjectFading fading;

	//Sorted by layer number, higher layers blend over lower ones
	List<CameraLayer> layers = new List<CameraLayer>();
	List<AdditiveCameraScript> additiveCameras = new List<AdditiveCameraScript>();

	Vector3 pos, fwd, up;
	float fov;

	void Awake() {
		if ( affectedCamera == null ) {
			affectedCamera = GetComponentInChildren<Camera>();
		}
		Transform t = affectedCamera.transform;
		pos = t.position;
		fwd = t.forward;
		up = t.up;
		fov = affectedCamera.fieldOfView;
	}

	/// <summary>
	/// The linear search for the insert point keeps layers sorted by number; for example, with
	/// layers 0 and 5, asking for 3 inserts a new layer at index 1.
	/// </summary>
	CameraLayer GetLayer( int number ) {
		int i = 0;
		while ( i < layers.Count && layers[i].layerNumber < number ) {
			i++;
		}
		if ( i == layers.Count || layers[i].layerNumber != number ) {
			layers.Insert( i, new CameraLayer( this, number ) );
		}
		return layers[i];
	}

	public Coroutine CrossFade( CameraScript script, float time, int layer, EasingType easing ) {
		return GetLayer( layer ).CrossFade( script, time, easing );
	}

	public Coroutine HardCut( CameraScript script, int layer ) {
		return GetLayer( layer ).HardCut( script );
	}

	public void AddAdditiveCamera( AdditiveCameraScript script ) {
		additiveCameras.Add( script );
	}

	void LateUpdate() {
		// Each layer is fed the previous frame's position and directions rather than the freshly
		// blended ones, while the blend itself starts from mainScript's new pose.
		Vector3 lastPos = pos, lastFwd = fwd, lastUp = up;
		if ( mainScript ) {
			mainScript.GetPositionAndLookVector( ref pos, ref fwd, ref up );
			mainScript.GetFieldOfView( ref fov );
		}

		foreach ( CameraLayer layer in layers ) {
			if ( layer.weight == 0 ) {
				continue;
			}
			Vector3 p = lastPos;
			Vector3 f = lastFwd;
			Vector3 u = lastUp;
			float v = fov;
			layer.GetPositionAndLookVector( ref p, ref f, ref u, ref v );
			// A weight of 1 replaces the lower result entirely; a weight of 0.5 lands halfway
			// between it and this layer's pose.
			pos = Vector3.Lerp( pos, p, layer.weight );
			fwd = Vector3.Slerp( fwd, f, layer.weight );
			up = Vector3.Slerp( up, u, layer.weight );
			fov = Mathf.Lerp( fov, v, layer.weight );
		}

		Vector3 offset = Vector3.zero;
		foreach ( AdditiveCameraScript script in additiveCameras ) {
			Vector3 o = Vector3.zero;
			script.GetPositionOffset( ref o, fwd, up );
			offset += o;
		}

		Transform t = affectedCamera.transform;
		t.position = pos + offset;
		t.rotation = Quaternion.LookRotation( fwd, up );
		affectedCamera.fieldOfView = fov;

		PlayCam play = mainScript as PlayCam;
		if ( fading && play ) {
			fading.DoOcclusion( t.position, play.character.control.position );
		}
	}
}
