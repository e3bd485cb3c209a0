/*
 * Base class for enemies that take damage. Health starts at startHealth, is clamped to the range
 * 0..maxHealth on every change, and is reported through healthUpdate. At zero health the kill and
 * points are scored, and Destroy marks the enemy dead, runs the subclass's Dispose coroutine and
 * then removes the GameObject.
 */
using UnityEngine;
using System.Collections;

public abstract class Enemy : MonoBehaviour {
	
	public delegate void 	UpdateHealth(float health, float maxHealth);
	
	[HideInInspector]
	public bool		dead;
	public float startHealth = 25;
	public float maxHealth = 25;
	public uint		pointsForKill = 50;
	public float	health {get; private set;}

	public UpdateHealth	healthUpdate;

	public virtual bool canReceiveDamage {
		get {return true;}
	}

	void Start() {
		health = startHealth;
		Init();
	}
	
	protected virtual void Init() {
	}
	
	public virtual void DoDamage(Damage damage) {
		health = Mathf.Clamp(health - damage.amount, 0, maxHealth);
		if (health <= 0) {
			Scoring.instance.AddKill();
			Scoring.instance.AddScore(pointsForKill);
			Destroy();
		}
		if (healthUpdate != null) {
			healthUpdate(health, maxHealth);
		}
	}	

	public virtual void AddHealth(float amount) {
		health = Mathf.Clamp (health + amount, 0, maxHealth);
		if (healthUpdate != null) {
			healthUpdate(health, maxHealth);
		}
	}

	public virtual void Destroy() {
		dead = true;
		Coroutines.Run(Die(this));
	}

	private IEnumerator Die(Enemy instance) {
		yield return Coroutines.Run(Dispose());
		// Unity's null check skips destroying an object that was already destroyed during Dispose.
		if (instance != null) {
			Destroy(instance.gameObject);
		}
	}

	protected virtual IEnumerator Dispose() {
		yield return null;
	}
}
