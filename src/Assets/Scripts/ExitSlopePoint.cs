/*
 * On entry, runs the base pickup action and then resets the character's slope walking state.
 */
using UnityEngine;

public class ExitSlopePoint : Pickup {
    Char c;

    override protected void Action(Player player)
    {
        base.Action(player);

        c = player.character;
        c.groundControl.ResetWalkingOnSlope();
    }
}
