/*
 * Loads the _Init scene additively unless an object tagged _Init exists, and reports finished one
 * frame later.
 */
using UnityEngine;
using System.Collections;

public class CheckForInit : Initializer {
	bool _finished = false;
	public override bool finished {
		get {
			return _finished;
		}
	}

	public override IEnumerator Initialize ()
	{
		GameObject init = GameObject.FindWithTag( "_Init" );
		if ( init == null ) {
			Application.LoadLevelAdditive( "_Init" );
		}
		yield return null;
		_finished = true;
	}
}
