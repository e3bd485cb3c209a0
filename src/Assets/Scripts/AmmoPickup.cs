/*
 * Rotating pickup that, after its base sound and effect, grants weapon ammo.
 */
using UnityEngine;

public class AmmoPickup : RotatingPickup {
	
	public    Weapons weapon;
	public int ammo = 5;
	
	protected override void Action(Player player){
		base.Action(player);
		player.character.weaponControl.GiveAmmo(weapon, ammo);
	}
	
}
