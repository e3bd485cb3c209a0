/*
 * Repositions and resizes a pixel rect when the context rect that contains it changes.
 * ConvertRectToNewContext first moves the rect so its anchor point keeps the same relative place
 * in the context. It then scales the rect around that anchor by a factor chosen from
 * AspectSettings. That factor grows by (1 + scalePercentage) for each doubling of the context
 * size, optionally times dpiFactor.
 */
using UnityEngine;

[System.Serializable]
public class AnchorSettings {
	public PivotType anchorType = PivotType.fixedAlign;
	public Vector2 anchorPoint = new Vector2(.5f, .5f);
}


[System.Serializable]
public class AspectSettings {
	public AspectType aspectType = default(AspectType);
	public float scalePercentage = 1f;

	[HideInInspector]
	public float dpiFactor = 1f;
}

[System.Serializable]
public class Aspect {
	public bool scaleWithDPI = false;

	public AnchorSettings anchor = new AnchorSettings();
	public AspectSettings aspect = new AspectSettings();

	public static Vector2 TransformToRect( Vector2 vec, Rect bbx ) {
		// Maps an absolute point to a fraction of bbx; TransformFromRect is the inverse.
		return new Vector2( (vec.x - bbx.x) / bbx.width, (vec.y - bbx.y) / bbx.height );
	}

	public static Vector2 TransformFromRect( Vector2 vec, Rect bbx ) {
		return new Vector2( bbx.x + vec.x * bbx.width, bbx.y + vec.y * bbx.height );
	}

	public Vector2 GetAnchorPointOffset( Rect oldPixelRect, Rect oldContext, Rect newContext ) {
		// Anchor (0.5,0.5) in pixel rect (100,100,200,100) is (200,150). In an 800x600 context at
		// the origin that is (0.25,0.25), which in 1600x1200 is (400,300), giving an offset of
		// (200,150).
		Vector2 oldPoint = TransformFromRect( anchor.anchorPoint, oldPixelRect );
		Vector2 newPoint = TransformToRect( oldPoint, oldContext );
		newPoint = TransformFromRect( newPoint, newContext );
		return (newPoint - oldPoint);
	}
	
	private Vector2 GetScaleMultiplier( AspectType type, Rect oldPixelRect, Rect oldContext, Rect newContext ) {
		Vector2 mult = new Vector2( 1,1 );
		float aspect = oldPixelRect.width / oldPixelRect.height;
		
		switch ( type ) {
		// With scalePercentage 1, doubling the context gives 2^1 = 2, and with 0.5 it gives 1.5.
		// Halving gives 1/(1+p), and scalePercentage 0 keeps 1.
		case AspectType.scaleWithResolution:
			//Whatever % less newContext is from oldContext log 2, the larger X is relative to rect size
			mult.x = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.width / oldContext.width ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			mult.y = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.height / oldContext.height ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			break;
		case AspectType.keepPixelSize:
			mult.x *= (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			mult.y *= (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			break;
		case AspectType.scaleWidth:
			//The larger aspect width is, the larger X is relative to rect size
			mult.x = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.width / oldContext.width ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			// Since aspect is width/height this reduces to mult.x, so the rect keeps its
			// proportions; scaleHeight likewise makes mult.x equal mult.y.
			mult.y = (oldPixelRect.width * mult.x / aspect) / oldPixelRect.height;
			break;
		case AspectType.scaleHeight:
			//The larger aspect height is, the larger X is relative to rect size
			mult.y = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.height / oldContext.height ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			mult.x = (oldPixelRect.height * mult.y * aspect) / oldPixelRect.width;
			break;
		// The Only variants scale one axis and leave the other at 1.
		case AspectType.scaleHeightOnly:
			mult.y = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.height / oldContext.height ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			break;
		case AspectType.scaleWidthOnly:
			mult.x = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.width / oldContext.width ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
			break;
		case AspectType.scaleSmart:
			// Takes the scale from height when the new context is narrower than the rect itself,
			// and from width otherwise.
			float newContextAspect = newContext.width / newContext.height;
			if ( newContextAspect < aspect ) {
				mult.y = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.height / oldContext.height ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
				mult.x = (oldPixelRect.height * mult.y * aspect) / oldPixelRect.width;					
			} else {
				mult.x = Mathf.Pow( 1f + this.aspect.scalePercentage, Mathf.Log( ( newContext.width / oldContext.width ), 2f ) ) * (scaleWithDPI ? this.aspect.dpiFactor : 1f);
				mult.y = (oldPixelRect.width * mult.x / aspect) / oldPixelRect.height;					
			}
			break;
		}
		// Any type not matched above returns (1,1).
		return mult;
	}
	
	public Rect ScaleAroundAnchor( Rect r, Vector2 scale ) {
		// Shifts by the anchor's share of the growth so the anchor stays put: r (0,0,100,100) at
		// scale 2 with anchor 0.5 becomes (-50,-50,200,200), with its centre still at 50.
		r.x -= anchor.anchorPoint.x * ( r.width * (scale.x - 1f) );
		r.y -= anchor.anchorPoint.y * ( r.height * (scale.y - 1f) );
		r.width *= scale.x;
		r.height *= scale.y;
		return r;
	}
	
	public Rect ConvertRectToNewContext( Rect oldPixelRect, Rect oldContext, Rect newContext ) {
		Rect newPixelRect = oldPixelRect;
		Vector2 offset = GetAnchorPointOffset( oldPixelRect, oldContext, newContext );
		newPixelRect.x += offset.x;
		newPixelRect.y += offset.y;
		
		// The multiplier is computed from the rect as it was before the move; only the position
		// was shifted.
		Vector2 mult = GetScaleMultiplier( this.aspect.aspectType, oldPixelRect, oldContext, newContext );
		newPixelRect = ScaleAroundAnchor( newPixelRect, mult );
		return newPixelRect;
	}
}
