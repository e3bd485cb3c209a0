/*
 * Per-lane settings for oncoming traffic: lane z offset, initial car count range, spawn delay
 * range and speed.
 */
using UnityEngine;

[System.Serializable]
public class OpposingLane {
    public float offsetZ = -1f;
	public int initMinCars = 1;
	public int initMaxCars = 1;
	public float minSpawnDelay = 0.5f;
	public float maxSpawnDelay = 2f;
	public float speed = 30f;
}
