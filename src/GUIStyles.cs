using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GUIStyle definition.
/// </summary>
[System.Serializable]
public class GUIStyleDefinition
{
	/// <summary>
	/// The name of the element.
	/// </summary>
	public string identifier;
	/// <summary>
	/// The gui style.
	/// </summary>
	public GUIStyle GUIstyle;
}

/// <summary>
/// Font definition
/// </summary>
[System.Serializable]
public class FontDefinition
{
	/// <summary>
	/// The name of the element.
	/// </summary>
	public string identifier;
	/// <summary>
	/// The font
	/// </summary>
	public Font font;
}

/// <summary>
/// GUIStyles.
/// </summary>
public class GUIStyles : MonoBehaviour
{
	/// <summary>
	/// The fonts.
	/// </summary>
	public List<FontDefinition> fonts;

	/// <summary>
	/// The styles.
	/// </summary>
	public List<GUIStyleDefinition> styleDefinitions
	;

	/// <summary>
	/// The default style.
	/// </summary>
	public GUIStyle defaultStyle;

	/// <summary>
	/// The instance.
	/// </summary>
	private static GUIStyles instance;

	/// <summary>
	/// The first instance wins. A later one destroys only this component, not its GameObject.
	/// </summary>
	private void Awake()
	{
		if (instance != null)
		{
			Destroy(this);
			return;
		}

		instance = this;
	}

	/// <summary>
	/// Gets the style.
	/// </summary>
	/// <returns>The drawn style.</returns>
	/// <param name="identifier">Identifier.</param>
	public static GUIStyle GetStyle(string identifier, Font font)
	{
		// Needs an awakened GUIStyles; instance is null before that.
		foreach(GUIStyleDefinition guiStyleDef in instance.styleDefinitions)
		{
			if (guiStyleDef.identifier == identifier)
			{
				// Copies the style so that setting the font leaves the shared definition
				// untouched.
				if (font != null)
					return new GUIStyle(guiStyleDef.GUIstyle) { font = font };

				// Without a font the shared style itself is returned, so changing it affects every
				// caller.
				return guiStyleDef.GUIstyle;
			}
		}
		
		// An unknown identifier is logged and falls back to defaultStyle.
		Debug.Log("GUIStyle with name '" + identifier + "' does not exist!");

		if (font != null)
			return new GUIStyle(instance.defaultStyle) { font = font };

		return instance.defaultStyle;
	}

	/// <summary>
	/// Gets the font.
	/// </summary>
	/// <returns>The font.</returns>
	/// <param name="identifier">Identifier.</param>
	public static Font GetFont(string identifier)
	{
		foreach(FontDefinition fontDef in instance.fonts)
		{
			if (fontDef.identifier == identifier)
			{
				return fontDef.font;
			}
		}
		
		// Returns null when no identifier matches.
		return null;
	}

	/// <summary>
	/// The sort.
	/// </summary>
	public bool sort;
	/// <summary>
	/// Editor hook: ticking sort in the inspector sorts the styles while the object is selected,
	/// then clears the flag.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		if (sort)
		{
			SortByName();
			sort = false;
		}
	}
	private void SortByName()
	{
		styleDefinitions.Sort((a, b) =>
		                       {
			// Null entries sort first. The others order by identifier with string.CompareTo.
			if (ReferenceEquals(a, null))
				return ReferenceEquals(b, null) ? 0 : -1;
			
			if (ReferenceEquals(b, null))
				return 1;
			
			return a.identifier.CompareTo(b.identifier);
		});
	}
}
