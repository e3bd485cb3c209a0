using UnityEngine;

public class ShadowProjectorDown : MonoBehaviour {
	private Transform trans;
	private Transform parent;
	private Vector3 offset;

	// Use this for initialization
	void Start () {
		trans = transform;
		parent = trans.parent;

		// Keeps the starting position offset but not the parent's rotation.
		offset = trans.position - parent.position;
	}
	
	// Update is called once per frame
	void Update () {
		trans.position = parent.position + offset; 
		// Always points straight down, with its up along the parent's forward.
		trans.rotation = Quaternion.LookRotation(-Vector3.up, trans.parent.forward);
	}
}
