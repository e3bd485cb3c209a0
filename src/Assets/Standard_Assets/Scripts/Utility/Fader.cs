/*
 * Draws a full-screen colour overlay whose alpha is animated by static calls on a Fader object
 * created on first use. FadeIn, FadeOut and FadeTo cancel a running fade and start Fade from the
 * current alpha, so fades can be chained or cut short. Clear and Maxxed jump straight to 0 or 1.
 * The colour is static and carries over when the instance is destroyed and recreated, while
 * OnDestroy zeroes the alpha and the fading flag.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour
{
	public const int fadeDepth = -1000;

	private static Fader _instance = null;
	/// <summary>
	/// Built once from the shader text below and kept across scene loads.
	/// </summary>
	private static Material _material = null;

	public const string shader = @"Shader ""Hidden/Fader""{
	Properties
	{
	}
	Category
	{
	    Tags { ""Queue""=""Overlay"" }
	    Lighting Off
		Blend SrcAlpha OneMinusSrcAlpha
		ZWrite Off
	    ZTest Always
	    ColorMask RGB
	    BindChannels 
	    {
	        Bind ""Color"", color
	        Bind ""Vertex"", vertex
	    }
	    SubShader
	    {
	        Pass
	        {
	        }
	    }
	}}";

	private static bool _fading = false;
	private static Color fadeColor = Color.black;

	public static Fader instance
	{
		get
		{
			if ( _instance == null ) {
				GameObject go = new GameObject("Fader");
				_instance = (Fader)go.AddComponent( typeof(Fader) );
			}
			return _instance;
		}
	}

	public static Material material {
		get {
			if ( _material == null ) {
				_material = new Material(shader);
				DontDestroyOnLoad( _material );
			}
			return _material;
		}
	}

	public static bool fading { get { return _fading; } }
	/// <summary>
	/// Sets only RGB; alpha is left to the fade calls.
	/// </summary>
	public static Color color {
		get { return fadeColor; }
		set { 
			fadeColor.r = value.r;
			fadeColor.g = value.g;
			fadeColor.b = value.b;
		}
	}

	void OnDestroy () {
		_instance = null;
		_fading = false;
		fadeColor.a = 0f;
	}

	void OnRenderObject() {
		// Cameras whose culling mask Utils.ContainsLayer matches for this layer get no overlay,
		// and nothing is drawn at alpha zero.
		if ( Utils.ContainsLayer( Camera.current.cullingMask, "InvisiWallAndRefraction" ) )
			return;
		if ( fadeColor.a == 0f )
			return;

		GL.PushMatrix();

		// Ortho space spans 0 to 1 on both axes, so the quad below covers the whole view.
		GL.LoadOrtho();
		material.SetPass(0);

		GL.Begin(GL.QUADS);
		GL.Color(fadeColor);
		GL.Vertex(new Vector3(0, 0, 0));
		GL.Vertex(new Vector3(0, 1, 0));
		GL.Vertex(new Vector3(1, 1, 0));
		GL.Vertex(new Vector3(1, 0, 0));
		GL.End();

		GL.PopMatrix();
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
		// Real time keeps fades moving when Time.timeScale is 0. From 0 to 1 over 2 seconds, the
		// alpha is 0.5 one second in. A time of 0 skips the loop and sets the target two frames
		// later.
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
