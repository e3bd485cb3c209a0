/*
 * Spawns a group of rats once the character comes within spawnRange and checks activateRange on
 * every frame. Each rat is given the two travel ranges and reports its death through RatDied. When
 * the last rat is gone, the wave plays a completion clip, destroys the colliders under this object
 * and removes this component, which also ends the distance loop in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable]
public class RatTravelRange {
    public Transform startPos;
    public Transform endPos;
}

public class RatWave : MonoBehaviour {
    public RatTravelRange rangeA = new RatTravelRange();
    public RatTravelRange rangeB = new RatTravelRange();
    public FixedCamPoint camPoint;
    public GameObject ratPrefab;    
    public int ratsToSpawn = 3;
    public float spawnRange = 25f;
    public float activateRange = 20f;
    public float spawnZOffset = 0.3f;
    private List<Rat> rats = new List<Rat>();

    private bool spawned = false;
    private bool ratsActive = false;
    private ManagedClip waveCompleted;
    private Char c;
    private Collider[] colliders;

    protected IEnumerator Start() {
        // Colliders are collected before the wait so that WaveCompleted can destroy them later.
        colliders = GetComponentsInChildren<Collider>();

        yield return LevelInitialization.WaitUntilReady();
        
        c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();

        waveCompleted = ManagedAudio.GetClip("waveCompleted");

        while (true) {
            // Squared distance is compared with squared ranges, so no square root is needed.
            float distSqr = (c.control.position - transform.position).sqrMagnitude;

            if (!spawned && distSqr < spawnRange * spawnRange) {
                SpawnRats();
            }

            if (!ratsActive && distSqr < activateRange * activateRange) {
                SetRatsActive(true);
            }
            else if (ratsActive && distSqr > activateRange * activateRange && c.player.alive) {
                SetRatsActive(false);
            }
            yield return null;
        }
    }

    private void SpawnRats() {
        // Centers the rats around z = 0. For example, 3 rats with spawnZOffset 0.3 give startZ =
        // -0.3 and offsets of -0.3, 0 and 0.3.
        float startZ = -0.5f * (spawnZOffset * (ratsToSpawn-1));
        for (int i = 0; i < ratsToSpawn; i++) {
            GameObject go = (GameObject)Instantiate(ratPrefab, Vector3.zero, Quaternion.identity);
            Rat rat = go.GetComponent<Rat>();

            Vector3 spawnPoint = new Vector3(0f, 0f, startZ + (i * spawnZOffset));

            // Even-indexed rats get rangeA as their first range and odd-indexed rats get rangeB,
            // so the order alternates from rat to rat.
            if (i % 2 == 0)
                rat.SetPositions(rangeA, rangeB, spawnPoint);
            else
                rat.SetPositions(rangeB, rangeA, spawnPoint);
            rat.wave = this;
            rats.Add(rat);
        }

        spawned = true;
    }

    private void SetRatsActive(bool active) {
    }

    public void RatDied(Rat rat) {
        rats.Remove(rat);
        // Completion fires once the last rat in the list has been removed.
        if (rats.Count <= 0) {
            WaveCompleted();
        }
    }

    private void WaveCompleted() {
        waveCompleted.PlayOnce();
        
        foreach(Collider c in colliders)
            Destroy(c);

        Destroy(this);
    }

    void OnDrawGizmos() {
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(rangeA.startPos.position, .2f);
        Gizmos.DrawSphere(rangeA.endPos.position, .2f);

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(rangeB.startPos.position, .2f);
        Gizmos.DrawSphere(rangeB.endPos.position, .2f);
    }

}
