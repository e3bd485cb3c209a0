using UnityEngine;
using System.Collections;

// lets plain classes (not MonoBehaviours) receive LateUpdate; the callbacks go with the level
public static class UpdateEvents {
	class Runner : MonoBehaviour {
		public System.Action lateUpdate;

		void LateUpdate() {
			lateUpdate();
		}
	}

	static Runner runner;

	public static void RegisterLateUpdate( System.Action callback ) {
		if ( runner == null ) {
			runner = new GameObject( "Update Events" ).AddComponent<Runner>();
		}
		runner.lateUpdate += callback;
	}
}
