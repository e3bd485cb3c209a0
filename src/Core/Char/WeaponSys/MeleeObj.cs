/*
 * While lethal, every object that enters or stays in the trigger is passed to Hit once, skipping
 * the owner and anything parented under it; Activate clears that record so the same targets can be
 * hit again. Subclasses supply Hit and can call PlayHitSound, whose clip is looked up by name in
 * Start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Trigger that hits what it touches while lethal, each target once per Activate()
/// </summary>
public class MeleeObj : MonoBehaviour {
  public GameObject hitEffect;
  public Transform[] hitEffectPos;
  public string hitSoundName;
  protected ManagedClip hitSound;

  public GameObject owner { get; set; }
  public bool lethal { get; set; }

  List<GameObject> alreadyHit = new List<GameObject>();

  void Start() {
    if (hitEffectPos == null || hitEffectPos.Length == 0)
      hitEffectPos = new Transform[] { transform };
    if (!string.IsNullOrEmpty(hitSoundName))
      hitSound = ManagedAudio.GetClip(hitSoundName);
  }

  public void Activate() {
    alreadyHit.Clear();
  }

  void OnTriggerEnter(Collider other) {
    Touch(other.gameObject);
  }

  void OnTriggerStay(Collider other) {
    Touch(other.gameObject);
  }

  void Touch(GameObject target) {
    if (!lethal || alreadyHit.Contains(target) || IsOwner(target.transform))
      return;
    alreadyHit.Add(target);
    Hit(new List<GameObject> { target });
  }

  bool IsOwner(Transform t) {
    // Walks up from the touched transform, so a collider on a child of the owner also counts as
    // the owner.
    for (; owner != null && t != null; t = t.parent)
      if (t.gameObject == owner)
        return true;
    return false;
  }

  protected virtual void Hit(List<GameObject> targets) { }

  protected void PlayHitSound() {
    if (hitSound != null)
      hitSound.PlayOnce(transform.position);
  }
}
