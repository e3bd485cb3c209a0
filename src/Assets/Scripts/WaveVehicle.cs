/*
 * A walkable vehicle that keeps the Wave found on itself or its children.
 */
using UnityEngine;

public class WaveVehicle : WalkableVehicle
{
  public Wave wave { get; private set; }

  protected void Awake()
  {
    base.Awake();
    wave = GetComponentInChildren<Wave>();
  }
}
