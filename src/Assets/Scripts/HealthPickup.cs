/*
 * Rotating pickup that adds healthAmount to the player after base effects.
 */
using UnityEngine;

public class HealthPickup : RotatingPickup {
	
	public float healthAmount = 10f;
	
	protected override void Action(Player player){
		base.Action(player);
		player.AddHealth(healthAmount);
	}
}
