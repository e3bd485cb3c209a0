/*
 * Picks the goon's legacy animation each frame from the walker's velocity and Goon.blocking, with
 * coroutines for falling, blocking and hurt. A forced animation pauses that selection until
 * StopForcingAnim. Start is itself the frame loop, and Restart starts it again.
 */
using UnityEngine;
using System.Collections;

public class GoonAnim : MonoBehaviour {
	
	public string anim_idle = "idle";
	public string anim_walk = "walk";
	public string anim_run = "run";
	public string anim_block = "block";
	public string anim_fall = "fall down";
	public string anim_hurt = "hit";
	public string anim_blockHurt = "block_hit";
	public string anim_die = "knock down";
	
	private Goon goon;
	private bool falling = false;
	private bool blocking = false;
	private float cachedRunSpeed;
	private float cachedWalkSpeed;
	/// <summary>
	/// The old offset is subtracted before a new one is added, so repeated restarts don't pile up
	/// changes to the idle speed.
	/// </summary>
	private float idleSpeedOffset;
	private bool forcingAnim = false;
	/// <summary>
	/// Horizontal speeds above 3 play run, above 0.85 play walk, and anything lower plays idle.
	/// </summary>
	private float minWalkSpeed = 0.85f;
	private float minRunSpeed = 3f;
	
	// Use this for initialization
	void Awake () {
		goon =  GetComponent<Goon>();
		if(goon.anim) goon.anim.Stop();
	}

	public void Restart(){
		falling = false;
		blocking = false;
		forcingAnim = false;
		goon.anim.Stop();
		StopAllCoroutines();
		StartCoroutine(Start());
	}
	
	/// <summary>
	/// A negative speed plays walk and run backwards. The absolute speeds come from Start, so
	/// flipping the direction twice doesn't drift.
	/// </summary>
	public void SetAnimDir(bool forward){
		if(forward){
			goon.anim[anim_run].speed = cachedRunSpeed;
			goon.anim[anim_walk].speed = cachedWalkSpeed;
		}else{
			goon.anim[anim_run].speed = -cachedRunSpeed;
			goon.anim[anim_walk].speed = -cachedWalkSpeed;
		}
	}
	
