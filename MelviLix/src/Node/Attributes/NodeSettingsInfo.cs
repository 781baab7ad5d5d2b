/*
 * Pairs a node setting's attribute with its reflected property; NamespaceBrowser builds one per
 * NodeSettingAttribute-marked property of a node type, and NodeSettingData binds a copy to a node.
 * The metadata getters read the attribute and give defaults when it is not set (e.g. after JSON).
 */
using System.Reflection;
using System.Text.Json.Serialization;
using MelviLix.Object.Attributes;
using MelviLix.Object.Namespace;

namespace MelviLix.Node.Attributes;

[Serializable]
public class NodeSettingsInfo
{
    [JsonIgnore]
    public NodeSettingAttribute Attribute;

    [NonSerialized]
    [JsonIgnore]
    public PropertyInfo PropertyInfo;

    public NodeSettingsInfo()
    {
    }

    public NodeSettingsInfo(string name, NodeSettingAttribute attribute, PropertyInfo propertyInfo)
    {
        Attribute = attribute;
        Name = name;
        ValueType = propertyInfo.PropertyType;
        PropertyInfo = propertyInfo;
    }

    public override string ToString()
    {
        return Type + " " + Name;
    }

    public string Name { get; set; }

    [JsonIgnore]
    public Type ValueType { get; set; }

    public string Type => ValueType == null ? null : Reflector.GetTypeString(ValueType);

    public string DisplayName => !string.IsNullOrEmpty(Attribute?.DisplayName) ? Attribute.DisplayName : Name;

    public string Description => Attribute?.Description;

    public string Category => Attribute?.Category;

    public string Validator => Attribute?.Validator;

    public bool PasswordField => Attribute?.PasswordField ?? false;

    public string Editor => Attribute?.Editor;

    public string ConfigControl => Attribute?.ConfigControl;

    public string FilterPropertyName => Attribute?.FilterPropertyName;

    public object FilterPropertyValue => Attribute?.FilterPropertyValue;

    public bool ReadOnly => Attribute?.ReadOnly ?? false;

    public bool Hidden => Attribute?.Hidden ?? false;

    public bool Translate => Attribute?.Translate ?? false;

    public bool TemplateSettable => Attribute?.TemplateSettable ?? false;

    public string ObjectReferenceTypeFilter => Attribute?.ObjectReferenceTypeFilter;

    /// <summary>
    /// Object reference type filter split on semicolons and trimmed; empty without a filter.
    /// </summary>
    public List<string> ObjectReferenceTypes
    {
        get
        {
            var list = new List<string>();
            if (!string.IsNullOrEmpty(ObjectReferenceTypeFilter))
            {
                foreach (string s in ObjectReferenceTypeFilter.Split(';'))
                {
                    list.Add(s.Trim());
                }
            }

            return list;
        }
    }

    /// <summary>
    /// The editor named by the setting (looked up in NORSAVANConfig.Editors), else the editor the
    /// value type names with EditorAttribute, else null.
    /// </summary>
    public object GetEditor()
    {
        if (!string.IsNullOrEmpty(Editor))
        {
            var editor = System.Type.GetType($"NORSAVANConfig.Editors.{Editor}, NORSAVANConfig, Version=2.0.0.0, Culture=neutral, PublicKeyToken=null");
            return Reflector.CreateInstance(editor);
        }

        var editorAttributes = ValueType?.GetCustomAttributes(typeof(EditorAttribute), true);
        if (editorAttributes is { Length: > 0 })
        {
            return Reflector.CreateInstance(((EditorAttribute)editorAttributes[0]).Type);
        }

        return null;
    }
}
