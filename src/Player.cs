using UnityEngine;
using System.Collections;

/// <summary>
/// Holds the player's life cycle (alive, dying through a timed drop, death and respawn) and applies
/// incoming damage, blocking and post-spawn invulnerability. It reaches movement, camera, weapons
/// and controls through the shared Char found in Awake.
/// </summary>
public class Player : MonoBehaviour {
	public GameObject shockEffect;
	Char c;
	Weapon activeWeapon;
	Vector3 startPoint;
	Transform respawnPoint;
	ManagedClip respawnSound;
	ManagedClip shockHitSound;
	/// <summary>
	/// Set by Respawn to a 0.2 second Timer; DropDead refuses to start while it still evaluates
	/// true, so a drop cannot begin right after respawning.
	/// </summary>
	Timer deathTimer;
	
	/// <summary>
	/// Seconds of invulnerability granted in Start and after every Respawn.
	/// </summary>
	float invunerableTime = 2;
	
	public string deathSound = "jump_mike";
	public bool alive{ get; private set; }
	public bool dying{ get; private set; }
	public bool blocking{ get; private set; }
	/// <summary>
	/// Setting true marks the player dead without running Die, so Respawn will proceed; setting
	/// false has no effect.
	/// </summary>
	public bool cantDie{ set { if (value) alive = false; } }
	public Char character{ get { return c; } }
	public bool invunerable{ get; private set; }
	
	void OnDrawGizmos(){
		if (respawnPoint != null){
			Gizmos.color = Color.blue;
			Gizmos.DrawCube(respawnPoint.position, new Vector3(1.6f, 1.6f, 1.6f));
		}
	}
	
	void Awake(){
		alive = true;
		// Needs an object tagged Char with a Char component, since every other method goes through
		// c.
		c = GameObject.FindGameObjectWithTag("Char").GetComponent("Char") as Char;
	}
	
	// Use this for initialization
	void Start () {
		shockHitSound = ManagedAudio.GetClip("shock_hit");
		respawnSound = ManagedAudio.GetClip("respawn");
		respawnSound.PlayOnce();
		
		// Fallback spawn position for Respawn when SetRespawnPoint was never called while alive.
		startPoint = c.control.position;
		c.camDirector.playCam.HardSetPos(c.control.position);
		
		StartCoroutine(Invunerable());
	}
	
	public void DropDead(float dropTime){
		// Ignored when already dead, already dropping, or inside the post-respawn deathTimer
		// window, so drops never stack.
		if (alive && !dying && !deathTimer) StartCoroutine(_dropDead(dropTime));
	}
	
	IEnumerator _dropDead(float dropTime){
		dying = true;
		c.controls.DisallowControls();
		Timer t = new Timer(dropTime);
		while (t) yield return null;
		// Controls come back just before Die, which disables them again because alive is still
		// true at that point.
		c.controls.AllowControls();
		Die();
		dying = false;
	}
	
	public void StartBlock(){
		// A block only starts while grounded, not crouching and not using the active weapon.
		if (!blocking && c.groundControl.isGrounded && !c.weaponControl.activeWeapon.active && !c.groundControl.isCrouching) blocking = true;
	}
	
	public void StopBlock(){
		blocking = false;
	}
	
	public void DoDamage(Damage damage){
		if (Game.state != Game.State.Playing) return;
		
		Damage d = damage.copy;
		
		// Invulnerability zeroes the amount before the block check, so a blocked hit still plays
		// its sound and counts as a block but deals nothing.
		if (invunerable) d.amount = 0;
		if (blocking && damage.blockable){
			ManagedAudio.GetClip("block_hit_" + Random.Range(1, 4)).PlayOnce(c.control.position);
			// A blockable 10-point hit while blocking costs 2 health, and its knockback force
			// shrinks by the same factor.
			d.amount *= 0.2f;
			d.force *= 0.2f;
			
			Scoring.instance.AddBlock();
		} else if (d.amount > 0) {
			c.charAnim.Hurt();
			Scoring.instance.AddHit();
		}
		
		// Clamped to 0..max, so 5 health taking 8 damage ends at 0 and triggers Die.
		GameInfo.playerHealth = Mathf.Clamp(GameInfo.playerHealth - d.amount, 0, GameInfo.playerMaxHealth);
		if (d.amount > 0) c.flash.BeginFlash(0.1f);
		if (GameInfo.playerHealth <= 0) Die();
		HUD.instance.UpdateHealth(GameInfo.playerHealth);
		
		if (d.interupt) c.weaponControl.Interupt();
		if (!c.control.swingControl && c.groundControl.isCrouching) c.groundControl.InteruptCrouch();
		
		if (d.sender){
			
			// Knockback is skipped only while the active weapon is in use and disallows push back;
			// the x force is mirrored so the player is pushed away from the sender's side.
			if (!c.weaponControl.activeWeapon.active || !c.weaponControl.activeWeapon.allowPushBack)
				c.groundControl.velocity = new Vector3(d.sender.transform.position.x < c.control.position.x ? d.force.x : -d.force.x, d.force.y, 0.0f);
		}
		
		if (d.type == Damage.Type.Electric){
			shockHitSound.PlayOnce();
			StartCoroutine(PlayEffect(shockEffect, 0.3f));
		}
	}
	
