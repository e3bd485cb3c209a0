/*
 * Hit callbacks: on an Enemy with a Vector3 position, or on the player.
 */
using UnityEngine;

public interface CloseRangeWeapon
{
    void HitEnemy(Enemy target, Vector3 collTarget);
    void HitPlayer();
}
