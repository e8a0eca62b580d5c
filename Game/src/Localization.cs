/*
 * Looks up display strings by key in the English table, Resources "Localization/English": one
 * KEY=text a line, where "\n" in the text stands for a line break. The table is read on first use.
 * The args fill the text's {0}, {1} places; an unknown key logs a warning and shows the key itself.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string> table;

	public static string String(string key, params string[] args)
	{
		if (table == null)
		{
			Load();
		}
		string text;
		if (key == null || !table.TryGetValue(key, out text))
		{
			Debug.LogWarning("No localized text for key " + key);
			return key;
		}
		return args.Length == 0 ? text : string.Format(text, args);
	}

	/// <summary>
	/// Groups the digits in threes, so 12345 gives "12,345".
	/// </summary>
	public static string Number(int number)
	{
		return number.ToString("#,0", CultureInfo.InvariantCulture);
	}

	static void Load()
	{
		table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load("Localization/English") as TextAsset;
		if (asset == null)
		{
			Debug.LogError("Localization table Localization/English not found");
			return;
		}
		foreach (string line in asset.text.Split('\n'))
		{
			// Splits at the first '=', so the text itself may hold more of them.
			int split = line.IndexOf('=');
			if (split > 0)
			{
				table[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
		}
	}
}
