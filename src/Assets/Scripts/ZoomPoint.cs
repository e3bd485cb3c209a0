/*
 * On entry, sets a camera zoom and, when the offset is nonzero, a camera offset. On exit, it
 * either returns both to their defaults or restores the values recorded on entry, always with
 * damping 1.
 */
using UnityEngine;

public class ZoomPoint : Pickup
{
    public float zoomLevel = -5f;
    public float zoomDamping = 1f;
    public Vector3 offset;
    public float offsetDamping = 1f;
    public bool resetToDef = true;

    private float startingZoom;
    private Vector3 startingOffset;

    private CamZoom zoomControl;
    private CamOffset offsetControl;

    override protected void Action(Player player)
    {
        base.Action(player);

        if (!zoomControl)
            zoomControl = player.character.camDirector.zoomControl;

        if (!offsetControl)
            offsetControl = player.character.camDirector.offset;

        // These values are recorded before anything changes so that Out can restore them when
        // resetToDef is off.
        startingZoom = zoomControl.currentZoom;
        startingOffset = offsetControl.currentOffset;

        zoomControl.SetZoom(zoomLevel, zoomDamping, true);

        if (offset != Vector3.zero)
            offsetControl.SetOffset(offset, offsetDamping, true);
    }

    override protected void Out() {
        // Does nothing if Action never ran and the controls were never found.
        if (!zoomControl || !offsetControl)
            return;

        if (resetToDef) {
            zoomControl.SetZoom(0f, 1f, false);
            offsetControl.SetOffset(Vector3.zero, 1f, false);
        }
        else {
            zoomControl.SetZoom(startingZoom, 1f, false);
            offsetControl.SetOffset(startingOffset, 1f, false);
        }        
    }
}
