/*
 * Blends the camera pose produced by up to two CameraScripts on one layer. CrossFade and HardCut
 * start the incoming script moving. CrossFade then waits behind any running fade and either fades
 * the layer weight in or out, when the layer or the new script is empty, or blends from the
 * current script to the incoming one. ForceTo ends every transition by stopping scripts that
 * leave, installing the new current one and resetting the blend state. GetPositionAndLookVector
 * uses crossfadeFrac to mix the two poses.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CameraLayer {
	public CameraScript current;
	public CameraScript crossFadeScript;
	public float weight;
	public int layerNumber;

	/// <summary>
	/// Eased blend amount toward crossFadeScript; at zero only current is sampled.
	/// </summary>
	float crossfadeFrac = 0;

	/// <summary>
	/// Owner on which every fade coroutine of this layer is started.
	/// </summary>
	MonoBehaviour coroutineRunner;

	public CameraLayer( MonoBehaviour runner, int number ) {
		coroutineRunner = runner;
		layerNumber = number;
	}

	public Coroutine CrossFade( CameraScript script, float duration, EasingType easing ) {
		return coroutineRunner.StartCoroutine( CrossFadeImpl( script, duration, easing ) );
	}

	/// <summary>
	/// True while FadeLayer or CrossFadeScript runs; later CrossFade calls wait on it, and ForceTo
	/// clears it.
	/// </summary>
	public bool fading = false;
	IEnumerator CrossFadeImpl( CameraScript script, float duration, EasingType easing ) {
		if ( script ) {
			script.StartMoving();
		}

		//Wait until done our current crossfade
		while ( fading ) {
			yield return null;
		}

		if ( current == null && script != null ) {
			current = script;
			yield return coroutineRunner.StartCoroutine( FadeLayer(1f, duration) );
		} else if ( current != null && script == null ) {
			yield return coroutineRunner.StartCoroutine( FadeLayer(0f, duration) );
		} else {
			yield return coroutineRunner.StartCoroutine( CrossFadeScript(script, duration, easing) );
		}
	}

	/// <summary>
	/// Switches at once; the null return lets callers yield it like CrossFade's result, which then
	/// waits a single frame.
	/// </summary>
	public Coroutine HardCut(CameraScript c) {
		if ( c ) {
			c.StartMoving();
		}
		ForceTo(c);
		return null;
	}

	void ForceTo( CameraScript c ) {
		if ( current && current != c ) {
			current.StopMoving();
		}
		if ( crossFadeScript ) {
			crossFadeScript.StopMoving();
		}

		current = c;
		crossfadeFrac = 0;
		crossFadeScript = null;
		fading = false;
		weight = c == null ? 0 : 1;
	}

	IEnumerator CrossFadeScript( CameraScript c, float duration, EasingType easingType ) {
		fading = true;
		crossFadeScript = c;
		Timer t = new Timer( duration );

		while ( t ) {
			float dFrac = t.progress;
			switch( easingType ) {
			case EasingType.none:
				dFrac = t.progress;
				break;
			case EasingType.easeIn:
				dFrac = EasingFunction.easeIn.Ease(t.progress);
				break;
			case EasingType.easeOut:
				dFrac = EasingFunction.easeOut.Ease(t.progress);
				break;
			case EasingType.easeInOut:
				dFrac = EasingFunction.easeInOut.Ease(t.progress);
				break;
			case EasingType.easeInOutMild:
				dFrac = EasingFunction.easeInOutMild.Ease(t.progress);
				break;
			}
			crossfadeFrac = dFrac;
			yield return null;
		}
		crossFadeScript = null;
		ForceTo( c );
	}

	IEnumerator FadeLayer( float w, float duration ) {
		fading = true;
		float from = weight;
		float to = w;

		Timer t = new Timer( duration, true );

		while ( t ) {
			weight = Mathf.Lerp( from, to, t.progress );
			yield return null;
		}

		weight = w;
		fading = false;
		// A layer that has faded fully out drops its current script through ForceTo(null).
		if ( weight == 0f ) {
			ForceTo( null );
		}
	}

	public void GetPositionAndLookVector( ref Vector3 pos, ref Vector3 fwd, ref Vector3 up, ref float fov ) {
		if ( crossfadeFrac == 0 ) {
			if ( current ) {
				current.GetPositionAndLookVector( ref pos, ref fwd, ref up );
				current.GetFieldOfView( ref fov );
			}
		} else {
			// The copies give the incoming script the same starting values; at crossfadeFrac 0.25,
			// an x of 0 from current and 8 from crossFadeScript blends to 2.
			Vector3 p2 = pos;
			Vector3 f2 = fwd;
			Vector3 u2 = up;
			float fov2 = fov;

			if ( current ) {
				current.GetPositionAndLookVector( ref pos, ref fwd, ref up );
				current.GetFieldOfView( ref fov );
			}
			if ( crossFadeScript ) {
				crossFadeScript.GetPositionAndLookVector( ref p2, ref f2, ref u2 );
				crossFadeScript.GetFieldOfView( ref fov2 );
				pos = Vector3.Lerp( pos, p2, crossfadeFrac );
				fwd = Vector3.Slerp( fwd, f2, crossfadeFrac );
				up = Vector3.Slerp( up, u2, crossfadeFrac );
				fov = Mathf.Lerp( fov, fov2, crossfadeFrac );
			}
		}
	}
}
