/*
 * Weapon pickup whose Init chooses the weapon for the selected character. When nothing is
 * selected, it falls back to the default player prefab's name.
 */
using UnityEngine;

public class SpecialMovePickup : WeaponPickup {
	
	public Weapons mikeWeapon;
	public Weapons owenWeapon;
	public Weapons amandaWeapon;
	
	protected override void Init(){
		if(CharacterSelection.selectedCharacter == null){
			
			if(Game.instance.defaultPlayerPrefab.name == "Mike"){
				weapon = mikeWeapon;
			} else if(Game.instance.defaultPlayerPrefab.name == "Owen"){
				weapon = owenWeapon;
			} else if(Game.instance.defaultPlayerPrefab.name == "Amanda"){
				weapon = amandaWeapon;
			}
			return;
		}

		// Ids other than 1 to 3 leave the weapon set in the inspector.
		switch(CharacterSelection.selectedCharacter.id){
		case 1: weapon = mikeWeapon; break;
		case 2: weapon = owenWeapon; break;
		case 3: weapon = amandaWeapon; break; 
		}
	}
}
