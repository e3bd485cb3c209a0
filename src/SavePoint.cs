/*
 * Pickup that also sets the player's respawn point to this transform.
 */
using UnityEngine;

public class SavePoint : Pickup
{
	protected override void Action(Player player)
	{
		base.Action(player);
	    player.SetRespawnPoint(transform);
	}
}
