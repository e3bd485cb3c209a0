/*
 * Lists every weapon name in Weapons and defines the Weapon contract: identity, type, usage flags,
 * use and selection calls, string messages and visibility.
 */
using UnityEngine;

public enum Weapons
{
    Shurikens,
    GrappleGun,
    Staff,
    SuperSpeed,
    Invisibility,
    GroundPunch,
    BackFlip,
    Nunchucks,
    Melee,
    ThrowMode,
    CorkScrew
}

public interface Weapon
{
    /// <summary>
    /// name is a Weapons value, not a string.
    /// </summary>
    Weapons name { get; }
    WeaponType weaponType { get; }
    bool active { get; }

    bool allowPushBack { get; }
    bool interuptAble { get; }
    bool useWhileCrouching { get; }
    bool useAmmo { get; }

    void StartUse();
    void StopUse();
    void Interupt();//anderes weapon angewählt
    void Select();//angewählt
    void Deselect();//abgewählt
    void ReceiveMessage(string message);

    bool visible { get; }
    /// <summary>
    /// Only BecomeInvisible takes a Material; BecomeVisible takes nothing.
    /// </summary>
    void BecomeInvisible(Material mat);
    void BecomeVisible();
}
