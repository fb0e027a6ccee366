using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from Resources/Translations/&lt;language&gt; (lines of key=value)
/// for the system language, or English when there is no table for it.
/// </summary>
public static class Translation
{
    private const string ENGLISH = "en";

    private static Dictionary<string, string> table;
    private static bool english;

    /// <summary>
    /// Whether the texts are English.
    /// </summary>
    public static bool bEnglish
    {
        get
        {
            if (table == null)
                Load();
            return english;
        }
    }

    /// <summary>
    /// The text for the key, or the key itself if the table has none.
    /// </summary>
    public static string Get(string key)
    {
        if (table == null)
            Load();
        string text;
        return table.TryGetValue(key, out text) ? text : key;
    }

    private static void Load()
    {
        string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        TextAsset asset = Resources.Load<TextAsset>("Translations/" + language);
        if (asset == null)
        {
            language = ENGLISH;
            asset = Resources.Load<TextAsset>("Translations/" + language);
        }
        english = language == ENGLISH;

        table = new Dictionary<string, string>();
        foreach (string line in Encoding.UTF8.GetString(asset.bytes).Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
                table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
        }
    }
}
