/*
 * Moves this object back and forth along one of its local axes in a sine wave. It keeps the
 * position without the bob as center, so other code can move the object without fighting the bob.
 * Awake scales amplitude, period and start offset by random factors and then starts a coroutine
 * that rewrites the position every frame.
 */
using UnityEngine;

public class Bobber : MonoBehaviour {
  [HideInInspector] public Vector3 bobbingOffset {get;private set;}
  public enum BobAxis {FORWARD,RIGHT,UP}
  public BobAxis movementAxis;
  
  private Transform _trans;

	public float maxMovement = 0.6f;
	public float phase = 0.75f;
	public float startTime = 0.1f;
	public float numberVariation = 0.3f;
	
	public Vector3 center {
	  // center removes the current offset. Setting it writes value plus the offset, so the bob
	  // continues.
	  get {return trans.position - bobbingOffset;}
	  set {trans.position = value + bobbingOffset;}
	}
	
	Vector3 bobbingDir {get {
	  switch(movementAxis) {
      case BobAxis.FORWARD: return trans.forward;
      case BobAxis.RIGHT: return trans.right;
      case BobAxis.UP: return trans.up;
	    default: return trans.forward;
	  }
	}}
	
	public Transform trans {get{
	  if (_trans == null) _trans = transform;
	  return _trans;
	}}

  protected void Awake() {
    bobbingOffset = Vector3.zero;
    RandomizeNumbers();
    StartCoroutine(Bob());
  }
  
  protected void RandomizeNumbers() {
    // With numberVariation 0.3, each value is multiplied by a factor in 0.7..1.3. This runs once
    // in Awake, so inspector values are scaled only once.
    maxMovement *= Random.Range(1f - numberVariation,1f + numberVariation);
    phase *= Random.Range(1f - numberVariation,1f + numberVariation);
    startTime *= Random.Range(1f - numberVariation,1f + numberVariation);
  }
  
  System.Collections.IEnumerator Bob() {
    while (true) {
      // Calculate the center of the bobbing
      var cen = center;
      // Figure out how much to phase the sin function
      var p = (2*Mathf.PI) / phase;
      // startTime is a fraction of a cycle: 0.1 shifts the sine by 36 degrees.
      var o = 2*Mathf.PI*startTime;
      // Calculate the bobbing offset
      bobbingOffset = maxMovement * bobbingDir * Mathf.Sin(Time.timeSinceLevelLoad*p + o);
      // set this and all children transforms properly
      trans.position = cen + bobbingOffset;
      yield return null;
    }
  }
}
