using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// LevelSelection.
/// </summary>
public class LevelSelection : GUIScreen
{
	/// <summary>
	/// The lock icon.
	/// </summary>
	public Texture2D lockIcon;
	/// <summary>
	/// The levels.
	/// </summary>
	public LevelInfo[] levels;
	/// <summary>
	/// The title.
	/// </summary>
	public string title;
	/// <summary>
	/// The name of the title style.
	/// </summary>
	public string titleStyleName;
	/// <summary>
	/// The name of the description style.
	/// </summary>
	public string descriptionStyleName;
	/// <summary>
	/// Gets the selected level.
	/// </summary>
	/// <value>The selected level.</value>
	public static LevelInfo selectedLevel
	{
		get;
		private set;
	}
	/// <summary>
	/// The name of the thumbnail style.
	/// </summary>
	public string thumbnailStyleName;
	/// <summary>
	/// The name of the coming soon style.
	/// </summary>
	public string comingSoonStyleName;
	
	/// <summary>
	/// The title style.
	/// </summary>
	GUIStyle titleStyle;
	/// <summary>
	/// The description style.
	/// </summary>
	GUIStyle descriptionStyle;
	/// <summary>
	/// The thumbnail style.
	/// </summary>
	GUIStyle thumbnailStyle;
	/// <summary>
	/// The coming soon style.
	/// </summary>
	GUIStyle comingSoonStyle;

	/// <summary>
	/// The unlock all.
	/// </summary>
	bool unlockAll;

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected override IEnumerator Initialize()
	{
		// Must run before the default pick, because it replaces a stored selection that is now
		// locked. It also subscribes or unsubscribes each thumbnail button.
		CheckLevelAvailability();

		// Falls back to the first level, so levels must not be empty.
		if (selectedLevel == null)
			selectedLevel = levels[0];
		
		yield return null;

		titleStyle = GUIStyles.GetStyle(titleStyleName, GUIStyles.GetFont("commerce"));
		descriptionStyle = GUIStyles.GetStyle(descriptionStyleName, GUIStyles.GetFont("bank"));
		thumbnailStyle = GUIStyles.GetStyle(thumbnailStyleName, GUIStyles.GetFont("commerce"));
		comingSoonStyle = GUIStyles.GetStyle(comingSoonStyleName, GUIStyles.GetFont("commerce"));

		FadeIn();
	}

	private void OnGUI()
	{
		GUI.color = FadedColor(Color.white);

		Master2D.TextWithOutline(Master2D.Rectangle("LEVEL_TITLE"), translator.Translate(title), titleStyle);

		if (selectedLevel != null)
		{
			GUI.DrawTexture(Master2D.Rectangle("LEVEL_PREVIEW"), selectedLevel.preview, ScaleMode.ScaleToFit);

			Master2D.TextWithOutline(Master2D.Rectangle("LEVEL_NAME"), translator.Translate(selectedLevel.name), titleStyle);
			GUI.Label(Master2D.Rectangle("LEVEL_DESCRIPTION"), translator.Translate(selectedLevel.description), descriptionStyle);
		}

		foreach (LevelInfo l in levels)
		{
			string buttonName = "LEVEL_" + l.id + "_THUMB";
			
			Rect rect = Master2D.Rectangle(buttonName);
			// Locked levels never highlight, even when hovered or stored as selected.
			bool selected = (bm.IsSelected(buttonName) || l == selectedLevel) && l.available;

			if (selected)
			{
				GUI.DrawTexture(rect, l.thumbnailActive, ScaleMode.ScaleToFit);

				Color colour = thumbnailStyle.normal.textColor;
				// The style is shared by every thumbnail, so its normal colour is swapped for the
				// hover colour only for this draw and then restored.
				thumbnailStyle.normal.textColor = thumbnailStyle.hover.textColor;
				Master2D.TextWithOutline(rect, l.id.ToString(), thumbnailStyle);
				thumbnailStyle.normal.textColor = colour;
			}
			else
			{
				GUI.DrawTexture(rect, l.thumbnailNormal, ScaleMode.ScaleToFit);

				if (l.released)
				{
					Master2D.TextWithOutline(rect, l.id.ToString(), thumbnailStyle);
				}
				else
				{
					// The four diagonal one-unit offsets place black copies around the text.
					Master2D.TextWithOutline(Master2D.Rectangle(string.Format("LEVEL_{0}_COMINGSOON", l.id)), 
					                         translator.Translate("coming_soon"), 
					                         comingSoonStyle, Color.black, 
					                         new Vector2(1f, 1f), 
					                         new Vector2(1f, -1f), 
					                         new Vector2(-1f, 1f), 
					                         new Vector2(-1f, -1f));
				}
				
		}
			
			if (!l.available)
				GUI.DrawTexture(Master2D.Rectangle("LEVEL_" + l.id + "_LOCK"), lockIcon, ScaleMode.ScaleToFit);
			
			// Only available levels can be picked. The static selection persists and decides which
			// characters CharacterSelection allows.
			if (bm.IsBeingClicked(buttonName) && l.available)
			{
				selectedLevel = l;
			}
		}
	}

	/// <summary>
	/// Gets the level info by identifier.
	/// </summary>
	/// <returns>The level info by identifier.</returns>
	/// <param name="id">Identifier.</param>
	public LevelInfo GetLevelInfoById(int id)
	{
		foreach(LevelInfo info in levels)
		{
			if (info.id == id)
				return info;
		}
		
		return null;
	}

	/// <summary>
	/// Checks the level availability.
	/// </summary>
	protected void CheckLevelAvailability()
	{
		foreach(LevelInfo level in levels)
		{
			// Level 1 and forced levels always open, and unlockAll opens only released levels. Any
			// other level must be released and have at least one game recorded on the previous id.
			// For example, level 3 checks the count for "2".
			if (level.id == 1 || level.forceUnlock || (unlockAll && level.released))
				level.available = true;
			else
			{
				string previousLevel = (level.id - 1).ToString();
				level.available = GameSettings.GetGamesForLevel(previousLevel) >= 1 && level.released;
			}

			string buttonName = "LEVEL_" + level.id + "_THUMB";
			
			if (level.available)
				EnableButton(buttonName);
			else
				DisableButton(buttonName);
		}

		// A selection stored from an earlier visit that is now locked falls back to the first
		// level.
		if (selectedLevel != null && !selectedLevel.available)
			selectedLevel = levels[0];
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	void OnDestroy()
	{
		DisableAllButtons();
	}
}
