/*
 * Groups coroutines run on the shared Coroutines runner so that one Coroutine can wait for all of
 * them. Each member gets a Check wrapper that flags its CoSet as completed. Wait polls those flags
 * every frame and empties the list once all are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoroutineSet {
	private List<CoSet> routines = new List<CoSet>();

	IEnumerator Wait() {
		bool comp;

		// Because this is a do-while, Wait yields at least one frame, even for an empty set.
		do {
			comp = true;

			foreach ( CoSet c in routines ) {
				comp = c.completed && comp;
			}

			yield return 1;
		} while ( !comp );

		routines.Clear();
	}

	public void Run( IEnumerator function ) {
		CoSet c = new CoSet();

		c.func = Coroutines.Run( function ); 
		Coroutines.Run( Check ( c ) );
		routines.Add( c );
	}

	IEnumerator Check( CoSet c ) {
		yield return c.func;
		c.completed = true;
	}

	public Coroutine WaitForCompletion() {
		return Coroutines.Run( Wait() );
	}

	public static Coroutine Combine( params IEnumerator[] cos ) {
		CoroutineSet cs = new CoroutineSet();
		foreach ( IEnumerator co in cos ) {
			cs.Run( co );
		}
		return cs.WaitForCompletion();
	}

	public static Coroutine Combine( params Coroutine[] cos ) {
		CoroutineSet cs = new CoroutineSet();
		foreach ( Coroutine co in cos ) {
			CoSet c = new CoSet();
			c.func = co;
			Coroutines.Run( cs.Check( c ) );
			cs.routines.Add( c );
		}
		return cs.WaitForCompletion();
	}
}

class CoSet {
	public Coroutine func; 
	public bool completed = false;
}
