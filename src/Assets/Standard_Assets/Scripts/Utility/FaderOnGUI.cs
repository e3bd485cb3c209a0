/*
 * Animates a static overlay alpha with the same static calls and Fade routine as Fader. Each fade
 * call cancels a running fade and restarts from the current alpha. Disabling the component zeroes
 * the alpha and the fading flag, and both Clear and a fade ending at 0 disable it.
 */
using UnityEngine;
using System.Collections;

//Uses Unity's OnGUI to fade instead of shader rendering method.
public class FaderOnGUI : MonoBehaviour {
	public const int fadeDepth = -1000;
	
	private static FaderOnGUI _instance = null;
	private static bool _fading = false;
	private static Color fadeColor = Color.black;
	
	private static Texture2D _white;
	
	public static FaderOnGUI instance 
	{
		get {
			if ( _instance == null ) {
				GameObject go = new GameObject("FaderOnGUI");
				_instance = (FaderOnGUI)go.AddComponent( typeof(FaderOnGUI) );
			}
			return _instance;
		}
	}
	
	public static Texture white { 
		get {
			if ( _white == null ) {
				// A 2x2 texture filled with four white pixels, so GUI.color alone sets the
				// overlay's colour.
				_white = new Texture2D(2,2);
				
				Color[] c = new Color[]{ Color.white, Color.white, Color.white, Color.white };
				_white.SetPixels( c );
				_white.Apply( false );
			}
			return _white;
		}
	}
	
	public static bool fading { get { return _fading; } }
	public static Color color { 
		get { return fadeColor; }
		set { 
			fadeColor.r = value.r;
			fadeColor.g = value.g;
			fadeColor.b = value.b;
		}
	}
	
	void OnDisable () {
		_fading = false;
		fadeColor.a = 0f;
		
		useGUILayout = false;
	}
	
	void OnGUI() {
		if ( fadeColor.a > 0f ) {
			// The GUI matrix is reset and then restored so that scaling applied by other GUI code
			// does not shrink the overlay.
			Matrix4x4 mat = GUI.matrix;
			
			GUI.matrix = Matrix4x4.identity;
			GUI.depth = fadeDepth;
			GUI.color = fadeColor;
			
			// The rect overshoots each screen edge by 10 pixels.
			GUI.DrawTexture( new Rect( -10, -10, Screen.width + 20, Screen.height + 20 ), white );
			GUI.matrix = mat;
		}
	}

	public static Coroutine FadeIn( float time ) {
		instance.enabled = true;
		if ( _fading ) {
			instance.StopAllCoroutines();
		}
		return instance.StartCoroutine( instance.Fade( fadeColor.a, 0f, time ) );
	}
	
	public static Coroutine FadeOut( float time ) {
		instance.enabled = true;
		if ( _fading ) {
			instance.StopAllCoroutines();
		}
		return instance.StartCoroutine( instance.Fade( fadeColor.a, 1f, time ) );
	}
	
	public static Coroutine FadeTo( float to, float time ) {
		if ( _fading ) {
			instance.StopAllCoroutines();
		}
		return instance.StartCoroutine( instance.Fade( fadeColor.a, to, time ) );
	}

	public static void Clear() {
		instance.StopAllCoroutines();
		_fading = false;
		fadeColor.a = 0f;
		instance.enabled = false;
	}
	
	public static void Maxxed() {
		instance.enabled = true;
		instance.StopAllCoroutines();
		_fading = false;
		fadeColor.a = 1f;
	}
	
	IEnumerator Fade( float sourceAlpha, float targetAlpha, float time ) {
		instance.enabled = true;
		_fading = true;
		fadeColor.a = sourceAlpha;
		
		yield return 1;
		// Real time keeps the fade going while Time.timeScale is 0. Once the target is set,
		// reaching alpha 0 disables the component, which runs OnDisable.
		float startTime = Time.realtimeSinceStartup;
		while( Time.realtimeSinceStartup - startTime < time ) {
			yield return 1;
			fadeColor.a = Mathf.Lerp( sourceAlpha, targetAlpha, (Time.realtimeSinceStartup - startTime) / time );
		}
		
		yield return 1;
		fadeColor.a = targetAlpha;
		_fading = false;
		
		if ( fadeColor.a == 0f ) {
			instance.enabled = false;
		}
	}
}
