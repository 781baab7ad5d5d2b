/*
 * Pairs a node value's attribute with its reflected property; NamespaceBrowser builds one per
 * NodeValueAttribute of a node type, and NodeValueData binds a copy to a node. Controls names the
 * theme control that shows a value of this type.
 */
using System.Reflection;
using System.Text.Json.Serialization;
using MelviLix.Helpers.Serialization;
using MelviLix.Object.Namespace;
using MelviLix.ValueTypes;

namespace MelviLix.Node.Attributes;

[Serializable]
public class NodeValueInfo
{
    /// <summary>
    /// Value types shown as integers.
    /// </summary>
    public static Type[] IntegerTypes => NumericTypes.IntegerNumberTypes;

    /// <summary>
    /// Value types shown as floating point numbers.
    /// </summary>
    public static Type[] DoubleTypes => NumericTypes.DoubleNumberTypes;

    [JsonIgnore]
    public NodeValueAttribute Attribute;

    [NonSerialized]
    [JsonIgnore]
    public PropertyInfo PropertyInfo;

    public NodeValueInfo()
    {
    }

    public NodeValueInfo(string name, NodeValueAttribute attribute, PropertyInfo propertyInfo)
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

    public string DisplayName => Attribute == null || string.IsNullOrEmpty(Attribute.DisplayName) ? Name : Attribute.DisplayName;

    public string Description => Attribute?.Description;

    public bool ReadOnly => Attribute?.ReadOnly ?? false;

    public bool Hidden => Attribute?.Hidden ?? false;

    public string FilterPropertyName => Attribute?.FilterPropertyName;

    public object FilterPropertyValue => Attribute?.FilterPropertyValue;

    public bool ValueTaskReadable => Attribute?.ValueTaskReadable ?? false;

    public bool ValueTaskWritable => Attribute?.ValueTaskWritable ?? false;

    /// <summary>
    /// The theme control for the value's type: Boolean, Integer, Double or Mode (for
    /// NORSAVANEnum); null for hidden values and other types.
    /// </summary>
    public string Controls
    {
        get
        {
            if (Hidden || ValueType == null)
            {
                return null;
            }

            var type = Nullable.GetUnderlyingType(ValueType) ?? ValueType;
            if (type == typeof(bool))
            {
                return "NORSAVANTheme.Controls.Boolean, NORSAVANTheme";
            }

            if (IntegerTypes.Contains(type))
            {
                return "NORSAVANTheme.Controls.Integer, NORSAVANTheme";
            }

            if (DoubleTypes.Contains(type))
            {
                return "NORSAVANTheme.Controls.Double, NORSAVANTheme";
            }

            if (typeof(NORSAVANEnum).IsAssignableFrom(type))
            {
                return "NORSAVANTheme.Controls.Mode, NORSAVANTheme";
            }

            return null;
        }
    }
}
