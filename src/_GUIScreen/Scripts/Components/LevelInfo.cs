using UnityEngine;

/// <summary>
/// Level info.
/// </summary>
[System.Serializable]
public class LevelInfo
{
	/// <summary>
	/// The name.
	/// </summary>
	public string name;
	/// <summary>
	/// The description.
	/// </summary>
	public string description;
	/// <summary>
	/// The name of the scene.
	/// </summary>
	public string scene;
	/// <summary>
	/// The ID of the level.
	/// </summary>
	public int id;
	/// <summary>
	/// The force unlock.
	/// </summary>
	public bool forceUnlock;
	
	/// <summary>
	/// The available.
	/// </summary>
	[HideInInspector]
	public bool available = false;

	/// <summary>
	/// The preview texture.
	/// </summary>
	public Texture2D preview;
	/// <summary>
	/// The normal thumbnail texture.
	/// </summary>
	public Texture2D thumbnailNormal;
	/// <summary>
	/// The active thumbnail texture.
	/// </summary>
	public Texture2D thumbnailActive;

	/// <summary>
	/// Indicates whether this level has been released yet.
	/// </summary>
	public bool released = true;

	/// <summary>
	/// The array of characters IDs available on this level.
	/// </summary>
	public int[] availableCharacters = { 1, 2, 3 };
}