	IEnumerator PlayEffect(GameObject prefab, float t){
		GameObject effect = Instantiate(prefab, c.control.position, Quaternion.identity) as GameObject;
		// Parented to the graphics so it follows the player; after t seconds only emission stops,
		// and the object is left in place.
		effect.transform.parent = c.charGfx.transform;
		
		Timer timer = new Timer(t);
		while (timer) yield return null;
		(effect.GetComponent("ParticleEmitter") as ParticleEmitter).emit = false;
	}
	
	void Die(){ 
		if (!alive) return;
		
		ManagedAudio.GetClip(deathSound).PlayOnce();
		
		c.camDirector.zoomControl.SetZoom(-2, 10);
		alive = false;
		c.controls.DisallowControls();

		if (c.weaponControl.activeWeapon.active) c.weaponControl.activeWeapon.StopUse();
		c.specialMoves.InteruptSpecialMoves();
		
		Game.Die();
	}
	
	public void SetRespawnPoint(Transform point){
		if (alive) respawnPoint = point;
	}
	
	public void Respawn(){
		// Respawn only runs after death, so a living player cannot be teleported by it.
		if (alive) return;
		
		respawnSound.PlayOnce();
		
		c.camDirector.UnfreezeCam();
		
		transform.parent = null;
		
		Vector3 spawnPoint;
		if (respawnPoint == null) spawnPoint = startPoint;
		else spawnPoint = respawnPoint.position;
		
		if (c.control.swingControl) c.control.ToGroundControl();
		if (c.groundControl.isSticking) c.groundControl.StopSticking();
		c.control.direction = Vector3.right;
		c.control.position = spawnPoint;
		c.groundControl.SetConstrainAxis(ConstrainAxis.none);
		c.camDirector.zoomControl.SetZoom(0, 0.5f);
		c.weaponControl.SwitchWeapon(0, true);
		
		GameInfo.playerHealth = GameInfo.playerMaxHealth;
		
		c.renderer.enabled = true;
		c.groundControl.ResetSpeed();
		alive = true;
		deathTimer = new Timer(0.2f);
		
		c.controls.AllowControls();
		
		HUD.instance.UpdateHealth(GameInfo.playerHealth);
		c.camDirector.playCam.HardSetPos(spawnPoint);
		
		StartCoroutine(Invunerable());
	}
	
	IEnumerator Invunerable(){
		invunerable = true;
		c.controls.CantBeAttacked();
		Timer t = new Timer(invunerableTime);
		int count = 0;
		// Toggles visibility every 0.07 seconds (odd counts hide, even counts show) for
		// invunerableTime, then always ends visible.
		while(t){
			yield return new WaitForSeconds(0.07f);
			count ++;
			if (count % 2 == 0) SetRenderersState(true);
			else SetRenderersState(false);
		}
		SetRenderersState(true);
		invunerable = false;
		c.controls.CanBeAttacked();
	}
	public void AddHealth(float amount){
		GameInfo.playerHealth = Mathf.Clamp(GameInfo.playerHealth + amount, 0, GameInfo.playerMaxHealth);
		HUD.instance.UpdateHealth(GameInfo.playerHealth);
	}
	
	void SetRenderersState(bool state){
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers){
			r.enabled = state;
		}
	}
}
