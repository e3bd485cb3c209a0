/*
 * Runs a boss fight. Spokesperson goons stay disabled until something enters this trigger, then
 * they are released together with the player's controls, and after timeToFirstWave the sub-waves
 * spawn goons one by one. Every goon's death event lowers a single counter covering all
 * spokespersons and wave goons. When the counter reaches zero, a completion clip plays and victory
 * is forced a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SubWave {
	public Transform pointA;
	public Transform pointB;
	public Transform spawnPoint;
	public GameObject meleeEnemy;
	public GameObject shurikenEnemy;
	public int numberMelee;
	public int numberShuriken;
	public float timeBetweenGoons = 1f;
	public float timeUntilNextWave = 6f;
}

public class SubsiderBossBattle : MonoBehaviour {

	public GameObject[] spokespersons;

	public Transform spokespersonPointA;
	public Transform spokespersonPointB;
	public Transform spokespersonsAttentionPoint;

	public float timeAfterFirstTrigger = .5f;
	public float timeToFirstWave = 2f;

	public List<SubWave> subWaves = new List<SubWave>();

	public float spawnRange = 8f;

	private Char c;
	private bool triggered = false;
	private int totalMiscreants = 0;
	private ManagedClip waveCompleted;

	void Awake() {
		// Each spokesperson is given points A and B and subscribed to GoonDied, but stays disabled
		// and denied control until the fight is triggered.
		foreach (GameObject go in spokespersons) {
			Goon goon = go.GetComponent<Goon>();
			goon.transA = spokespersonPointA;
			goon.transB = spokespersonPointB;
			goon.deathEvent += GoonDied;
			goon.allowControl = false;
			goon.enabled = false;
		}
	}

	protected IEnumerator Start() {

		yield return LevelInitialization.WaitUntilReady();

		c = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
		
		waveCompleted = ManagedAudio.GetClip("waveCompleted");

		foreach(GameObject go in spokespersons) {
			// Turns each spokesperson to face the attention point in the horizontal plane.
			go.transform.forward = Utils.FlattenY(spokespersonsAttentionPoint.position - go.transform.position).normalized;			
		}

		while (!triggered) {
			yield return null;
		}

		// For example, 2 spokespersons plus waves of 3 melee and 1 shuriken, and 2 melee and 2
		// shuriken, give a count of 10.
		totalMiscreants += spokespersons.Length;

		foreach (SubWave sw in subWaves) {
			totalMiscreants += sw.numberMelee;
			totalMiscreants += sw.numberShuriken;
		}

		yield return new WaitForSeconds(1f);

		c.player.character.controls.AllowControls();

		foreach (GameObject go in spokespersons) {
			Goon goon = go.GetComponent<Goon>();
		    goon.enabled = true;
		    goon.Restart();
		    goon.allowControl = true;
		}

		yield return new WaitForSeconds(timeToFirstWave);
		StartBattle();
	}

	void OnTriggerEnter(Collider other) {
	    // Any collider entering sets the flag, and nothing clears it again.
	    triggered = true;
	}

	void StartBattle() {
		StartCoroutine("StartSpawnSequence");
	}


	IEnumerator StartSpawnSequence() {

		for (int i = 0; i < subWaves.Count; i ++) {
			SubWave subwave = subWaves[i];

			// Within a wave, melee goons spawn first and shuriken goons after them, each spawn
			// followed by timeBetweenGoons. Then timeUntilNextWave passes. With 4 goons spaced 1 s
			// apart and a 6 s gap, the next wave starts 10 s after the first spawn.
			for (int j = 0 ; j < subwave.numberMelee; j++) {
				InstantiateGoon(subwave.meleeEnemy, subwave);
				yield return new WaitForSeconds(subwave.timeBetweenGoons);
			}

			for (int j = 0 ; j < subwave.numberShuriken; j++) {
				InstantiateGoon(subwave.shurikenEnemy, subwave);
				yield return new WaitForSeconds(subwave.timeBetweenGoons);
			}

			yield return new WaitForSeconds(subwave.timeUntilNextWave);
		}
	}

	void GoonDied (Goon goon) {
		totalMiscreants--;

		if (totalMiscreants == 0) 
			StartCoroutine(FinishFight());
	}

	IEnumerator FinishFight () {
		waveCompleted.PlayOnce();
		yield return new WaitForSeconds(1f);
		Game.ForceVictory();
	}

	Goon InstantiateGoon (GameObject prefab, SubWave subwave) {
		GameObject go = (GameObject)Instantiate(prefab, subwave.spawnPoint.position, Quaternion.identity);
		Goon goon = go.GetComponent<Goon>();
		// Spawned goons are parented under this object and subscribed to GoonDied so that they
		// count toward the total.
		goon.transform.parent = transform;
		goon.transA = subwave.pointA;
		goon.transB = subwave.pointB;
		goon.deathEvent += GoonDied;
		return goon;
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(spokespersonPointA.position, .3f);
		Gizmos.DrawSphere(spokespersonPointB.position, .3f);

		foreach (SubWave sw in subWaves) {
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(sw.pointA.position, .3f);
			Gizmos.DrawSphere(sw.pointB.position, .3f);
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(sw.spawnPoint.position, .3f);
		}
	}
}
