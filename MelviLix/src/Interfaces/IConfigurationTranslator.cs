/*
 * Registers text under a path for translation and exposes settable lists of translation data and
 * of added languages.
 */
using System.Collections.Generic;
using MelviLix.Translations;

namespace MelviLix.Interfaces
{
    public interface IConfigurationTranslator
    {
        void RegisterTranslationString(string path, string text);
        List<TranslationData> TranslationDataList { get; set; }
        List<string> AddedLanguages { get; set; }
    }
}
