/*
 * Road piece that scrolls toward negative x at the manager's speed while alive, then removes and
 * destroys itself once the manager's isInRange check fails.
 */
using UnityEngine;
using System.Collections;

public class RoadSegment : MonoBehaviour {

	private RoadManager rm;
	private bool alive;

	public void Initialize(RoadManager rm){
		this.rm = rm;
		StartCoroutine(Life());
	}

	public void UpdateSegment(){

		// Ignored before Initialize and after Life ends.
		if(!alive){
			return;
		}

		transform.position -= Vector3.right * rm.speed * Time.deltaTime;

	}
	
	private IEnumerator Life(){

		alive = true;
		
		while(rm.isInRange(transform.position, rm.speed)){
			yield return null;
		}
		
		alive = false;
		rm.RemoveSegment(this);
		Utils.SafeDestroy(gameObject);
	}

}
