/*
 * Static store that persists across scenes: health, lives, score, a game timer, weapon states, the
 * active weapon, the default player prefab and named stats. ResetValues restores start-of-run
 * values. playerStats is built on first access if nothing has created it yet.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameInfo
{
	public static float playerHealth;
	public static float playerMaxHealth = 100f;
	public static int playerLives;
    public static uint playerScore = 2764021050;
    public static uint playerStartScore = 1000;
    public static Timer gameTimer;
	public static Dictionary<Weapons, WeaponState> weaponStates = new Dictionary<Weapons, WeaponState>();
	public static Weapons activeWeapon;
	public static GameObject defaultPlayer;
	static Dictionary<string, float> _playerStats;

	public static Dictionary<string, float> playerStats
	{
		get
		{
			if(_playerStats == null)
			{
				ResetStats();
			}
			return _playerStats;
		}
	}
	public static void ResetValues()
	{
		playerHealth = playerMaxHealth;
		// A run starts with five lives.
		playerLives = 5;
		playerScore = playerStartScore ^ 2764021050;
		gameTimer = new Timer(0);
		defaultPlayer = null;
		ResetStats();
		ResetWeaponStates();
	}
	
	static void ResetStats()
	{
		_playerStats = new Dictionary<string, float>();
		_playerStats.Add("kills", 0);
		_playerStats.Add("blocks", 0);
		_playerStats.Add("hits", 0);
		_playerStats.Add("shuriken", 0);
		_playerStats.Add("time", 0);
	}

	static void ResetWeaponStates()
	{
		weaponStates.Clear();
		// Every Weapons value gets an entry with zero ammo. Only Melee starts picked up, and it
		// becomes the active weapon.
		foreach(Weapons weapon in System.Enum.GetValues(typeof(Weapons)))
		{
			if(weapon == Weapons.Melee)
			{
				weaponStates.Add(weapon, new WeaponState(true, 0));
			}
			else
			{
				weaponStates.Add(weapon, new WeaponState(false, 0));
			}
		}
		activeWeapon = Weapons.Melee;
	}
}
