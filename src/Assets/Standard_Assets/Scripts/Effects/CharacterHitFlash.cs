/*
 * Flashes every material on the renderer that has an _Overlay colour. Its alpha rises to
 * targetAlpha, holds, then returns, each phase taking a third of flashDuration (0.6 gives 0.2
 * each).
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterHitFlash : HitFlash
{
	public Renderer overrideRenderer;

	List<Material> flashMats = new List< Material >();

	protected override IEnumerator Flash()
	{
		Renderer r = overrideRenderer == null ? ren : overrideRenderer;
		running = true;
		flashMats.Clear();
		foreach ( Material m in r.materials ) {
			if ( m.HasProperty( "_Overlay" ) ) {
				flashMats.Add( m );
			}
		}

		// The original colours are saved so the overlay ends exactly where it began.
		Color[] src = new Color[ flashMats.Count ];
		Color[] dst = new Color[ flashMats.Count ];
		for ( int i = 0; i < flashMats.Count; i++ ) {
			Color c = flashMats[i].GetColor("_Overlay");
			src[i] = c;
			c.a = targetAlpha;
			dst[i] = c;
		}

		Timer t = new Timer( flashDuration / 3f );
		// When interrupt is set the ramps stop early, but the loops after them still snap to the
		// target and then back to the saved colours.
		while ( t && !interrupt ) {
			for ( int i = 0; i < flashMats.Count; i++ ) {
				flashMats[i].SetColor( "_Overlay", Color.Lerp(src[i], dst[i], t.progress) );
			}
			yield return null;
		}
		for ( int i = 0; i < flashMats.Count; i++ ) {
			flashMats[i].SetColor( "_Overlay", dst[i] );
		}

		if ( !interrupt ) {
			yield return new WaitForSeconds( flashDuration / 3f );
		}

		t = new Timer( flashDuration / 3f );
		while ( t && !interrupt ) {
			for ( int i = 0; i < flashMats.Count; i++ ) {
				flashMats[i].SetColor( "_Overlay", Color.Lerp(dst[i], src[i], t.progress) );
			}
			yield return null;
		}
		for ( int i = 0; i < flashMats.Count; i++ ) {
			flashMats[i].SetColor( "_Overlay", src[i] );
		}

		running = false;
		interrupt = false;
	}
}
