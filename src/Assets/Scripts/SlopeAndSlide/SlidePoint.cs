/*
 * On entry, enters the slide zone unless swing control is on; on leaving, always exits it.
 */
using UnityEngine;

public class SlidePoint : Pickup
{
    Char c;

    override protected void Action(Player player)
    {
        if (c == null) c = player.character;

        if (!c.control.swingControl)
            c.groundControl.EnterSlideZone();
    }

    override protected void Out() {
        c.groundControl.ExitSlideZone();
    }
}
