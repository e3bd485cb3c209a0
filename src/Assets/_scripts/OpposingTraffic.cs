/*
 * Moves a spawned oncoming car along x each frame and destroys it once RoadManager.isInRange
 * reports it has left the visible stretch; the sign of speed picks both its facing and which edge
 * ends its life.
 */
using UnityEngine;
using System.Collections;

public class OpposingTraffic : MonoBehaviour {

    private float speed;

    public OpposingTraffic() { }

    public void Initialize(RoadManager rm, float speed) {
        this.speed = speed;
        if (speed > 0f) {
            transform.rotation = Quaternion.LookRotation(Vector3.left);
        } else {
            transform.rotation = Quaternion.LookRotation(Vector3.right);
        }

        StartCoroutine(Life(rm));
    }

    private IEnumerator Life(RoadManager rm) {
        while (rm.isInRange(transform.position, speed)) {
            // The road's scroll speed adds to the car's own, so speed 10 on a road of speed 20
            // moves the car 30 units per second toward negative x.
            transform.position -= Vector3.right * (rm.speed  + speed) * Time.deltaTime;
            yield return null;
        }
        Destroy(gameObject);
    }
}
