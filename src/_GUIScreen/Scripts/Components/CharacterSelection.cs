using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Character selection.
/// </summary>
public class CharacterSelection : GUIScreen
{
	/// <summary>
	/// The characters.
	/// </summary>
	public CharacterInfo[] characters;
	/// <summary>
	/// The locked icon.
	/// </summary>
	public Texture2D lockedIcon;
	/// <summary>
	/// The title.
	/// </summary>
	public string title;
	/// <summary>
	/// The name of the title style.
	/// </summary>
	public string titleStyleName;
	/// <summary>
	/// Gets the selected character.
	/// </summary>
	/// <value>The selected character.</value>
	public static CharacterInfo selectedCharacter
	{
		get;
		private set;
	}
	/// <summary>
	/// The title element.
	/// </summary>
	public Element2D titleElement;
	/// <summary>
	/// The detail style name.
	/// </summary>
	public string detailsStyleName;

	/// <summary>
	/// The title style.
	/// </summary>
	GUIStyle titleStyle;
	/// <summary>
	/// The character details style.
	/// </summary>
	GUIStyle characterDetailsStyle;

	/// <summary>
	/// The displays.
	/// </summary>
	CharacterDisplay[] displays;

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected override IEnumerator Initialize ()
	{
		displays = GetComponentsInChildren<CharacterDisplay>();

		titleStyle = GUIStyles.GetStyle(titleStyleName, GUIStyles.GetFont("commerce"));
		characterDetailsStyle = GUIStyles.GetStyle(detailsStyleName, GUIStyles.GetFont("commerce"));
		
		// With nothing chosen yet, the first entry is used, so characters must hold at least one
		// element. The static selection persists between screens, so an earlier pick is restored.
		CharacterInfo activeCharacter = selectedCharacter == null ? characters[0] : selectedCharacter;
		SetSelectedCharacter(activeCharacter);

		FadeIn();

		yield break;
	}

	private void OnGUI()
	{
		GUI.color = FadedColor(Color.white);

		Master2D.TextWithOutline(Master2D.Rectangle("CHARACTER_TITLE"), translator.Translate(title), titleStyle);
		
		foreach(CharacterInfo info in characters)
		{
			// With no level chosen every character is visible. Otherwise only ids listed in the
			// level's availableCharacters are visible.
			bool isVisible = LevelSelection.selectedLevel == null || System.Array.IndexOf(LevelSelection.selectedLevel.availableCharacters, info.id) != -1;
			
			if (!isVisible)
			{
				if (info == selectedCharacter)
				{
					// A pick that this level does not allow switches to the level's first listed
					// id. If characters has no entry with that id, GetCharacterInfoById returns
					// null and the selection becomes null.
					int defaultId = LevelSelection.selectedLevel.availableCharacters[0];
					SetSelectedCharacter(GetCharacterInfoById(defaultId));
				}
			}
			
			string buttonName = "CHARACTER_" + info.id;
			
			if (bm.IsBeingClicked(buttonName) && isVisible)
			{
				SetSelectedCharacter(info);
			}
			
			// Locked characters never highlight, even when hovered or currently picked.
			bool selected = isVisible && (bm.IsSelected(buttonName) || info == selectedCharacter);
			
			string thumbElement = "CHARACTER_" + info.id + "_THUMB";
			string nameElement = "CHARACTER_" + info.id + "_NAME";
			string lockElement = "CHARACTER_" + info.id + "_LOCK";
			
			GUI.DrawTexture(Master2D.Rectangle(thumbElement), selected ? info.thumbnailActive : info.thumbnailNormal);
			
			GUI.Label(Master2D.Rectangle(nameElement), translator.Translate(info.name), characterDetailsStyle);
			
			if (!isVisible)
			{
				GUI.DrawTexture(Master2D.Rectangle(lockElement), lockedIcon);
				// This runs every frame, but EnableButton and DisableButton only reach the manager
				// when the button's state actually changes.
				DisableButton(buttonName);
			}
			else
				EnableButton(buttonName);
		}
	}

	/// <summary>
	/// Gets the character info by identifier.
	/// </summary>
	/// <returns>The character info by identifier.</returns>
	/// <param name="id">Identifier.</param>
	public CharacterInfo GetCharacterInfoById(int id)
	{
		foreach(CharacterInfo info in characters)
		{
			if (info.id == id)
				return info;
		}
		
		return null;
	}

	/// <summary>
	/// Sets the selected character.
	/// </summary>
	/// <param name="character">Character.</param>
	protected void SetSelectedCharacter(CharacterInfo character)
	{
		// Each display compares against its own previous character, not against the static field.
		foreach (CharacterDisplay d in displays)
		{
			d.SetCharacter(character);
		}

		selectedCharacter = character;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected void OnDestroy()
	{
		DisableAllButtons();
	}
}
