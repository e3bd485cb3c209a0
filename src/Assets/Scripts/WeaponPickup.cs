/*
 * Rotating pickup that gives the player its weapon, plus ammo when ammo is positive.
 */
using UnityEngine;

public class WeaponPickup : RotatingPickup {
	
	public Weapons weapon;
	public int ammo;
	
	protected override void Action(Player player){
		base.Action(player);
		
		player.character.weaponControl.PickupWeapon(weapon);
		
		if(ammo > 0){
			player.character.weaponControl.GiveAmmo(weapon, ammo);
		}
		
	}
}
