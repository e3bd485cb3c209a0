/*
 * A MeleeObj subclass that passes each hit on to its master weapon. For Enemy targets it calls
 * HitEnemy and plays the hit sound if the enemy can take damage. For Player targets it calls
 * HitPlayer and plays the sound unless the player is blocking. Each accepted target then gets a
 * hit effect at the nearest hitEffectPos transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeleeCollider : MeleeObj {
  public enum Target { Enemy, Player }
  public Target target;
  public CloseRangeWeapon master { get; set; }
  Player player;

  /// <summary>
  /// A target rejected by tag, component or master check is skipped with continue, which also skips
  /// HitEffect. The break only leaves the switch, so HitEffect runs for every accepted target.
  /// </summary>
  protected override void Hit(List<GameObject> targets) {
    foreach (GameObject t in targets) {
      switch(target) {
      case Target.Enemy:
        if (t == null || t.tag != "Enemy" || master == null)
          continue;

        Enemy enemy = t.GetComponent<Enemy>();
        if (!enemy)
          continue;

        master.HitEnemy(enemy, transform.position);

        if (enemy.canReceiveDamage) 
          PlayHitSound();
        break;
      case Target.Player:
        if (t.tag != "Character" || master == null)
          continue;

        // The player is looked up by the "Char" tag on first use and then cached.
        if (!player)
          player = GameObject.FindGameObjectWithTag("Char").GetComponent<Player>();

        master.HitPlayer();

        if (!player.blocking)
          PlayHitSound();
        break;
      }

      HitEffect(t);
    }
  }

  /// <summary>
  /// Picks the hitEffectPos transform closest to the target and spawns the effect 0.5 units from it
  /// toward the main camera. The effect is rotated +90 about z when the target is to the right of
  /// this collider and -90 otherwise.
  /// </summary>
  void HitEffect(GameObject target) {
    if (hitEffect == null)
      return;

    Transform pos = null;
    foreach (Transform t in hitEffectPos) {
      if (pos == null)
        pos = t;
      else if (Vector3.Distance(t.position, target.transform.position) < Vector3.Distance(pos.position, target.transform.position))
        pos = t;
    }

    Vector3 camDir = (Camera.main.transform.position - pos.position).normalized;
    GameObject.Instantiate(hitEffect, pos.position + camDir * 0.5f, 
      target.transform.position.x > transform.position.x ? 
      Quaternion.Euler(0, 0, 90) : Quaternion.Euler(0, 0, -90));
  }
}
