/*
 * Runs coroutines on one persistent runner object, found in the scene or created on first use.
 * RunMulti starts all functions at once and finishes when the slowest does, since it waits on each
 * in turn only after all have started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coroutines : MonoBehaviour {
	private static Coroutines _instance = null;
	private static Coroutines instance {
		get {
			if ( _instance == null ) {
				_instance = (Coroutines)FindObjectOfType( typeof(Coroutines) );
				if ( _instance == null ) {
					GameObject go = new GameObject("Coroutine Runner");
					DontDestroyOnLoad(go);
					_instance = (Coroutines)go.AddComponent( typeof(Coroutines) );
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Disabling the runner cancels every coroutine started through it.
	/// </summary>
	void OnDisable() {
		StopAllCoroutines();
	}

	public static Coroutine Run( IEnumerator function ) {
		return instance.StartCoroutine( function );
	}

	public static Coroutine RunMulti( params IEnumerator[] functions ) {
		return instance.StartCoroutine( RunMultiImpl( functions ) );
	}

	static IEnumerator RunMultiImpl( params IEnumerator[] functions ) {
		Coroutine[] running = new Coroutine[ functions.Length ];
		for ( int i = 0; i < functions.Length; i++ ) {
			running[i] = instance.StartCoroutine( functions[i] );
		}

		foreach ( Coroutine c in running ) {
			yield return c;
		}
	}
}
