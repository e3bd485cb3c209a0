/*
 * Base for a flash on a character's skinned mesh renderer. BeginFlash starts the subclass's Flash
 * coroutine unless flashing is disabled or running is set, and InteruptFlash sets interrupt and
 * then yields until running is cleared; both flags are left for Flash to maintain.
 */
using UnityEngine;
using System.Collections;

public abstract class HitFlash : MonoBehaviour
{
	public float targetAlpha = 1f;

	protected Renderer ren;
	protected bool running;
	protected bool interrupt;
	protected float flashDuration;

	bool flashEnabled = true;

	void Awake()
	{
		ren = GetComponentInChildren<SkinnedMeshRenderer>();
	}

	protected abstract IEnumerator Flash();

	public void BeginFlash( float duration )
	{
		if ( !flashEnabled || running ) {
			return;
		}
		flashDuration = duration;
		StartCoroutine( Flash() );
	}

	public Coroutine InteruptFlash()
	{
		return StartCoroutine( WaitForInterrupt() );
	}

	IEnumerator WaitForInterrupt()
	{
		if ( running ) {
			interrupt = true;
		}
		while ( running ) {
			yield return null;
		}
	}

	public void EnableFlash()
	{
		flashEnabled = true;
	}

	public void DisableFlash()
	{
		flashEnabled = false;
	}
}
