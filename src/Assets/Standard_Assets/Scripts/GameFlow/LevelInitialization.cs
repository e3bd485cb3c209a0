using UnityEngine;
using System.Collections;

public static class LevelInitialization {
	public static Coroutine WaitUntilReady() {
		return Coroutines.Run( WaitImpl() );
	}

	static IEnumerator WaitImpl() {
		while ( !Ready() )
			yield return null;
	}

	// Starts every Initializer not started yet in this level; the level is ready once all of them have finished.
	static bool Ready() {
		Initializer.all.RemoveAll( i => i == null );
		bool ready = true;
		foreach ( Initializer i in Initializer.all.ToArray() ) {
			if ( !i.started ) {
				i.started = true;
				i.StartCoroutine( i.Initialize() );
			}
			if ( !i.finished )
				ready = false;
		}
		return ready;
	}
}
