/*
 * Makes objects ride the platform by parenting them to it while inside its trigger. Tagged enemies
 * and destructables are parented on enter and released on exit. The player is instead re-parented
 * on every stay, insiders records the last frame it was seen, and FixedUpdate releases any not
 * seen for over 40 frames.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovingPlatformParenting : MonoBehaviour {

	internal struct PlatformEntry {

		public Transform trans;
		public int frame;

		public PlatformEntry(Transform t, int f){
			trans = t;
			frame = f;
		}
	}

	private Dictionary<Transform, int> insiders = new Dictionary<Transform, int>();
	private List<Transform> del = new List<Transform>();

	public string[] parentTags = new string[]{"Enemy", "Destructable"};

	private Transform cachedTransform;

	private void Awake(){
		cachedTransform = transform;
	}

	private bool IsParentTag(string tag){
		foreach(string t in parentTags){
			if(t == tag){
				return true;
			}
		}
		return false;
	}

	private void Enter(Transform other){
		if(other.parent != cachedTransform){
			other.parent = cachedTransform;
		}
	}
	
	private void Exit(Transform other){
		// Only clears the parent if it is still this platform, so an object already moved
		// elsewhere keeps its new parent.
		if(other.parent == cachedTransform){
			other.parent = null;
		}
	}

	private void OnTriggerStay(Collider other){
		if(other.tag == "Player"){
			Transform otherTransform = other.transform;
			insiders[otherTransform] = Time.frameCount;
			Enter(otherTransform);
		}
	}

	private void OnTriggerEnter(Collider other){
		if(IsParentTag(other.tag)){
			Enter(other.transform);
		}
	}
	
	private void OnTriggerExit(Collider other){
		if(IsParentTag(other.tag)){
			Exit(other.transform);
		}
	}

	private void FixedUpdate(){
		del.Clear();
		foreach(KeyValuePair<Transform, int> pair in insiders){
			// Example: last seen at frame 100, at frame 141 the difference is -41, so the player
			// is released.
			if(pair.Value - Time.frameCount < -40){
				Exit(pair.Key);
				del.Add(pair.Key);
			}
		}
		// Removal happens after the loop because a Dictionary cannot be changed while it is being
		// enumerated.
		foreach(Transform t in del){
			insiders.Remove(t);
		}
	}

}
