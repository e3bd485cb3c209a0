/*
 * After level initialization is ready, finds the player's character and, one frame later, sets its
 * ground control's constrain axis to the configured value.
 */
using UnityEngine;
using System.Collections;

public class ForceConstrainAxis : MonoBehaviour
{
	public ConstrainAxis constrainAxis = ConstrainAxis.xAxis;
	
	// Use this for initialization
	IEnumerator Start ()
	{
		yield return LevelInitialization.WaitUntilReady();
		
		Char playerChar = GameObject.FindWithTag("Char").GetComponentInChildren<Char>();
		CharGroundControl playerGroundControl = playerChar.groundControl;
		
		yield return null;
		
	   	playerGroundControl.SetConstrainAxis(constrainAxis);
	}
}