	IEnumerator Start () {
		goon.anim[anim_idle].normalizedSpeed -= idleSpeedOffset;
		idleSpeedOffset = UnityEngine.Random.Range(-.2f, .2f);
		goon.anim[anim_idle].normalizedSpeed += idleSpeedOffset;
		
		cachedRunSpeed = Mathf.Abs(goon.anim[anim_run].speed);
		cachedWalkSpeed = Mathf.Abs(goon.anim[anim_walk].speed);
		
		while(goon.anim != null){
			
			if(forcingAnim){
				yield return null;
				continue;
			}
			
			// Move
			if(Mathf.Abs(goon.walker.velocity.x) > minRunSpeed){
				goon.anim.CrossFade(anim_run);
			}else if(Mathf.Abs(goon.walker.velocity.x) > minWalkSpeed){
				goon.anim.CrossFade(anim_walk);
			}else{
				goon.anim.CrossFade(anim_idle);
			}
			
			// Fall
			if(goon.walker.velocity.y < -3){ // if goon is falling
				// A fall starts again when the fall clip is no longer enabled, even if falling is
				// still set.
				if(!falling || !goon.anim[anim_fall].enabled){ // and not falling yet
					StartCoroutine("Fall");
				}
			}
			
			if(goon.blocking && !blocking){
				StartCoroutine(Block());
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Only one forced animation runs at a time. It holds until StopForcingAnim, then fades out
	/// over fadeOutTime.
	/// </summary>
	public void ForceAnim(string anim, float fadeInTime, float fadeOutTime){
		if(forcingAnim) return;
		StartCoroutine(_ForceAnim(anim, fadeInTime, fadeOutTime));
	}
	
	public void StopForcingAnim(){
		forcingAnim = false;
	}
	
	IEnumerator _ForceAnim(string anim, float fadeInTime, float fadeOutTime){
		forcingAnim = true;
		goon.anim.Stop();
		goon.anim.CrossFade(anim, fadeInTime);
		while(forcingAnim){
			yield return null;
		}
		goon.anim.Blend(anim, 0, fadeOutTime);
		yield return new WaitForSeconds(fadeOutTime);
		goon.anim.Stop(anim);
	}
	
	/// <summary>
	/// Plays the clip to 20%, freezes it, and pins it at 30% while the goon is grounded and
	/// blocking. It then jumps to 80%, finishes at the original speed and fades out.
	/// </summary>
	IEnumerator Block(){
		blocking = true;
		
		float speed = goon.anim[anim_block].speed;
		goon.anim.CrossFade(anim_block);
		while(goon.anim[anim_block].normalizedTime < .2f){
			yield return null;
		}
		goon.anim[anim_block].speed = 0;
		
		while(goon.walker.grounded && goon.blocking){
			goon.anim[anim_block].normalizedTime = 0.3f;
			yield return null;
		}
		
		goon.anim[anim_block].normalizedTime = .8f;
		goon.anim[anim_block].speed = speed;
		
		while(goon.anim[anim_block].normalizedTime < 1){
			yield return null;
		}
		goon.anim.Blend(anim_block, 0, goon.animProperties.GetFadeInTime(anim_block));
		yield return new WaitForSeconds(goon.animProperties.GetFadeInTime(anim_block));
		goon.anim.Stop(anim_block);
		blocking = false;
		
	}
	
	private IEnumerator Fall(){
		// Models without a fall clip skip this coroutine.
		if(!Utils.HasClip(goon.anim, anim_fall))
			yield break;
		
		falling = true;
		goon.anim.CrossFade(anim_fall);
		while(goon.anim[anim_fall].normalizedTime < 1 && !goon.dead){
			yield return null;
		}
		
		// Holds the last frame while the goon is still dropping faster than 0.2 and alive.
		while(goon.walker.velocity.y < -.2f && falling && !goon.dead){
			goon.anim[anim_fall].normalizedTime = 1;
			yield return null;
		}
		goon.anim.Stop(anim_fall);
		falling = false;
	}
	
	private IEnumerator PlayAnim(string animation){
		goon.anim.CrossFade(animation);
		while(goon.anim[animation].normalizedTime < 1){
			yield return null;
		}
		goon.anim.Blend(animation, 0, goon.animProperties.GetFadeInTime(animation));
		yield return new WaitForSeconds(goon.animProperties.GetFadeInTime(animation));
		goon.anim.Stop(animation);
	}
	
	/// <summary>
	/// Blends in to a partial weight instead of taking over the pose; TwoTon uses 0.4.
	/// </summary>
	private IEnumerator PlayAnim(string animation, float weight){
		goon.anim.Play(animation);
		goon.anim[animation].weight = 0;
		goon.anim.Blend(animation, weight, goon.animProperties.GetFadeInTime(animation));
		
		while(goon.anim[animation].normalizedTime < 1){
			yield return null;
		}
		
		goon.anim.Blend(animation, 0, goon.animProperties.GetFadeInTime(animation));
		yield return new WaitForSeconds(goon.animProperties.GetFadeInTime(animation));
		goon.anim.Stop(animation);
	}
	
	public void Hurt(){
		// A hurt already playing isn't stacked. A blocking goon plays the block-hit clip instead.
		if(goon.anim[anim_hurt].enabled) return;
		
		if(goon.blocking){
			StartCoroutine(PlayAnim(anim_blockHurt));
		} else if(goon.modelType == Goon.Model.TwoTon){
			StartCoroutine(PlayAnim(anim_hurt, 0.4f));
		} else { 
			StartCoroutine(PlayAnim(anim_hurt));
		}
	}
}
