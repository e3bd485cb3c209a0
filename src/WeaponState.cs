/// <summary>
/// Per-weapon pickup flag and ammo count, kept in GameInfo.weaponStates.
/// </summary>
public struct WeaponState
{
	public bool pickedUp;
	public int ammo;
	
	public WeaponState(bool pickedUp, int ammo)
	{
		this.pickedUp = pickedUp;
		this.ammo = ammo;
	}
}
