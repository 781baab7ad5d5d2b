/*
 * Collects one TranslationTable per requested culture from a ResourceManager's resource sets, each
 * keyed by the culture's two-letter language code. English cultures read the invariant (default)
 * resources instead of a culture-specific set. Cultures without a resource set are skipped, while
 * any exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace MelviLix.Helpers.Translations;

public static class AssemblyTranslationsHelper
{
    public static List<TranslationTable> GetTranslations(ResourceManager resourceManager, IReadOnlyList<CultureInfo> ciList)
    {
        var translations = new List<TranslationTable>();
        ResourceManager resources = resourceManager;
        foreach (var ci in ciList)
        {
            try
            {
                if (ci.TwoLetterISOLanguageName == "en")
                {
                    {
                        // tryParents is false, so only the invariant set itself is returned; two
                        // English cultures such as en-US and en-GB each add a table keyed "en".
                        ResourceSet resourceSet = resources.GetResourceSet(CultureInfo.InvariantCulture, true, false);
                        if (resourceSet != null)
                            translations.Add(new TranslationTable(ci.TwoLetterISOLanguageName, resourceSet));
                    }
                    continue;
                }
                {
                    // Without parent fallback a culture lacking its own resources returns null and
                    // is left out.
                    ResourceSet resourceSet = resources.GetResourceSet(ci, true, false);
                    if (resourceSet != null)
                        translations.Add(new TranslationTable(ci.TwoLetterISOLanguageName, resourceSet));
                }
            }
            catch (Exception)
            {
                Console.WriteLine(ci + " is not available on the machine or is an invalid culture identifier.");
                // Rethrowing keeps the original stack trace and aborts the whole list on one bad
                // culture.
                throw;
            }
        }

        return translations;
    }
}
