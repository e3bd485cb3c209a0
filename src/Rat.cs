/*
 * Enemy rat that runs between two travel ranges, charging when the player is near and ahead. Init
 * places it at a random point of the start range, facing a random point of the end range, and
 * starts CheckForPlayer and CheckDead. Each charge lerps it to targetPosition, blending in an
 * attack animation when the player is very close. RatTeeth damages the player on its first lethal
 * contact. Dying kicks the rat away from the player, swaps in a fading ragdoll and reports to its
 * wave.
 */
using UnityEngine;
using System.Collections;

public class Rat : Enemy
{
	private Animation anim;
	private Transform trans;
	private Transform playerTrans;
	private float speed;
	private Rigidbody rb;
	public Collider biteCollider;
	public Shader deathShader;
	public GameObject gfx;
	public GameObject ragdoll;
	RatTeeth teeth;
	
	public float minSpeed = 5;
	public float maxSpeed = 7;
	public float hostileRange = 5;
	
	[HideInInspector]
	public RatWave wave;
	
	bool attacking;
	public RatTravelRange startRange { get; private set; }
	public RatTravelRange endRange { get; private set; }
	public Vector3 walkOffset = Vector3.zero;
	int direction = 1;
	public Vector3 targetPosition { get; private set; }
	public void SetPositions(RatTravelRange startRange, RatTravelRange endRange, Vector3 walkOffset)
	{
		this.startRange = startRange;
		this.endRange = endRange;
		this.walkOffset = walkOffset;
		// The first charge heads for the end range.
		targetPosition = endPosition;
	}
	
	/// <summary>
	/// Each read picks a new random point between the range's two transforms, so repeated reads
	/// differ.
	/// </summary>
	Vector3 startPosition
	{
		get
		{
			return Vector3.Lerp(startRange.startPos.position, startRange.endPos.position, Random.value) + walkOffset;
		}
	}
	
	Vector3 endPosition
	{
		get
		{
			return Vector3.Lerp(endRange.startPos.position, endRange.endPos.position, Random.value) + walkOffset;
		}
	}
	
	public void DistributeAnimEvents(string to)
	{
		// Calls the named method on this object's components through SendMessage.
		gameObject.SendMessage(to);
	}
	
	void SetLethal()
	{
		// The bite only becomes lethal while the attack blend is active.
		if(attacking)
		{
			biteCollider.enabled = true;
			teeth.lethal = true;
		}
	}
	
	void SetNonLethal()
	{
		biteCollider.enabled = false;
		teeth.lethal = false;
	}
	
	protected override void Init()
	{
		anim = GetComponentInChildren<Animation>();
		trans = transform;
		rb = rigidbody;
		playerTrans = Utils.GetComponentWithTag<Player>("Char").character.groundControl.transform;
		
		StartCoroutine("CheckForPlayer");
		StartCoroutine("CheckDead");
		
		trans.position = startPosition;
		trans.forward = Utils.FlattenZ(endPosition - startPosition).normalized;
		speed = Random.Range(minSpeed, maxSpeed);
		
		teeth = biteCollider.GetComponentInChildren<RatTeeth>();
		
		SetNonLethal();
	}
	
	IEnumerator CheckDead()
	{
		while(!dead)
		{
			yield return null;
		}
		
		if(wave != null)
		{
			wave.RatDied(this);
		}
	}
	
	IEnumerator CheckForPlayer()
	{
		while(true)
		{
			anim.CrossFade("rat_idle", 0.5f);
			
			Vector3 toPlayer = playerTrans.position - trans.position;
			float distSqr = toPlayer.sqrMagnitude;
			
			// A positive dot means the player lies within 90 degrees of the rat's flattened
			// forward direction.
			float dot = Vector3.Dot(Utils.FlattenZ(trans.forward).normalized, Utils.FlattenZ(toPlayer).normalized);
			
			if(distSqr < hostileRange * hostileRange && dot > 0)
			{
				yield return StartCoroutine("Charge");
			}
			yield return null;
		}
	}
	
