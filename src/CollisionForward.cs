/*
 * Relays trigger and collision enter/exit events from this object to forwardTo by SendMessage, so
 * a script elsewhere can react to this object's collider. DontRequireReceiver lets the target lack
 * a handler without an error.
 */
using UnityEngine;

public class CollisionForward : MonoBehaviour {

	public GameObject forwardTo;
	void OnTriggerEnter(Collider other) {
        // Sending to this same object would call this handler again and again, so a self-target is
        // skipped.
        if(forwardTo != gameObject) {
            forwardTo.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
        }
	}

	void OnTriggerExit(Collider other) {
        if(forwardTo != gameObject) {
            forwardTo.SendMessage("OnTriggerExit", other, SendMessageOptions.DontRequireReceiver);
        }
    }
	
	void OnCollisionEnter(Collision collision){
        if(forwardTo != gameObject) {
            forwardTo.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
        }
    }
	
	void OnCollisionExit(Collision collision){
        if(forwardTo != gameObject) {
            forwardTo.SendMessage("OnCollisionExit", collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
