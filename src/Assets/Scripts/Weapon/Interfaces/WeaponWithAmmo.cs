/*
 * Ammo contract apart from Weapon: an int ammo count and GiveAmmo with an int amount.
 */
using UnityEngine;

public interface WeaponWithAmmo
{
    int ammo { get; }
    void GiveAmmo(int amount);
}
