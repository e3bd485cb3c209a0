/*
 * Holds three basis directions, world right, up and forward unless SetAxis changes them, and
 * rewrites vectors given in that basis into world space.
 */
using UnityEngine;

public class MovementAxis : MonoBehaviour{
	private Vector3 _x = Vector3.right;
	private Vector3 _y = Vector3.up;
	private Vector3 _z = Vector3.forward;
	
	public Vector3 x { get {return _x;} }
	public Vector3 y { get {return _y;} }
	public Vector3 z { get {return _z;} }
	
	public void SetAxis(Vector3 x, Vector3 y, Vector3 z){
		// Each axis is normalized but not made perpendicular to the others.
		_x = x.normalized;
		_y = y.normalized;
		_z = z.normalized;
	}
	
	public Vector3 ReorientVector(Vector3 v){
		// Example: with x set to world forward, v = (2, 0, 0) becomes 2 times forward.
		return v.x * x + v.y * y + v.z * z;
	}
}
