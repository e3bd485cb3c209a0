using UnityEngine;

/// <summary>
/// Prefabs the character spawns: thrown shurikens and special move effects
/// </summary>
public class Projectiles : MonoBehaviour {
  public GameObject prefab_Shuriken;
  public GameObject groundPunchEffect;
  public GameObject invisibilityEffect;
}
