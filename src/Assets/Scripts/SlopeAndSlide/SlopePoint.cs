/*
 * Marks the character as walking on a slope while it is inside this zone.
 */
using UnityEngine;

public class SlopePoint : Pickup
{
    Char c;

    override protected void Action(Player player)
    {
        base.Action(player);
        c = player.character;
        c.groundControl.walkingOnSlope = true;
    }

    override protected void Out() {
        c.groundControl.walkingOnSlope = false;
    }
}
