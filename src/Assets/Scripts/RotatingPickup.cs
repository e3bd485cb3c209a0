/*
 * Pickup that spins, bobs up and down and pulses its emission colour while visible. The Rotate
 * coroutine starts when the object becomes visible and stops when it becomes invisible. While it
 * runs, it redoes all three effects every frame.
 */
using UnityEngine;
using System.Collections;

public class RotatingPickup : Pickup {
	
	public float rotateSpeed = 10;
	public float verticalMovement = 0.2f;
	public float workingDist = 25;
	public Color glowColor = Color.white;
	
	public Vector3 rotationOffset;
	
	private EasingFunction ease = EasingFunction.easeInOut;
	
	private Transform gfx;
	private MeshRenderer renderer;
	private Timer moveTimer;
	private Timer blinkTimer;
	
	private bool moveUp;
	private bool blink;
	
	private Vector3 orgPos;
	
	private bool running;
	
	private IEnumerator Rotate(){
		while(true){
			transform.rotation = Quaternion.Euler(rotationOffset) * Quaternion.AngleAxis(Time.time * rotateSpeed, Vector3.up);
			
			// The rest position is captured on the first run; a pickup whose local position is
			// exactly zero has it re-read every frame.
			if(orgPos == Vector3.zero){
				orgPos = transform.localPosition;
			}
			
			if(!moveTimer){
				// The int overload of Random.Range gives 2, 3 or 4 seconds per half-swing.
				moveTimer = new Timer(Random.Range(2, 5));
				moveUp = !moveUp;
			}
			
			float t = moveTimer.progress;
			
			if(!moveUp){
				t = 1-t;
			}
			
			// A t of 0 gives the top position and 1 the bottom; flipping t reverses the sweep.
			transform.localPosition = Vector3.Lerp(orgPos + Vector3.up * verticalMovement, orgPos + Vector3.down * verticalMovement, ease.Ease(t));

			if(renderer == null){
				renderer = GetComponentInChildren<MeshRenderer>();
			}

			if(!blinkTimer){
				blinkTimer = new Timer(0.5f);
				blink = !blink;
			}
			
			t = blinkTimer.progress;
			if(!blink){
				t = 1-t;
			}
			renderer.material.SetColor("_Emission", Color.Lerp(Color.black, glowColor, ease.Ease(t)));
			
			yield return null;
		}
	}
	
	private void OnBecameVisible(){
		if(enabled && gameObject.active){
			StartCoroutine("Rotate");
		}
	}
	
	private void OnBecameInvisible(){
		if(enabled && gameObject.active){
			StopCoroutine("Rotate");
		}
	}
}
