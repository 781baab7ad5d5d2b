/*
 * Attribute marking a property as a configurable node setting, with texts, editor and validation
 * hints, filters, template flags and translation behavior.
 */
using MelviLix.Helpers;

namespace MelviLix.Node.Attributes;

[Serializable]
[AttributeUsage(AttributeTargets.Property)]
public class NodeSettingAttribute : Attribute
{
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string Validator { get; set; }
    public bool PasswordField { get; set; }
    public string Editor { get; set; }
    public string ConfigControl { get; set; }
    public string FilterPropertyName { get; set; }
    public object FilterPropertyValue { get; set; }
    public bool ReadOnly { get; set; }
    /// <summary>
    /// The default category is General preceded by ten tab characters.
    /// </summary>
    public string Category { get; set; } = "\t\t\t\t\t\t\t\t\t\tGeneral";
    public bool Hidden { get; set; }
    public string ObjectListTypeFilter { get; set; }
    public ShowFilter ObjectListShowFilter { get; set; }
    public string ObjectReferenceTypeFilter { get; set; }
    /// <summary>
    /// Restart is true unless the attribute sets it to false.
    /// </summary>
    public bool Restart { get; set; } = true;
    public bool Translate { get; set; }
    public bool TemplateIgnore { get; set; }
    public bool TemplateSettable { get; set; }
}
