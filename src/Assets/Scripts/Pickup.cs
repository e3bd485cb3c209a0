/*
 * Base for trigger pickups: entering the trigger runs Action on the "Char"-tagged player once
 * level initialization is ready, and oneTime pickups then destroy themselves. Subclasses extend
 * Action for their effect, Init for setup and Out for leaving.
 */
using UnityEngine;
using System.Collections;

public abstract class Pickup : MonoBehaviour {
	
	public bool oneTime = true;
	public string pickupSoundName;
	public GameObject effect;
	
	private ManagedClip pickupSound;
	
	protected Player player {get; private set;}
	protected bool inside   {get; private set;}
	protected bool activating;
	
	private void Start(){
		if(pickupSoundName != string.Empty){
			pickupSound = ManagedAudio.GetClip(pickupSoundName);
		}
		
		player = GameObject.FindGameObjectWithTag("Char").GetComponent<Player>();
		
		Init();
	}
	
	protected virtual void Init(){
		
	}
	
	protected virtual void Action(Player player){
		if(pickupSound != null){
			pickupSound.PlayOnce(transform.position);
		}
		
		if(effect != null){
			Instantiate(effect, transform.position, Quaternion.identity);
		}
	}
	
	protected virtual void Out(){
		
	}
	
	private IEnumerator WaitAndDoAction(){
		
		// Set before the first yield, so it is already true when WaitAndDestroy starts right
		// after.
		activating = true;
		yield return LevelInitialization.WaitUntilReady();
		Action(player);
		activating = false;
	}
	
	/// <summary>
	/// Waits for the action to end, yields one more frame and checks again before destroying.
	/// </summary>
	private IEnumerator WaitAndDestroy(){
		while(activating){
			yield return null;
		}
		yield return null;
		while(activating){
			yield return null;
		}
		Utils.SafeDestroy(gameObject);
	}
	
	private void OnTriggerEnter(Collider target){
		
		// Repeated enters before an exit are ignored; any collider counts, since no tag is
		// checked.
		if(inside){
			return;
		}
		
		StartCoroutine(WaitAndDoAction());
		if(oneTime){
			StartCoroutine(WaitAndDestroy());
		}
		inside = true;
	}
	
	private void OnTriggerExit(){
		if(inside){
			Out();
		}
		inside = false;
	}
}
