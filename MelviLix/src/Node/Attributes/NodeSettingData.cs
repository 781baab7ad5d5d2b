/*
 * Binds a setting's reflected property to one node instance and caches the property's value in
 * Value. SetValue and Overwrite push values into the node through PropertyInfo and then read them
 * back, so Value follows what the property actually holds. SerializeValue and DeserializeValue
 * move the live property value to and from JSON. They use a type-preserving form for untyped
 * settings and can wrap translatable strings. Binary serialization stores only Name and Value.
 */
using MelviLix.Node.Common;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using MelviLix.Helpers.Serialization;
using MelviLix.Helpers.Serialization.Converters;
using MelviLix.Helpers.Translations;
using MelviLix.Object.Namespace;

namespace MelviLix.Node.Attributes;

[Serializable]
public class NodeSettingData : NodeSettingsInfo, ISerializable
{
    [NonSerialized]
    [JsonIgnore]
    public NodeBase NodeObject;

    public NodeSettingData()
    {
    }

    /// <summary>
    /// Restores only the name and the cached value; Attribute, PropertyInfo, ValueType and
    /// NodeObject stay unset.
    /// </summary>
    public NodeSettingData(SerializationInfo info, StreamingContext context)
    {
        base.Name = (string)info.GetValue($"{nameof(NodeSettingsInfo)}+<{nameof(Name)}>k__BackingField", typeof(string));
        Value = info.GetValue("<Value>k__BackingField", typeof(object));
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue($"{nameof(NodeSettingsInfo)}+<{nameof(Name)}>k__BackingField", Name);
        info.AddValue("<Value>k__BackingField", Value);
    }

    public NodeSettingData(string name, object value)
    {
        Name = name;
        Value = value;
    }


    /// <summary>
    /// Copies the reflection data from the shared info, then reads the node's current property
    /// value into Value.
    /// </summary>
    public NodeSettingData(NodeSettingsInfo car, NodeBase nodeBase)
    {
        this.Attribute = car.Attribute;
        this.NodeObject = nodeBase;
        this.PropertyInfo = car.PropertyInfo;
        this.ValueType = car.ValueType;
        Name = car.Name;
        UpdateValueFromPropertyInfo();
    }

    [Obsolete("This variable should only be accessed in Config, it is slowly being phased out of Server as it holds duplicate values of the ones in drivers etc.")]
    [JsonConverter(typeof(TypePreservingConverter))]
    public object Value { get; set; }
    public DateTime LastChange { get; set; }
    public bool LockConfig { get; set; } = false;


    public string OldSerName { get; set; } = null;

    /// <summary>
    /// Null input is ignored and the current Value is returned. Reading back after the write keeps
    /// Value equal to what the setter stored. If the write throws, the value read back replaces the
    /// one just assigned.
    /// </summary>
    public object SetValue(object value)
    {
        if (value != null)
        {
            try
            {
                Value = value;
                if (PropertyInfo.CanWrite)
                {
                    PropertyInfo.SetValue(NodeObject, Value);
                    LastChange = DateTime.Now;
                    UpdateValueFromPropertyInfo();
                }
            }
            catch (Exception) { UpdateValueFromPropertyInfo(); }
        }

        return Value;
    }

    /// <summary>
    /// Unlike UpdateValueFromPropertyInfo, this throws when the node, the property or its getter is
    /// missing instead of leaving Value as it was.
    /// </summary>
    public object GetValueViaPropertyInfo()
    {
        if (NodeObject != null)
        {
            if (PropertyInfo != null)
            {
                if (PropertyInfo.CanRead)
                {
                    return PropertyInfo.GetValue(NodeObject);
                }
                throw new KeyNotFoundException($"Unable to GetValueViaPropertyInfo for {Name} in node {NodeObject}");
            }
            throw new NullReferenceException($"{nameof(PropertyInfo)} is null for {Name} in node {NodeObject}");
        }
        throw new NullReferenceException($"{nameof(NodeObject)} is null for {Name} in node {NodeObject}");
    }

    /// <summary>
    /// Any failure, including an exception from the getter, is swallowed and Value keeps its
    /// previous content.
    /// </summary>
    public void UpdateValueFromPropertyInfo()
    {
        try
        {
            if (NodeObject != null)
            {
                if (PropertyInfo.CanRead)
                {
                    Value = PropertyInfo.GetValue(NodeObject);
                    return;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void Overwrite(NodeSettingData sd1)
    {
        if (sd1 == null)
        {
            return;
        }

        // Converts the other setting's value to this setting's type; when the conversion gives
        // null, a new instance of ValueType is used instead.
        object val = SerCheck.ConvertSettings(sd1?.Value, ValueType) ?? Reflector.CreateInstance(ValueType);

        SetValue(val);
    }

    /// <summary>
    /// Writes the live property rather than the cached Value; an unreadable property writes
    /// nothing.
    /// </summary>
    public void SerializeValue(Utf8JsonWriter writer, JsonSerializerOptions options)
    {
        if (PropertyInfo.CanRead)
        {
            object value = PropertyInfo.GetValue(NodeObject);
            if (Attribute.Translate)
            {
                if (value is string str)
                {
                    value = TranslationBracketWrapperHelper.Wrap(str);
                }
            }
            // Untyped settings keep their concrete runtime type through the type-preserving
            // converter.
            if ((ValueType == typeof(object) || ValueType == typeof(List<object>)))
            {
                writer.WritePropertyName(Name);
                NorsavanSerializer.TypePreservingConverter.Write(writer, value, options);
            }
            else
            {
                NorsavanSerializer.WriteValue(writer, Name, value, options);
            }
        }
    }


    public void DeserializeValue(ref Utf8JsonReader reader, JsonSerializerOptions options)
    {
        object value = null;

        if ((ValueType == typeof(object) || ValueType == typeof(List<object>)))
        {
            value = NorsavanSerializer.TypePreservingConverter.Read(ref reader, typeof(object), options);
        }
        else
        {
            // A typed null read becomes a new instance of ValueType; an untyped null stays null,
            // and SetValue then ignores it.
            value = NorsavanSerializer.ReadValue(ValueType, ref reader, options) ?? Reflector.CreateInstance(ValueType);
        }
        // Unwrapping mirrors the wrapping done in SerializeValue.
        if (Attribute.Translate)
        {
            if (value is string str)
            {
                value = TranslationBracketWrapperHelper.Unwrap(str);
            }
        }

        SetValue(value);
    }
}
