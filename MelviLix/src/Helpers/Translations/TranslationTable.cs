/*
 * All texts of one language read from a resource set: one TranslationItem per string resource,
 * keyed by resource name. The items are copied out, so the table outlives the resource set.
 */
using System.Collections;
using System.Resources;

namespace MelviLix.Helpers.Translations;

[Serializable]
public class TranslationTable
{
    private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

    public TranslationTable(string language, ResourceSet resourceSet)
    {
        Language = language;
        foreach (DictionaryEntry entry in resourceSet)
        {
            if (entry.Key is string name && entry.Value is string text && !_texts.ContainsKey(name))
            {
                _texts.Add(name, text);
                Items.Add(new TranslationItem(name, text));
            }
        }
        Items.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
    }

    /// <summary>
    /// Two-letter ISO language code, e.g. "en".
    /// </summary>
    public string Language { get; }
    public List<TranslationItem> Items { get; } = new List<TranslationItem>();

    /// <summary>
    /// The text of this language for the item name. A missing or empty text falls back to the
    /// default table's text and then to the name itself.
    /// </summary>
    public string Translate(string name, TranslationTable defaultTable)
    {
        if (name != null && _texts.TryGetValue(name, out var text) && !string.IsNullOrEmpty(text))
            return text;
        if (defaultTable != null && defaultTable != this)
            return defaultTable.Translate(name, null);
        return name;
    }
}
