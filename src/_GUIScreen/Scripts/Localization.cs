using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Localization: hands out translators for the text subjects shipped in Resources (one "key=value" line per string).
/// </summary>
public static class Localization
{
	/// <summary>
	/// The loaded strings per subject.
	/// </summary>
	static Dictionary<string, Dictionary<string, string>> subjects = new Dictionary<string, Dictionary<string, string>>();

	/// <summary>
	/// Gets a new translator for the subject, loading its strings from Resources/&lt;subject&gt; the first time.
	/// </summary>
	/// <returns>The translator.</returns>
	/// <param name="subject">Subject.</param>
	public static Translator GetTranslator(string subject)
	{
		Dictionary<string, string> strings;
		if (!subjects.TryGetValue(subject, out strings))
		{
			strings = new Dictionary<string, string>();
			TextAsset data = Resources.Load(subject) as TextAsset;
			if (data != null)
			{
				foreach (string line in data.text.Split('\n'))
				{
					int split = line.IndexOf('=');
					if (split > 0)
						strings[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
				}
			}
			subjects.Add(subject, strings);
		}
		return new Translator(strings);
	}

	/// <summary>
	/// Waits for the translators; their strings are loaded at once, so there is nothing to wait for.
	/// </summary>
	/// <returns>Null.</returns>
	public static Coroutine WaitForTranslator()
	{
		return null;
	}
}
