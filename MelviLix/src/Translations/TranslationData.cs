using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using MelviLix.Helpers.Namespace;
using MelviLix.Services;

namespace MelviLix.Translations
{
    // ---------- Data Model ----------
    [Serializable]
    public class TranslationData
    {
        public TranslationData(string key, bool exists = true) : this()
        {
            Key = key;
            Exists = exists;
        }
        
        public TranslationData()
        {
            _translations = new Dictionary<string, string>();
        }

        private Dictionary<string, string> _translations;

        private string _key;
        
        [DisplayName("Text")]
        [ReadOnly(true)]
        public string Key
        {
            get => _key;
            set
            {
                if (_key != value)
                {
                    _key = value;
                }
            }
        }
        
        private bool _exists;
        [Browsable(false)]
        public bool Exists
        {
            get => _exists;
            set
            {
                if (_exists != value)
                {
                    _exists = value;
                }
            }
        }
        [Browsable(false)]
        public Dictionary<string, string> Translations
        {
            get => _translations;
            set => _translations = value ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Accesses the translation by key for a given two-letter language code.
        /// Returns empty string if the set code is valid but no translation exists.
        /// Automatically updates the translation if it already exists.
        /// </summary>
        public string this[string languageCode]
        {
            get
            {
                // Throw if the language code is not supported  
                if (!IsSupported(languageCode))
                    throw new ArgumentException($"Language code '{languageCode}' is not supported.", nameof(languageCode));
                // Try to get the translation  
                return _translations.TryGetValue(languageCode, out string value) ? value : string.Empty;
            }
            set
            {
                // Throw if the language code is not supported  
                if (!IsSupported(languageCode))
                    throw new ArgumentException($"Language code '{languageCode}' is not supported.", nameof(languageCode));
                // If the translation already exists and is the same, do nothing  
                if (_translations.TryGetValue(languageCode, out string existing) && existing == value)
                    return;

                // Set or override the translation  
                _translations[languageCode] = value;
            }
        }

        /// <summary>
        /// Sets the translation value for the specified language code.
        /// </summary>
        public bool TrySetTranslation(string languageCode, string value)
        {
            if (!IsSupported(languageCode))
                return false;

            _translations[languageCode] = value;
            return true;
        }

        /// <summary>
        /// Tries to retrieve the translation value for the specified key and language code.
        /// </summary>
        public bool TryGetTranslation(string languageCode, out string value)
        {
            value = string.Empty;
            if (!IsSupported(languageCode))
                return false;
            return _translations.TryGetValue(languageCode, out value);
        }

        public bool HasTranslation(string languageCode)
        {
            if (!IsSupported(languageCode)) return false;
            if (!_translations.ContainsKey(languageCode)) return false;
            return !string.IsNullOrWhiteSpace(_translations[languageCode]);
        }

        /// <summary>
        /// Removes translations for languages that are no longer in the provided list.
        /// </summary>
        public void CleanUpUnusedLanguages(IEnumerable<string> activeLanguages)
        {
            var activeSet = new HashSet<string>(activeLanguages);
            var keysToRemove = _translations.Keys.Where(k => !activeSet.Contains(k)).ToList();
            foreach (var key in keysToRemove)
                _translations.Remove(key);
        }
        public static bool IsSupported(string code)
        {
            return NamespaceBrowser.Languages.Any(x => x.TwoLetterISOLanguageName == code);
        }

        /// <summary>
        /// Validates that all provided language codes are present in the full supported list.
        /// </summary>
        /// <param name="codes">Language codes to validate.</param>
        /// <returns>Tuple with IsValid and collection of unsupported codes.</returns>
        public static (bool IsValid, List<string> UnsupportedCodes) ValidateLanguageCodes(IEnumerable<string> codes)
        {
            var unsupported = codes?.Where(c => !IsSupported(c)).ToList() ?? new List<string>();
            return (unsupported.Count == 0, unsupported);
        }
    }
}
