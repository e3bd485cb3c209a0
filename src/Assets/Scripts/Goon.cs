/*
 * Runs one enemy's AI: it patrols between the x positions of transA and transB, watches for the
 * player, closes to a weapon's preferred distance, attacks, blocks and takes hits. The private
 * state field decides which coroutines run: Wander and DetectPlayer while wandering, Seek while
 * seeking, and Loop every frame in both states to attack, block, notice standing still and remove
 * the goon after a fall. Nothing moves until Init runs, either through the base class or through
 * Restart; Init starts the wandering state and Loop. GoonWeaponControl writes targetDist, which
 * Seek then holds. On death, Destroy hands the visible model to a new object with a GoonDeath
 * component.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Goon : Enemy
{
	/// <summary>
	/// None is the state before Init; SetState ignores a request for the current state, so Restart
	/// sets None first to make the next Wandering request start its coroutines again.
	/// </summary>
	public enum State
	{
		None,
		Wandering,
		Seeking
	}
	
	public delegate void GoonDeathEvent (Goon goon);
	/// <summary>
	/// Rhymer and TwoTon count as bosses. TwoTon takes no knockback and gains health each time it
	/// blocks. Rhymer is never sent back to wandering for standing still and gets a different
	/// shuriken weapon.
	/// </summary>
	public enum Model
	{
		FemaleGoon,
		MaleGoon,
		Rhymer,
		TwoTonGoon,
		TwoTon,
		Subsider
	}
	
	public GameObject prefab_Shuriken; // for shuriken prefab
	public Transform leftHand; // for left hand
	public Transform rightHand; // for right hand
	public MeleeCollider leftHandCollider;
	public MeleeCollider rightHandCollider;
	public MeleeCollider leftFootCollider;
	public MeleeCollider rightFootCollider;
	public GameObject shurikenGfx;
	/// <summary>
	/// GoonWeaponControl.Attack leaves shurikens out when this is zero or less.
	/// </summary>
	public int throwShurikens = 1;
	public bool useBlock = true;
	public bool useFists = true;
	public Model modelType;
	
	/// <summary>
	/// transA and transB are the patrol endpoints; InsideRange treats transA as the left end and
	/// transB as the right end by x.
	/// </summary>
	[HideInInspector]
	public Transform transA;
	[HideInInspector]
	public Transform transB;
	/// <summary>
	/// When set, Loop destroys the goon once its height differs from its Awake height by more than
	/// 3 units.
	/// </summary>
	public bool killWhenTooLow = true;
	public float wanderSpeed = 13;
	public float seekSpeed = 20;
	public float detectRangeFacing = 5;
	public float detectRange = 3.5f;
	public float seekRange = 10;
	/// <summary>
	/// Read as a percentage: Loop attacks with a roll of Random.Range(0, (int)(100 / blockChance))
	/// == 0, so 5 gives a 1 in 20 chance on each eligible frame.
	/// </summary>
	public float blockChance = 5;
	/// <summary>
	/// Inside this distance Seek backs away from the nearest facing ally; inside it plus 0.5 Seek
	/// only waits.
	/// </summary>
	private float distToOtherGoons = 1.2f;
	public Shader deathShader;
	
	private HitFlash flash;
	/// <summary>
	/// Fraction from transA to transB that the wanderTarget getter interpolates by.
	/// </summary>
	private float wanderIndex = 0;
	private State state = State.None;
	[HideInInspector]
	public float targetDist = .5f;
	
	private Goon closestGoon;
	/// <summary>
	/// Invoked from Destroy with this goon as the argument.
	/// </summary>
	public GoonDeathEvent deathEvent;
	[HideInInspector]
	public Wave wave;
	[HideInInspector]
	public int id;
	
	// Use this for initialization
	protected void Awake ()
	{
		// Caches the components the other methods use. gfx is the object holding the Animation,
		// and Destroy moves it elsewhere. startHeight is taken here, so the fall check compares
		// against the spawn height.
		anim = GetComponentInChildren<Animation>();
		walker = GetComponent<EnemyWalker>();
		animControl = GetComponent<GoonAnim>();
		weaponControl = GetComponent<GoonWeaponControl>();
		flash = GetComponent<HitFlash>();
		animProperties = GetComponent<AnimationProperties>();
		gfx = anim.gameObject;
		
		startHeight = transform.position.y;
		allowControl = true;
	}
	
	public bool boss{
		get{ return modelType == Model.Rhymer || modelType == Model.TwoTon; }
	}
	
	// misc
	private float startHeight;
	public Animation anim { get; private set; }
	public AnimationProperties animProperties { get; private set; }
	public EnemyWalker walker { get; private set; }
	public GoonAnim animControl { get; private set; }
	public GoonWeaponControl weaponControl { get; private set; }
	public Char player { get; private set; }
	/// <summary>
	/// Set when Loop drops a seeking goon back to wandering; after that, DetectPlayer needs the
	/// player to be running or close, and in the same lane, before it seeks again.
	/// </summary>
	private bool idle = false;
	public GameObject gfx { get; private set; }
	public GameObject healthBar { get; private set; }
	
	
	// blocking
	private bool keepBlocking = false;
	private ManagedClip blockHit1;
	private ManagedClip blockHit2;
	/// <summary>
	/// Tested as a bool: Loop starts a new block only when this tests false, which gives a 2 to 5
	/// second gap between blocks.
	/// </summary>
	private Timer blockCoolDown;
	/// <summary>
	/// Reports no damage while the block is up.
	/// </summary>
	public override bool canReceiveDamage {
		get { return !blocking; }
	}
	
	public bool allowControl { get; set; }
	public bool blocking { get; set; }
	
	
	public void Restart(){
		// anim is null before Awake, so there is nothing to reset yet.
		if(anim == null)
			return;
		
		StopAllCoroutines();
		anim.Stop();
		animControl.Restart();
		weaponControl.Restart();
		walker.Restart();
		
		state = State.None;
		// Setting the target to zero puts wanderIndex wherever x = 0 falls between the endpoints;
		// Init then picks a random index anyway.
		wanderTarget = Vector3.zero;
		Init ();
	}
	
	protected override void Init ()
	{
		// The player is found by the "Char" tag on every Init.
		player = GameObject.FindGameObjectWithTag("Char").GetComponent<Char>();
		healthBar = Utils.Find(gameObject, "HealthBar");
		// Removing the handler first keeps a repeated Init from subscribing it twice.
		healthUpdate -= UpdateHealthBar;
		if(healthBar != null)
			healthUpdate += UpdateHealthBar;
		
		blockHit1 = ManagedAudio.GetClip("block_hit_1");
		blockHit2 = ManagedAudio.GetClip("block_hit_2");
		
		SetWanderTarget();
		// State was reset to None, so this is a real change and starts Wander and DetectPlayer.
		SetState(State.Wandering);
		
		StartCoroutine(Loop());
	}
	
	void UpdateHealthBar(float health, float maxHealht){
		// The shader cutoff follows the health fraction; for example 30 of 100 health gives 0.3.
		healthBar.renderer.material.SetFloat("_AlphaCut", health / maxHealth);
	}
	
	// behavior
	public override void DoDamage(Damage damage)
	{
		// The copy lets the scaling below change the damage without touching the caller's object.
		if(dead || !player.player.alive)
			return;
		
		bool thrown = false;
		damage = damage.copy;
		
		// A close-range hit in the player's throw mode can't be blocked, always interrupts, and
		// later launches the goon toward the camera instead of knocking it back. Bosses are
		// exempt.
		if(player.specialMoves.throwModeActive && 
			player.weaponControl.activeWeapon.weaponType == WeaponType.CloseRange && !boss){
			thrown = true;
			damage.blockable = false;
			damage.interupt = true;
		}
		
		// A blocked hit plays one of two sounds at random and skips the hurt animation. Normal
		// goons keep 30% of the damage and half the force, while bosses keep 10% and 0.1%; for
		// example, 20 damage becomes 6 or 2.
		if(blocking && damage.blockable){
			if(UnityEngine.Random.Range(0,2) == 0)
				blockHit1.PlayOnce();
			else
				blockHit2.PlayOnce();
			
			if(!boss){
				damage.force *= .5f;
				damage.amount *= .3f;
			}else{
				damage.force *= .001f;
				damage.amount *= .1f;
			}
		}else{
			// Damage animation
			animControl.Hurt();
		}
		
		// Runs after the block scaling, so TwoTon takes no push and no interrupt whether or not it
		// blocked.
		if(modelType == Model.TwoTon){
			damage.force *= 0;
			damage.interupt = false;
		}
		
		// Force
		if(!thrown){
			// The x force is flipped by the player's side so the push always points away from the
			// player; z is dropped.
			walker.Force(new Vector3(
				player.control.position.x < transform.position.x ? 
					damage.force.x : 
					-damage.force.x,
				damage.force.y,
				0));
		}else{
			walker.FlyTowardCam();
		}
		
		if(damage.interupt)
			weaponControl.Interupt();
		
		// do damage
		base.DoDamage(damage);
		flash.BeginFlash(0.1f);
		// Any hit that gets this far makes the goon seek, which also triggers its wave.
		SetState(State.Seeking);
	}
	
	public void SetState(State _state){
		if(state != _state){
			state = _state;
			// Wander and Seek are started by name so that StopCoroutine by name can end them.
			// DetectPlayer ends by itself once the state leaves Wandering. Going back to wandering
			// puts the weapon away.
			switch(_state){
				case State.Wandering:
					StopCoroutine("Seek");
					StartCoroutine("Wander");
					StartCoroutine(DetectPlayer());
					weaponControl.SelectNoWeapon();
					
					break;
				
				case State.Seeking:
					if(wave != null) wave.TriggerWave();
					
					StopCoroutine("Wander");
					StartCoroutine("Seek");
					break;
			}
		}
	}
	
	private void Move(float xDir, float force){
		if(!player.player.alive){
			Debug.Log("player dead");
			return;
		}
		
		// Normalizing xDir times force makes the sign of force pick the direction: xDir 1 with
		// force -20 gives (-1, 0, 0), which means backing off.
		Vector3 dir = (new Vector3(xDir, 0, 0) * force).normalized;
		
		// check player Y distance
		if(Mathf.Abs(transform.position.y - player.control.position.y) > 1.5f || 
			Mathf.Abs(transform.position.z - player.control.position.z) > 1.5f ||
			blocking){
			walker.Stop();
			return;
		}else if(InsideRange(transform.position, dir)){
			walker.Move(xDir, force);
		}else{
			walker.Stop();
		}
	}
	
	private IEnumerator Seek(){
		// Runs every fixed step while the player is within seekRange, alive and attackable. When
		// that ends, the goon waits 0.1 seconds and goes back to wandering.
		while(Vector3.Distance(player.control.position, transform.position) <= seekRange &&
			player.player.alive &&
			player.controls.canBeAttacked){
			
			walker.Face((player.control.position - transform.position).normalized.x);
			
			if(wave != null) closestGoon = wave.GetClosestFacingFriend(this);
				
			if(closestGoon != null){
				// Keeping space from allies comes before chasing: under 1.2 units the goon steps
				// away from the nearest ally, and under 1.7 it waits without approaching the
				// player.
				if(Vector3.Distance(closestGoon.transform.position, transform.position) < distToOtherGoons){
					Move((closestGoon.transform.position - transform.position).normalized.x, -seekSpeed);
					yield return new WaitForFixedUpdate();
					continue;
				}else if(Vector3.Distance(closestGoon.transform.position, transform.position) < distToOtherGoons + .5f){
					yield return new WaitForFixedUpdate();
					continue;
				}
			}
			float dist = Vector3.Distance(player.control.position, transform.position);
			// Inside the 0.1 tolerance no move is issued. With targetDist 0.5, a distance of 0.55
			// is left alone, 0.7 moves closer and 0.3 backs off.
			if(Mathf.Abs(targetDist - dist) < .1f){
				
			}else if(dist > targetDist){
				Move((player.control.position - transform.position).normalized.x, seekSpeed);
			}else if(dist < targetDist){
				Move((player.control.position - transform.position).normalized.x, -seekSpeed);
			}
			
			yield return new WaitForFixedUpdate();
		}
		yield return new WaitForSeconds(.1f);
		SetState(State.Wandering);
	}
	
	/// <summary>
	/// Editor aid: red marks the nearest ally, yellow marks the patrol endpoints and cyan marks the
	/// current wander target.
	/// </summary>
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.red;
		if(closestGoon != null)
			Gizmos.DrawSphere(closestGoon.transform.position, 0.1f);
		
		Gizmos.color = Color.yellow;
		if(transA != null)
			Gizmos.DrawSphere(FlattenY(transA.position), 0.1f);
		if(transB != null)
			Gizmos.DrawSphere(FlattenY(transB.position), 0.1f);
		
		Gizmos.color = Color.cyan;
		if(wanderTarget != Vector3.zero)
			Gizmos.DrawCube (wanderTarget, new Vector3(.2f,.2f,.2f));
	}
	
	
	/// <summary>
	/// Checks once per frame while wandering. Squared distances avoid a square root. Whether the
	/// player is ahead or behind depends on the sign of walker.dir.x.
	/// </summary>
	private IEnumerator DetectPlayer(){
		while(state == State.Wandering){
			yield return null;
			// determine dist
			float distSqr = (player.control.position - transform.position).sqrMagnitude;
			
			// LOOK AHEAD
			if(
				// player is in front
				(player.control.position.x < transform.position.x && 
				walker.dir.x < 0) 
				||
				(player.control.position.x > transform.position.x && 
				walker.dir.x > 0))
			{
				// player is in AHEAD detection range
				if(
					distSqr <= detectRangeFacing * detectRangeFacing &&
					player.player.alive &&
					player.controls.canBeAttacked){
					
					// && binds tighter than ||, so a goon that isn't idle seeks at once. An idle
					// goon also needs the player moving right faster than 0.2 or closer than 2
					// units (distSqr < 4), and in the same lane.
					if(!idle ||
						idle && //idle for some time
						(player.control.velocity.x > 0.2f || distSqr < 4) && //good condition to catch up
						Mathf.Abs(transform.position.y - player.control.position.y) < 1.5f && //Correct height
						Mathf.Abs(transform.position.z - player.control.position.z) < 1.5f){
						SetState(State.Seeking);
						if(wave != null) wave.TriggerWave();
					}
				}
					
			}else{ // LOOK BEHIND
				
				if(
					distSqr <= detectRangeFacing * detectRangeFacing &&
					player.player.alive &&
					player.controls.canBeAttacked){
					
					// The same idle gate applies behind the goon; continue waits for the next
					// frame without seeking.
					if(idle){
						if((player.control.velocity.x > 0.2f || //player is running
							distSqr < 4) && //player is too close
							Mathf.Abs(transform.position.y - player.control.position.y) < 1.5f && //Correct height
							Mathf.Abs(transform.position.z - player.control.position.z) < 1.5f)
							{}else continue;
					}
					SetState(State.Seeking);
					if(wave != null) wave.TriggerWave();
				}
			}
		}
	}
	
	private Vector3 wanderTarget{
		// The getter keeps the goon's own height, and returns zero if either endpoint is missing.
		// The setter inverts only x: with transA.x 0, transB.x 10 and x 4, wanderIndex becomes
		// 0.4, and an x outside the endpoints gives a value outside 0 to 1.
		get{
			if(transA == null || transB == null)
				return Vector3.zero;
			return Vector3.Lerp(FlattenY(transA.position), FlattenY(transB.position), wanderIndex);
		}
		set{
			wanderIndex = (value.x - transA.position.x) / (transB.position.x - transA.position.x);
		}
	}
	
	private IEnumerator Wander(){
		walker.Stop();
		while(state == State.Wandering){
			// A hit from a 1.5-unit ray at half height, against layer 15 in the direction of
			// travel, makes the goon pause for up to 1 second. It then heads for the far endpoint
			// on the other side.
			if(walker.dir.x > 0 && Physics.Raycast(new Ray(transform.position + Vector3.up * .5f, Vector3.right), 1.5f, 1<<15)){
				wanderTarget = transform.position;
				yield return new WaitForSeconds(UnityEngine.Random.Range(0f,1f));
				wanderTarget = FlattenY(transA.position);
			}else if(walker.dir.x < 0 && Physics.Raycast(new Ray(transform.position + Vector3.up * .5f, Vector3.left), 1.5f, 1<<15)){
				wanderTarget = transform.position;
				yield return new WaitForSeconds(UnityEngine.Random.Range(0f,1f));
				wanderTarget = FlattenY(transB.position);
			}else if(Vector3.Distance(transform.position, wanderTarget) <= 1){
				yield return new WaitForSeconds(UnityEngine.Random.Range(0f,3f));
				SetWanderTarget();
			}
			
			// make sure velocity isnt 0
			if(walker.velocity == Vector3.zero)
				SetWanderTarget();

			walker.Move((wanderTarget - transform.position).normalized.x, wanderSpeed);
			
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Uses the goon's own y so that interpolation and distances ignore the endpoints' heights.
	/// </summary>
	Vector3 FlattenY(Vector3 position){
		return new Vector3(position.x, transform.position.y, position.z);
	}
	
	/// <summary>
	/// Runs every frame for the life of the goon. The steps run in order: turn the health bar to
	/// face the camera, check for standing still, check the lane, record the position, check for a
	/// fall, extend a block, then attack.
	/// </summary>
	IEnumerator Loop(){
		while(true){
			
			if(healthBar != null)
				healthBar.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
				
			// Standing still means moving less than 0.2 units since the last frame with no weapon
			// in use. The threshold is rolled again every frame as a whole number from 2 to 5
			// seconds.
			if(state == State.Seeking && !weaponControl.active &&
				Vector3.Distance(lastPos, transform.position) < 0.2f && modelType != Model.Rhymer){
				idleTime += Time.deltaTime;
				if(idleTime >= UnityEngine.Random.Range(2,6)){
					SetState(State.Wandering);
					idle = true;
					idleTime = 0;
				}
			}else{
				idleTime = 0;
			}

			// A player who changes lane sends a goon that isn't attacking back to wandering, and
			// marks it idle.
			if(state == State.Seeking  && !weaponControl.active){
				if(Mathf.Abs(transform.position.y - player.control.position.y) > 1.5f || 
					Mathf.Abs(transform.position.z - player.control.position.z) > 1.5f){
					SetState(State.Wandering);
					idle = true;
				}
			}
			
			lastPos = transform.position;
			
			// destroy 
			if(transform.position.y < -100f || 
				(killWhenTooLow && Mathf.Abs(transform.position.y - startHeight) > 3)){
				Destroy();
			}
			
			// keep blocking
			if(state == State.Seeking && 
				player.player.alive &&
				player.controls.canBeAttacked &&
				blocking &&	
				isPlayerDangerous() &&
				player.weaponControl.activeWeapon != null && player.weaponControl.activeWeapon.weaponType == WeaponType.LongRange){
				
				keepBlocking = true;
			}
			
			// get in position and attack!
			if(state == State.Seeking && 
				player.player.alive && 
				player.controls.canBeAttacked &&
				!blocking){
				
				// attack when the goon is on my lane
				if(Mathf.Abs(transform.position.y - player.control.position.y) < 1.5f){
					if(Mathf.Abs(transform.position.z - player.control.position.z) < 1.5f){
						// Block?
						// if player is attacking, and hasnt attacked yet, and has the correct weapon, and is facing
						if(useBlock && isPlayerDangerous() && 
							!blockCoolDown &&
							UnityEngine.Random.Range(0, (int)(100/blockChance)) == 0
							// player is attacking
							){
							// The block lasts 0.5 to 1.5 seconds, and the whole-number cooldown is
							// 2 to 5 seconds.
							blockCoolDown = new Timer(UnityEngine.Random.Range(2, 6));
							Block(UnityEngine.Random.Range(0.5f, 1.5f));
						}
						
						// Attack is skipped while an earlier attack is still running, because it
						// sets and clears attacking itself.
						if(!weaponControl.attacking){
							weaponControl.Attack();
						}
					}
				}
			}
		
			yield return null;
		}
	}
	
	/// <summary>
	/// True only strictly between the endpoints' x values.
	/// </summary>
	public bool InsideRange(Vector3 point){
		return point.x > transA.position.x && point.x < transB.position.x;
	}
	
	/// <summary>
	/// Outside the segment, only a direction pointing back inward passes: left of transA with dir.x
	/// &gt; 0 is true, but with dir.x &lt; 0 or 0 it is false.
	/// </summary>
	public bool InsideRange(Vector3 point, Vector3 dir){
		bool a = point.x > transA.position.x || dir.x > 0;
		bool b = point.x < transB.position.x || dir.x < 0;
		return a && b;
	}
	
	/// <summary>
	/// Checks that the goon hasn't passed the endpoint on the same side as target.
	/// </summary>
	bool AllowWalkTo(Vector3 target){
		if(target.x < transform.position.x){
			return transform.position.x > transA.position.x;
		}else{
			return transform.position.x < transB.position.x;
		}
	}
	
	/// <summary>
	/// Position from the previous Loop frame, used to tell when the goon has stood still.
	/// </summary>
	Vector3 lastPos;
	private float idleTime = 0;
	
	/// <summary>
	/// Needs a player weapon that is in use. &amp;&amp; binds tighter than ||, so a long-range
	/// weapon counts at any distance, while a close-range one counts only within 1.5 units and when
	/// facing this goon.
	/// </summary>
	private bool isPlayerDangerous(){
		if(player.weaponControl.activeWeapon != null && player.weaponControl.activeWeapon.active){
			if(player.weaponControl.activeWeapon.weaponType == WeaponType.LongRange || 
				player.weaponControl.activeWeapon.weaponType == WeaponType.CloseRange &&
				Vector3.Distance(player.control.position, transform.position) < 1.5f &&
				player.control.isFacing(transform.position))
			{
				return true;
			}
		}
		return false;
	}
	
	private void SetWanderTarget(){
		wanderIndex = UnityEngine.Random.Range(0f, 1f);
	}
	
	private void Block(float blockTime){
		// Ignored while already blocking or in the air. A block cuts off the goon's own attack,
		// and TwoTon heals 5 each time.
		if(!blocking && walker.grounded){
			if(weaponControl.active)
				weaponControl.activeWeapon.Interupt();
			
			StartCoroutine(_Block(blockTime));
			if(modelType == Model.TwoTon)
				AddHealth(5);
		}
	}
	
	IEnumerator _Block(float time){
		blocking = true;
		// Clearing keepBlocking here stops an old request from extending the new block.
		// allowControl stays false until the block ends.
		keepBlocking = false;
		allowControl = false;
		
		Timer t = new Timer(time);
		while(t){
			// continue block
			if(keepBlocking){
				// Each extension replaces the timer, so the block ends 0.3 seconds after the last
				// request.
				t = new Timer(.3f);
				keepBlocking = false; 
			}
			yield return null;
		}
		
		// stop
		blocking = false;
		keepBlocking = false;
		allowControl = true;
	}
	
	// animation events
	public void DistributeAnimEvents(string to){
		// Expects "Weapon_message", where the first part names a Weapons member; for example
		// "Melee_hit" sends "hit" to Melee. Text after a second underscore is dropped, a string
		// with no underscore throws, and so does an unknown name.
		string[] split = to.Split(new char[]{'_'});
		string weapon = split[0];
		string event_message = split[1];
		weaponControl.SendMessageToWeapon((Weapons)Enum.Parse(typeof(Weapons), weapon), event_message);
	}
	
	public override void Destroy ()
	{
		// The base Destroy runs before the death event fires.
		base.Destroy ();
		
		if(deathEvent != null)
			deathEvent(this);
		
		// The new object takes this goon's pose and parent, and the model is moved under it. The
		// death animation and fade then play apart from this goon.
		GameObject o = new GameObject("Dead goon");
		GoonDeath death = o.AddComponent<GoonDeath>();
		death.anim_die = animControl.anim_die;
		death.shader = deathShader;
		o.transform.position = transform.position;
		o.transform.rotation = transform.rotation;
		o.transform.parent = transform.parent;
		
		gfx.transform.parent = o.transform;
	}
	
	protected override IEnumerator Dispose ()
	{
		// Stops the goon's coroutines and those of its components, then waits on the player's
		// flash interrupt.
		StopAllCoroutines();
		weaponControl.StopAllCoroutines();
		walker.StopAllCoroutines();
		animControl.StopAllCoroutines();
		yield return player.flash.InteruptFlash();
		yield return null;
	}
}
