/// <summary>
/// Reference-counted permission gates for player input, movement, attacking, jumping, weapon
/// switching and vulnerability. Each Disallow call decrements a counter and each Allow call
/// increments it, and a gate stays open while its counter is zero or above, so every Disallow needs
/// a matching Allow. Some gates also require others, and weapon switching toggles the HUD weapon
/// display.
/// </summary>
public class ControlsManager
{
	int controls, movement, attack, jump, weaponSwitch, allowAttacked;
	
	public bool allowControls
	{
		get
		{
			return controls >= 0;
		}
	}
	
	public bool allowMovement
	{
		get
		{
			return movement >= 0 && allowControls;
		}
	}
	
	public bool allowAttack
	{
		get 
		{
			// Attacking is blocked whenever weapon switching is blocked.
			return attack >= 0 && allowWeaponSwitch && allowControls;
		}
	}
	
	public bool allowJump
	{
		get
		{
			return jump >= 0 && allowControls && allowMovement;
		}
	}
	
	public bool allowWeaponSwitch
	{
		get
		{
			return weaponSwitch >= 0;
		}
	}
	
	public bool canBeAttacked
	{
		get 
		{
			return allowAttacked >= 0;
		}
	}
	
	public void AllowControls()
	{
		controls++;
	}
	
	public void DisallowControls()
	{
		controls--;
	}
	
	public void AllowMovement()
	{
		movement++;
	}
	
	public void DisallowMovement()
	{
		movement--;
	}
	
	public void AllowAttack()
	{
		attack++;
	}
	
	public void DisallowAttack()
	{
		attack--;
	}
	
	public void AllowJump()
	{
		jump++;
	}
	
	public void DisallowJump()
	{
		jump--;
	}
	
	public void CanBeAttacked()
	{
		allowAttacked++;
	}
	
	public void CantBeAttacked()
	{
		allowAttacked--;
	}
	
	public void AllowWeaponSwitch()
	{
		// Only the step from -1 back to 0 reopens the gate, so the HUD display is re-enabled
		// exactly then.
		if(weaponSwitch == -1)
		{
			HUD.instance.EnableWeaponDisplay();
		}
		weaponSwitch++;
	}
	
	public void DisallowWeaponSwitch()
	{
		if(weaponSwitch == 0)
		{
			HUD.instance.DisableWeaponDisplay();
		}
		weaponSwitch--;
	}
		
}
