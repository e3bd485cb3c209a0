/*
 * Forwards this component's OnEnable and OnDisable to registered callbacks in Add order; a
 * callback added twice runs twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enabler : MonoBehaviour {
	List<EnableCallbacks> calls = new List<EnableCallbacks>();

	public void Add( EnableCallbacks mc ) {
		calls.Add( mc );
	}

	void OnEnable() {
		foreach ( EnableCallbacks mc in calls ) {
			mc.OnEnable();
		}
	}

	void OnDisable() {
		foreach ( EnableCallbacks mc in calls ) {
			mc.OnDisable();
		}
	}
}
