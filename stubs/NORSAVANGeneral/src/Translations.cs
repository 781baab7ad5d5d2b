// STAND-IN for the NORSAVANGeneral plugin: the translations node (NodeHost.TranslationsHost).
// Nodes register their texts here (NodeHost.RegisterTranslationString); ConfigurationTranslator
// reads TranslationDataList and AddedLanguages.
using System.Runtime.Serialization;
using MelviLix.Interfaces;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.Translations;

namespace NORSAVANGeneral;

[Serializable]
[NodeInfo(DisplayName = "Translations", Icon = "Translations", Parents = "NORSAVANGeneral.General, NORSAVANGeneral",
    SystemNode = true, PreventDelete = true, PreventRename = true, AllowOnlySingle = true)]
public class Translations : NodeBase, IConfigurationTranslator
{
    private List<TranslationData> _translationDataList = new List<TranslationData>();
    private List<string> _addedLanguages = new List<string>();

    public Translations() { }
    public Translations(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt) { }

    [NodeSetting(Hidden = true)]
    public List<TranslationData> TranslationDataList
    {
        get => _translationDataList;
        set
        {
            _translationDataList = value ?? new List<TranslationData>();
            OnPropertyChanged(nameof(TranslationDataList));
        }
    }

    [NodeSetting(Hidden = true)]
    public List<string> AddedLanguages
    {
        get => _addedLanguages;
        set
        {
            _addedLanguages = value ?? new List<string>();
            OnPropertyChanged(nameof(AddedLanguages));
        }
    }

    /// <summary>
    /// Adds the text as a key to translate, once; a key marked as gone is marked as used again.
    /// </summary>
    public void RegisterTranslationString(string path, string text)
    {
        if (string.IsNullOrEmpty(text)) return;
        var entry = _translationDataList.FirstOrDefault(x => x.Key == text);
        if (entry == null)
            _translationDataList.Add(new TranslationData(text));
        else if (!entry.Exists)
            entry.Exists = true;
        else
            return;
        OnPropertyChanged(nameof(TranslationDataList));
    }
}
