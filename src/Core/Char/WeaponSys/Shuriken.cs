/*
 * Moves by a fixed velocity each frame until its timer runs out, then destroys itself. On hitting
 * a non-trigger collider, it ignores its own side, damages the Enemy or Player found above that
 * collider with a copy of damage, and is destroyed. A shuriken with no owner counts as thrown by
 * the player.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A thrown shuriken; flies straight and damages the first opponent of its owner it hits
/// </summary>
public class Shuriken : MonoBehaviour {
  public float speed = 15;
  public float lifeTime = 2;
  public Damage damage = new Damage(5, new Vector3(2, 0, 0), true, true, Damage.Type.Other);

  GameObject owner;
  bool thrownByEnemy;
  Vector3 velocity;
  Timer life;

  public void Launch(Vector3 pos, Vector3 dir, Vector3 initVelo, GameObject owner) {
    this.owner = owner;
    thrownByEnemy = owner != null && owner.GetComponent<Enemy>() != null;
    transform.position = pos;
    velocity = dir.normalized * speed + initVelo;
    life = new Timer(lifeTime);
  }

  public void LaunchAt(Vector3 pos, Vector3 dir, Vector3 initVelo, GameObject owner, Vector3 target) {
    Vector3 toTarget = target - pos;
    // Aims at the target only if it lies in front of dir; if the target is behind, dir is used
    // unchanged.
    Launch(pos, Vector3.Dot(toTarget, dir) > 0 ? toTarget : dir, initVelo, owner);
  }

  void Update() {
    if (life == null)
      return;
    if (!life) {
      Destroy(gameObject);
      return;
    }
    transform.position += velocity * Time.deltaTime;
  }

  void OnTriggerEnter(Collider other) {
    if (life == null || other.isTrigger)
      return;

    Enemy enemy = Utils.GetComponentInParents<Enemy>(other.transform);
    Player player = Utils.GetComponentInParents<Player>(other.transform);
    if ((enemy != null && thrownByEnemy) || (player != null && !thrownByEnemy))
      return;

    Damage d = damage.copy;
    d.sender = owner;
    if (enemy != null)
      enemy.DoDamage(d);
    else if (player != null)
      player.DoDamage(d);

    // Clearing life makes any further trigger calls return early before the destroy takes effect,
    // so one shuriken deals damage only once.
    life = null;
    Destroy(gameObject);
  }
}
