using UnityEngine;
using System.Collections.Generic;

// The text of every string key in the language GameManager.defalutLanguage names. The table
// (Resources/Data/Strings.txt) has one column per LanguageType member, named after it.
public static class StringDatabase
{
	private static Dictionary<string, string> strings = new Dictionary<string, string>();

	public static void Initialize()
	{
		strings.Clear();

		string language = GameManager.Instance.defalutLanguage.ToString();
		foreach (Dictionary<string, string> row in GameDataBase.LoadTable("Strings"))
		{
			string text;
			// A language without a text falls back to English.
			if (!row.TryGetValue(language, out text) || text.Length == 0)
				text = row[LanguageType.English.ToString()];

			strings[row["key"]] = text.Replace("\\n", "\n");
		}
	}

	// Keys with no text come back unchanged, so a missing entry shows its key.
	public static string GetString(string key)
	{
		string text;
		if (strings.TryGetValue(key, out text))
			return text;
		return key;
	}
}
