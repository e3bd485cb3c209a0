using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Initializer : MonoBehaviour {
	internal static List<Initializer> all = new List<Initializer>();
	internal bool started;

	public abstract bool finished { get; }

	public abstract IEnumerator Initialize();

	protected virtual void Awake() {
		all.Add( this );
	}

	// Each newly loaded level initialises again every Initializer still alive.
	void OnLevelWasLoaded( int level ) {
		started = false;
	}
}
