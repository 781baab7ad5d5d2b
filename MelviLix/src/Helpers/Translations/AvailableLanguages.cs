/*
 * Finds the languages a resource assembly offers: English, which its neutral resources hold, and
 * every culture for which a satellite assembly ("<culture>/<assembly name>.resources.dll") lies
 * beside it. English comes first, the others follow by name.
 */
using System.Globalization;
using System.Reflection;

namespace MelviLix.Helpers.Translations;

public static class AvailableLanguages
{
    public static IReadOnlyList<CultureInfo> GetAvailableLanguages(Assembly assembly)
    {
        var languages = new List<CultureInfo> { CultureInfo.GetCultureInfo("en") };
        var location = assembly.Location;
        if (string.IsNullOrEmpty(location)) return languages;

        var folder = Path.GetDirectoryName(location);
        var satelliteName = assembly.GetName().Name + ".resources.dll";
        var found = new List<CultureInfo>();
        foreach (var dir in Directory.GetDirectories(folder))
        {
            if (!File.Exists(Path.Combine(dir, satelliteName))) continue;
            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(Path.GetFileName(dir));
            }
            catch (CultureNotFoundException)
            {
                continue;
            }

            if (culture.Equals(CultureInfo.InvariantCulture)) continue;
            if (languages.Concat(found).Any(c => c.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName)) continue;
            found.Add(culture);
        }

        languages.AddRange(found.OrderBy(c => c.Name, StringComparer.Ordinal));
        return languages;
    }
}
