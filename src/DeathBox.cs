/*
 * Pickup whose action makes the player drop dead after the configured delay.
 */
using UnityEngine;

public class DeathBox : Pickup
{
	public float delayPlayerDeath = 1f;
	
	protected override void Action(Player player)
	{
	    player.DropDead(delayPlayerDeath);
	}
}
