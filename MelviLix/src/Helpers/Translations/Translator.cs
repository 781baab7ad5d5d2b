using System.Globalization;
using MelviLix.Helpers.Namespace;

namespace MelviLix.Helpers.Translations;

public static class Translator
{
    /// <summary>
    /// The translation keys whose text, in the culture's language or in English, contains one of the
    /// texts (case-insensitive). Log messages store keys, so a search for a shown text must also look for them.
    /// </summary>
    public static IEnumerable<string> GetKeysFromTexts(List<string> texts, string culture)
    {
        var searched = texts.Where(t => !string.IsNullOrEmpty(t)).ToList();
        if (searched.Count == 0)
            return Enumerable.Empty<string>();

        string language = "en";
        try
        {
            if (!string.IsNullOrEmpty(culture))
                language = new CultureInfo(culture).TwoLetterISOLanguageName;
        }
        catch (CultureNotFoundException)
        {
            // unknown culture: English texts only
        }

        return NamespaceBrowser.Translations
            .Where(table => table.Language == language || table.Language == "en")
            .SelectMany(table => table.Items)
            .Where(item => item.Text != null && searched.Any(t => item.Text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0))
            .Select(item => item.Name)
            .Distinct()
            .ToList();
    }
}
