/*
 * Pushes the character back through Char.player.DoDamage when it runs into an object tagged Enemy,
 * using a damage record with no amount and a fixed force that cannot be blocked and does not
 * interrupt.
 */
using UnityEngine;

public class KeepDistance : MonoBehaviour {
	public float force = 3f;

	private Char c;

	void Awake(){
		c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
	}

	void ApplyForce(GameObject sender){
		
			Damage d = new Damage(0, new Vector3(1.5f, 0, 0), false, false, Damage.Type.Other);
			d.sender = sender;
			c.player.DoDamage(d);
		
	}
	
	void OnControllerColliderHit(ControllerColliderHit hit) {
		if(hit.gameObject.tag == "Enemy"){
			float dot = Vector3.Dot(hit.normal, Vector3.up);
			// Only contacts whose normal points mostly upward count; the dot product of two unit
			// vectors is the cosine of the angle, so 0.4 means within about 66 degrees of straight
			// up.
			if(dot > 0.4f){
				ApplyForce(hit.gameObject);
			}
		}
	}
	
	void OnCollisionEnter(Collision coll){
		// A push is sent for every contact point that touches an enemy, so one collision can send
		// several.
		foreach(ContactPoint p in coll.contacts){
			if(p.otherCollider.gameObject.tag == "Enemy"){
				ApplyForce(p.otherCollider.gameObject);
			}
		}
	}
}
