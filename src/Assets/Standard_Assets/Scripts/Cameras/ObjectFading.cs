/*
 * Makes colliders on the CameraOccluder layer mask see-through while they block the line between
 * two points. DoOcclusion fades the renderers of newly hit colliders to a transparent copy of
 * their material. It fades colliders no longer hit back to opaque before restoring their shared
 * material. Clear releases all of them the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectFading : MonoBehaviour {
	public Material transparentMaterial;
	private List<Collider> del = new List<Collider>(4);
	private Dictionary<Collider, bool> occluders = new Dictionary<Collider, bool>();
	private Dictionary<Renderer, Material> materials = new Dictionary<Renderer, Material>();

	public void DoOcclusion( Vector3 pos, Vector3 to ) {
		Vector3 dir = (to - pos);
		// The ray starts two segment lengths behind pos and runs three, so it ends at to: pos
		// (0,0,0) and to (0,0,10) cast from (0,0,-20) over 30 units.
		RaycastHit[] all = Physics.RaycastAll( pos - dir * 2, dir.normalized, dir.magnitude * 3, Utils.GetLayer("CameraOccluder").value );

		foreach ( RaycastHit h in all ) {
			if ( !occluders.ContainsKey( h.collider ) ) {
				occluders.Add( h.collider, false );
				OnEnterView( h.collider );
			}
		}

		// Removal is deferred to del because occluders cannot change while its keys are being
		// enumerated.
		del.Clear();
		foreach ( Collider k in occluders.Keys ) {
			bool cont = false;

			foreach ( RaycastHit h in all ) {
				if ( h.collider == k ) {
					cont = true;
				}
			}

			if ( !cont ) {
				del.Add( k );
				OnExitView( k );
			}
		}

		foreach ( Collider c in del ) {
			occluders.Remove( c );
		}
	}

	public void Clear() {
		foreach ( Collider c in occluders.Keys ) {
			OnExitView( c );
		}
		occluders.Clear();
	}

	void OnEnterView( Collider c ) {
		foreach ( Renderer r in c.GetComponentsInChildren<Renderer>() ) {
			// Only the first shared material seen per renderer is kept, so repeated entries still
			// restore the original.
			if ( !materials.ContainsKey( r ) ) {
				materials.Add( r, r.sharedMaterial );
			}
			r.material = transparentMaterial;
			r.material.CopyPropertiesFromMaterial( materials[r] );
			r.material.color = new Color( r.material.color.r, r.material.color.g, r.material.color.b, 1 );
			StartCoroutine( FadeTo( r, .2f, .2f ) );
		}
	}

	void OnExitView( Collider c ) {
		if ( !c || !c.gameObject ) {
			//happens when deleted
			return;
		}
		foreach ( Renderer r in c.GetComponentsInChildren<Renderer>() ) {
			StartCoroutine( Exit(r, c, 1, .2f ) );
		}
	}

	IEnumerator Exit( Renderer r, Collider c, float to, float duration ) {
		yield return StartCoroutine( FadeTo( r, to, duration ) );
		// Restores the material only if the collider has not re-entered view during the fade.
		if ( !occluders.ContainsKey( c ) ) {
			r.sharedMaterial = materials[r];
		}
	}

	IEnumerator FadeTo( Renderer r, float to, float duration ) {
		Timer timer = new Timer( duration );

		Color c = r.material.color;
		float src = c.a;
		while ( timer ) {
			c.a = Mathf.Lerp( src, to, timer.progress );
			r.material.color = c;
			yield return null;
		}

		c.a = to;
		r.material.color = c;
	}
}
