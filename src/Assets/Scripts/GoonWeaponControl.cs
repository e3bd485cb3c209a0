/*
 * Holds a goon's two weapons: melee and shurikens, with Rhymer's own shuriken type. Goon calls
 * Attack, which picks the weapon and sets goon.targetDist. A coroutine then waits until the goon
 * is within that weapon's range before using it, and holds attacking true until the attack ends.
 */
using UnityEngine;
using System.Collections;

public class GoonWeaponControl : MonoBehaviour {
	
	private Goon goon;
	
	private Weapon[] weapons;
	
	// Use this for initialization
	void Awake () {
		goon = GetComponent<Goon>();
	}
	
	void Start(){
		if(goon.modelType == Goon.Model.Rhymer){
			weapons = new Weapon[]{new GoonMelee(goon), new RhymerShurikens(goon)};
		}else{
			weapons = new Weapon[]{new GoonMelee(goon), new GoonShurikens(goon)};
		}
	}
	
	public void Use () {
		if(activeWeapon != null){
			if(!activeWeapon.active){
				if(!goon.blocking)
					activeWeapon.StartUse();
			}
		}
	}
	
	public void Interupt(){
		if(activeWeapon == null || !activeWeapon.active) return;
		
		activeWeapon.Interupt();
	}
	
	/// <summary>
	/// Picks the allowed weapon whose disiredDistance is closest to the current distance; at
	/// distance 2, desired distances of 0.5 and 3 pick 3.
	/// </summary>
	public void Attack(){
		if(attacking) return;
		
		attacking = true;
		float dist = distToPlayer;
		AiWeapon closest = null;
		foreach(Weapon w in weapons){
			if(
				!goon.useFists && w.name == Weapons.Melee ||
				goon.throwShurikens <= 0 && w.name == Weapons.Shurikens
			){
				continue;
			}
			
			if(closest == null) closest = (AiWeapon)w;
			else{
				float currentDif = Mathf.Abs(dist - closest.disiredDistance); // find closest on now
				if(Mathf.Abs(dist - ((AiWeapon)w).disiredDistance) < currentDif){
					closest = (AiWeapon)w;
				}
			}
		}
		
		// if player is crouch, throw shuriken
		if(goon.throwShurikens > 0 && (!goon.player.control.swingControl && goon.player.groundControl.isCrouching) ||
			// or if its rhymer and player is far from the goon, throw shurikens
			goon.modelType == Goon.Model.Rhymer && ((AiWeapon)FindWeapon(Weapons.Shurikens)).disiredDistance < 100 && Vector3.Distance(goon.player.control.position, goon.transform.position) > 2)
		{
				closest = (AiWeapon)FindWeapon(Weapons.Shurikens);
		}
		
		if(closest != null && closest.name == Weapons.Melee){
			// abort attack if the characters feets is too high for this goon (prevent slight jumps between lanes)
			if(Mathf.Abs(goon.player.control.position.y - goon.collider.bounds.center.y) > 0.5f){
				attacking = false;
				return;
			}
		}
		
		if(activeWeapon != closest)
			ChangeWeapon(closest);
		
		if(closest == null){
			attacking = false;
			return;
		}
		
		// Seek then moves the goon toward this distance.
		goon.targetDist = closest.disiredDistance;
		StartCoroutine(_Attack());
	}
	
	IEnumerator _Attack(){
		// Waits for the player to come within the weapon's min and max distance, and gives up if
		// the goon leaves its patrol segment.
		while(activeWeapon != null && (distToPlayer > ((AiWeapon)activeWeapon).maxDist || distToPlayer < ((AiWeapon)activeWeapon).minDist)){
			if(activeWeapon == null || !goon.InsideRange(goon.transform.position)){
				attacking = false;
				yield break;
			}
			
			yield return null;
		}
		
		goon.walker.Face((goon.player.control.position - transform.position).normalized.x);
		
		if(!goon.blocking && goon.player.player.alive){
			Use();
		}
		while(activeWeapon != null && activeWeapon.active){
			yield return null;
		}
		attacking = false;
		yield break;
	}
	
	public void SelectWeapon(int index){
		ChangeWeapon(weapons[index]);
	}
	
	public void SelectNoWeapon(){
		ChangeWeapon(null);
	}
	
	public Weapon FindWeapon(Weapons name){
		foreach(Weapon w in weapons){
			if(w.name == name)
				return w;
		}
		return null;
	}
	
	private void ChangeWeapon(Weapon weapon){
		// Selecting the same weapon does nothing; otherwise the old weapon is deselected before
		// the new one is selected.
		if(weapon == activeWeapon) return;
		
		// dispable the current one
		if(activeWeapon != null)
			activeWeapon.Deselect();
		
		activeWeapon = weapon;
		
		// and select the new one
		if(activeWeapon != null)
			activeWeapon.Select();
	}

	float distToPlayer{
		get {
			return Vector3.Distance(transform.position, goon.player.control.position);
		}
	}
	
	public MeleeCollider staff { get; private set; }
	public Weapon activeWeapon{ get; private set; }
	
	public bool active{
		get{ return activeWeapon == null ? false : activeWeapon.active; }
	}
	
	public bool attacking{ get; private set; }
	
	/// <summary>
	/// Stops the attack coroutine and interrupts any weapon in use, then rebuilds the weapon list
	/// through Start.
	/// </summary>
	public void Restart(){
		StopAllCoroutines();
		
		attacking = false;
		if(active)
			activeWeapon.Interupt();
		
		Start();
	}
	
	/// <summary>
	/// Messages for any weapon other than the active one are dropped.
	/// </summary>
	public void SendMessageToWeapon(Weapons weapon, string message){
		if(activeWeapon == null)
			return;
		
		if(weapon == activeWeapon.name)
			activeWeapon.ReceiveMessage(message);
	}
}
