/*
 * Attribute marking a property as a node value, with display texts, limits, a unit, a default
 * value, filters and flags for database persistence and monitor logging.
 */
using MelviLix.Helpers.Serialization.Converters;

namespace MelviLix.Node.Attributes;

[AttributeUsage(AttributeTargets.Property )]
[Serializable]
public class NodeValueAttribute : Attribute
{
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public bool ReadOnly { get; set; }
    public bool Hidden { get; set; }
    [System.Text.Json.Serialization.JsonConverter(typeof(TypePreservingConverter))]
    public object DefaultValue { get; set; }
    public string Template { get; set; }
    public string Image{ get; set; }
    public string TextTrue { get; set; }
    public string TextFalse { get; set; }
    public string Unit { get; set; }
    public double MinValue { get; set; }
    public double MaxValue { get; set; }

    [System.Text.Json.Serialization.JsonIgnore]
    public override object TypeId => GetType();

    /// <summary>
    /// Hidden values are neither readable nor writable by value tasks; read-only values can be read
    /// but not written.
    /// </summary>
    public bool ValueTaskReadable => !Hidden;
    public bool ValueTaskWritable => !Hidden && !ReadOnly;

    public string FilterPropertyName { get; set; }
    public object FilterPropertyValue { get; set; }

    public bool PersistToDatabase = true;
    public bool IncludeInMonitorLog = true;
}
