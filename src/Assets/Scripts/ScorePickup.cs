/*
 * Rotating pickup that adds points to Scoring's score after base effects.
 */
using UnityEngine;

public class ScorePickup : RotatingPickup {
	
	public int points = 1;
	
	protected override void Action(Player player){
		base.Action(player);
		Scoring.instance.AddScore((uint)points);
	}
}
