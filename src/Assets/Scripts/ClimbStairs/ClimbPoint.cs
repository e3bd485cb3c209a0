/*
 * Trigger zone that starts climbing when the character enters and stops it on exit, except while
 * swing control is on. In the editor it also draws a ladder outline on the collider side that
 * ladderFacing selects.
 */
using UnityEngine;

public class ClimbPoint : Pickup
{
    public enum LadderFacing { none, left, right };

    Char c;
    public LadderFacing ladderFacing = LadderFacing.none;

    /// <summary>
    /// Maps ladderFacing to the sign of the gizmo's x offset: right gives +1, left gives -1 and
    /// none gives 0.
    /// </summary>
    private int facing {
        get {
            if (ladderFacing == LadderFacing.right)
                return 1;
            else if (ladderFacing == LadderFacing.left)
                return -1;
            return 0;
        }
    }

    override protected void Action(Player player){
        // The character is cached on first entry, and Out depends on that having happened.
        if (c == null) c = player.character;

        if (c.control.swingControl)
            return;

        c.groundControl.StartClimbing(gameObject);
    }

    override protected void Out() {
        if (c.control.swingControl)
            return;

        c.groundControl.StopClimbing();
    }

    void OnDrawGizmos() {
        if (ladderFacing == LadderFacing.none)
            return;

        Gizmos.color = Color.cyan;

        float increment = 0.6f;
        float height = collider.bounds.max.y - collider.bounds.min.y;
        // Rungs are spaced close to 0.6 while dividing the height evenly. A height of 2 gives 3
        // steps of about 0.667, with rungs at 0.667 and 1.333 above the bottom. The loop skips i =
        // 0 and i = steps, where the rails end. When the height is under 0.6, steps is 0 and no
        // rungs are drawn, but the rails still are.
        int steps = Mathf.FloorToInt(height / increment);
        increment = height / steps;

        Bounds b = collider.bounds;
        Vector3 center = b.center;
        Vector3 extents = b.extents;

        for (int i = 1; i < steps; i++) {
            float y = b.min.y + i * increment;
            Vector3 front = new Vector3(center.x + extents.x * facing, y, center.z + extents.z);
            Vector3 back = new Vector3(center.x + extents.x * facing, y, center.z - extents.z);
            Gizmos.DrawLine(front, back);
        }

        Vector3 extra = new Vector3(center.x + extents.x * facing, b.max.y, center.z + extents.z);
        Vector3 extra2 = new Vector3(center.x + extents.x * facing, b.min.y, center.z + extents.z);
        Vector3 extra3 = new Vector3(center.x + extents.x * facing, b.max.y, center.z - extents.z);
        Vector3 extra4 = new Vector3(center.x + extents.x * facing, b.min.y, center.z - extents.z);
        Gizmos.DrawLine(extra, extra2);
        Gizmos.DrawLine(extra3, extra4);
    }
}
