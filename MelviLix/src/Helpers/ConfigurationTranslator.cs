/*
 * Turns translation keys into text for a culture's two-letter language code, reading entries from
 * the translations node of the global server configuration. GetTranslation resolves one key and
 * GetTranslations builds a key-to-text map for a whole language; both use GetTranslatedValue.
 * Whenever the key, its entry or its translation is missing, the key itself is used as the text.
 */
using MelviLix.Interfaces;
using System.Globalization;

namespace MelviLix.Helpers
{
    public static class ConfigurationTranslator
    {
        /// <summary>
        /// Evaluated on every access, so each call reads the translations host currently
        /// configured; the cast throws if that node does not implement IConfigurationTranslator.
        /// </summary>
        private static IConfigurationTranslator _translationNode => (IConfigurationTranslator)Helpers.Instance.NORSAVANServerInstance.Server.Configuration.TranslationsHost.NodeObject;
        public static string GetTranslation(string key, CultureInfo currentCulture)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            if (_translationNode.TranslationDataList == null)
            {
                return key;
            }

            try
            {
                string? languageCode = currentCulture.TwoLetterISOLanguageName;

                // Only the first entry with a matching key is used.
                var translationEntry = _translationNode.TranslationDataList.FirstOrDefault(x => x.Key == key);
                if (translationEntry == null)
                {
                    return key; // Return the key if not found
                }

                return GetTranslatedValue(translationEntry, languageCode);
            }
            catch
            {
                // Any failure during lookup falls back to the untranslated key.
                return key;
            }
        }

        public static Dictionary<string, string> GetTranslations(CultureInfo userCulture)
        {
            List<MelviLix.Translations.TranslationData> translations = _translationNode.TranslationDataList;
            List<string> languages = _translationNode.AddedLanguages;
            string languageCode = userCulture.TwoLetterISOLanguageName;
            Dictionary<string, string> result = new();

            // A culture such as de-DE yields "de"; if that code is not among the added languages
            // the map comes back empty.
            if (!languages.Contains(languageCode))
            {
                return result;
            }

            // An exception stops the loop, so the caller gets the entries gathered up to that
            // point.
            try
            {
                foreach (var entry in translations)
                {
                    string translatedValue = GetTranslatedValue(entry, languageCode);

                    // For duplicate keys the first entry's text is kept.
                    if (!result.ContainsKey(entry.Key)) result.Add(entry.Key, translatedValue);
                }
            }
            catch
            {

            }

            return result;
        }
        private static string GetTranslatedValue(MelviLix.Translations.TranslationData entry, string twoLetterISOLanguageName)
        {
            var translatedValue = entry.Key;
            // The code is lowercased before lookup, and the success flag is ignored: a null or
            // empty translation leaves the key as the result.
            entry.TryGetTranslation(twoLetterISOLanguageName.ToLower(), out var translation);
            if (!string.IsNullOrEmpty(translation))
            {
                translatedValue = translation;
            }

            return translatedValue;
        }
    }
}
