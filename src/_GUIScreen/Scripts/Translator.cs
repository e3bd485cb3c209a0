using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Translator of one text subject.
/// </summary>
public class Translator
{
	/// <summary>
	/// Letter case of the translations.
	/// </summary>
	public enum Case
	{
		Unchanged,
		Upper
	}

	/// <summary>
	/// The case the translations come back in.
	/// </summary>
	public Case myCase = Case.Unchanged;

	private Dictionary<string, string> strings;

	internal Translator(Dictionary<string, string> strings)
	{
		this.strings = strings;
	}

	/// <summary>
	/// Translate the specified key; a key without a translation comes back as itself.
	/// </summary>
	/// <param name="key">Key.</param>
	public string Translate(string key)
	{
		if (key == null)
			return string.Empty;

		string text;
		if (!strings.TryGetValue(key, out text))
			text = key;

		return myCase == Case.Upper ? text.ToUpperInvariant() : text;
	}
}