	IEnumerator Charge()
	{
		yield return new WaitForSeconds(Random.value * 2f);
		
		anim.CrossFade("rat_run", 0.5f);
		
		// Duration uses fresh random range points rather than the real path: for example, 10 units
		// at speed 5 take 2 Timer seconds.
		float dist = Vector3.Distance(startPosition, endPosition);
		float time = dist / speed;
		
		Vector3 startPos = trans.position;
		
		Timer timer = new Timer(time);
		
		while(timer)
		{
			Vector3 pos = Vector3.Lerp(startPos, targetPosition, timer.progress);
			// Height is kept from the current position, so only the horizontal path is lerped.
			pos.y = trans.position.y;
			trans.position = pos;
			
			Vector3 toPlayer = playerTrans.position - trans.position;
			float distSqr = toPlayer.sqrMagnitude;
			
			float dot = Vector3.Dot(Utils.FlattenZ(trans.forward).normalized, Utils.FlattenZ(toPlayer).normalized);
			
			// 3 is a squared distance, about 1.7 units.
			if(distSqr < 3 && dot > 0)
			{

				if(!attacking)
				{
					Attack();
				}
			}
			else
			{
				if(attacking)
				{
					CeaseAttack();
				}	
			}
			
			yield return null;
		}
		
		if(attacking)
		{
			CeaseAttack();
		}
		
		Vector3 mypos = targetPosition;
		mypos.y = trans.position.y;
		trans.position = mypos;
		
		// On arrival the rat flips its direction and turns around for the next charge.
		SwapTargetPosition();
		trans.forward *= -1;
	}
	
	void Attack()
	{
		anim["rat_attack_run"].normalizedTime = 0f;
		anim.Blend("rat_attack_run", 1f);
		attacking = true;
	}
	
	void CeaseAttack()
	{
		anim.Blend("rat_attack_run", 0f);
		attacking = false;
	}
	
	public override void Destroy()
	{
		base.Destroy();
	}
	protected override IEnumerator Dispose()
	{
		Vector3 awayFromPlayer = -1f * (Utils.FlattenZ(playerTrans.position) - Utils.FlattenZ(trans.position)).normalized;
		
		// StopAllCoroutines also ends CheckDead, so the wave is notified at the end of this
		// method.
		StopAllCoroutines();
		
		SetNonLethal();
		
		anim.CrossFade("rat_die");
		if(Random.value < 0.5f)
		{
			trans.forward *= -1;
		}
		
		yield return null;
		
		// Mostly upward: the away direction plus twice up, normalized, times 8000.
		Vector3 kickForce = (awayFromPlayer + 2 * Vector3.up).normalized;
		rb.AddForce(kickForce * 8000f);
		
		yield return new WaitForSeconds(0.3f);
		
		RagdollReturner ragret = new RagdollReturner();
		
		yield return Ragdoll.CreateAlignedRagdoll(gameObject, ragdoll, ragret);
		
		FadeOutAndDie fader = ragret.ragdoll.AddComponent<FadeOutAndDie>();
		fader.shader = deathShader;
		
		if(wave != null)
		{
			wave.RatDied(this);
		}
	}
	
	void SwapTargetPosition()
	{
		direction *= -1;
		targetPosition = direction == -1 ? startPosition : endPosition;
	}
}

public class RatTeeth : MonoBehaviour
{
	Rat rat;
	public GameObject hitEffect;
	public Transform[] hitEffectPos;
	public string hitSoundName;
	Damage damage = new Damage(7, new Vector3(4,0,0), true, true, Damage.Type.Other);
	protected ManagedClip hitSound;
	
	public bool lethal {get; set;}
	
	void Start()
	{
		rat = Utils.GetComponentInParents<Rat>(transform);
		// With no positions set, the teeth's own transform is used.
		if(hitEffectPos == null || hitEffectPos.Length == 0)
		{
			hitEffectPos = new Transform[]{transform};
		}
		
		if(hitSound == null && hitSoundName != string.Empty)
		{
			hitSound = ManagedAudio.GetClip(hitSoundName);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(!lethal)
		{
			return;
		}
		
		Player character = Utils.GetComponentInParents<Player>(other.transform);
		if(character != null)
		{
			character.DoDamage(damage);
			if(!character.blocking)
			{
				PlayHitSound();
			}
			
			HitEffect(character.gameObject);
			// Cleared after one hit, so a bite damages once until SetLethal runs again.
			lethal = false;
		}
	}
	
	void HitEffect(GameObject target)
	{
		if(hitEffect == null)
		{
			return;
		}
		Transform nearestPos = null;
		foreach(Transform t in this.hitEffectPos)
		{
			if(nearestPos == null)
			{
				nearestPos = t;
			}
			else if(Vector3.Distance(t.position, target.transform.position) < Vector3.Distance(nearestPos.position, target.transform.position))
			{
				nearestPos = t;
			}
		}
		
		Vector3 toCam = (Camera.main.transform.position - nearestPos.position).normalized;
		
		// Spawned half a unit toward the camera and rolled plus or minus 90 degrees depending on
		// which side the target is on.
		Instantiate(hitEffect, nearestPos.position + toCam * 0.5f, target.transform.position.x > transform.position.x ? Quaternion.Euler(0,0,90) : Quaternion.Euler(0,0,-90));
	}
	
	protected void PlayHitSound()
	{
		if(hitSound != null)
		{
			hitSound.PlayOnce(transform.position);
		}
	}
}
