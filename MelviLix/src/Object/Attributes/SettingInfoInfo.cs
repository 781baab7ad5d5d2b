/*
 * Pairs a setting's attribute with its reflected property and exposes the attribute's metadata as
 * read-only properties; Reflector builds one per property and caches them per type. It is the
 * single path for a setting's value: reflection reads and writes with conversion to the property
 * type, and the JSON member named after the setting. Translation brackets are added and removed,
 * and object-valued settings get type-preserving handling. The metadata getters assume Attribute
 * is set, which holds after the parameterized constructor or Init.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using MelviLix.Helpers.Serialization;
using MelviLix.Helpers.Translations;
using MelviLix.Object.Namespace;

namespace MelviLix.Object.Attributes
{
    /// <summary>
    /// The combination of the attribute and the field.
    /// </summary>
    [Serializable]
    public class SettingInfoInfo
    {
        /// <summary>
        /// SettingData.Init copies this reference, so data objects share the cached attribute
        /// instance.
        /// </summary>
        [JsonIgnore]
        public SettingInfoAttribute Attribute;

        /// <summary>
        /// Not serialized; CanWrite reports false whenever it is null.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public PropertyInfo PropertyInfo;

        public SettingInfoInfo()
        {
        }

        public SettingInfoInfo(string name, SettingInfoAttribute car, PropertyInfo propertyInfo)
        {
            Attribute = car;
            Name = name;
            ValueType = propertyInfo.PropertyType;
            PropertyInfo = propertyInfo;
        }

        public override string ToString()
        {
            return Type + " " + Name;
        }

        [JsonIgnore]
        public string Name { get; set; }

        [JsonIgnore]
        public Type ValueType { get; set; }

        [JsonIgnore]
        private bool CanSet => PropertyInfo.CanWrite;

        public string DisplayName
        {
            get { return !string.IsNullOrEmpty(Attribute.DisplayName) ? Attribute.DisplayName : Name; }
        }

        public string Description
        {
            get { return Attribute.Description; }
        }

        public string Category
        {
            get { return Attribute.Category; }
        }

        public string Validator
        {
            get { return Attribute.Validator; }
        }

        public object DefaultValue
        {
            get { return Attribute.DefaultValue; }
        }

        public bool PasswordField
        {
            get { return Attribute.PasswordField; }
        }

        public string FilterPropertyName
        {
            get { return Attribute.FilterPropertyName; }
        }

        public object FilterPropertyValue
        {
            get { return Attribute.FilterPropertyValue; }
        }

        public string Editor
        {
            get { return Attribute.Editor; }
        }

        public string ConfigControl
        {
            get { return Attribute.ConfigControl; }
        }

        public string ObjectReferenceTypeFilter
        {
            get { return Attribute.ObjectReferenceTypeFilter; }
        }

        public bool ReadOnly
        {
            get { return Attribute.ReadOnly; }
        }

        public bool Hidden
        {
            get { return Attribute.Hidden; }
        }

        public bool TemplateSettable
        {
            get { return Attribute.TemplateSettable; }
        }

        public bool Translate
        {
            get { return Attribute.Translate; }
        }

        public List<string> ObjectReferenceTypes
        {
            get
            {
                var list = new List<string>();

                // Splits on semicolons and trims, e.g. " A; B " gives ["A", "B"]; an empty or null
                // filter gives an empty list.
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

        public string Type
        {
            get { return Reflector.GetTypeString(ValueType); }
        }

        public string OldSerName
        {
            get { return Attribute.OldSerName; }
        }

        public bool ClientOnly
        {
            get { return Attribute.ClientOnly; }
        }

        public bool FodyInclude
        {
            get { return Attribute.FodyInclude; }
        }

        /// <summary>
        /// False when PropertyInfo is missing or the property has no setter.
        /// </summary>
        public bool CanWrite => PropertyInfo?.CanWrite ?? false;

        public void Init(SettingInfoInfo car)
        {
            // Copies references, not values, so the new object shares the attribute and the
            // PropertyInfo.
            Attribute = car.Attribute;
            ValueType = car.ValueType;
            PropertyInfo = car.PropertyInfo;
            Name = car.Name;
        }

        public object GetEditor()
        {
            // An explicit Editor name on the setting wins over an EditorAttribute on the value
            // type. The name is looked up in NORSAVANConfig.Editors, and an unresolved name makes
            // CreateInstance return null.
            if (!string.IsNullOrEmpty(Editor))
            {
                var editor = System.Type.GetType($"NORSAVANConfig.Editors.{Editor}, NORSAVANConfig, Version=2.0.0.0, Culture=neutral, PublicKeyToken=null");
                return Reflector.CreateInstance(editor);
            }
            var editorAttributes = ValueType?.GetCustomAttributes(typeof(EditorAttribute), true);
            if (editorAttributes is { Length: > 0 })
            {
                // Only the first EditorAttribute found is used, inherited ones included, so
                // GenericObject subclasses get the base class's editor unless they declare their
                // own.
                var typeInfo = ((EditorAttribute)editorAttributes[0]).Type;
                return Reflector.CreateInstance(typeInfo);
            }
            return null;
        }

        public void SetValueViaPropertyInfo(object obj, object value)
        {
            if (PropertyInfo.CanWrite)
            {
                // Nullable properties convert to their underlying type, e.g. an int? property
                // given 5L receives 5; read-only properties are skipped without error.
                var type = Nullable.GetUnderlyingType(PropertyInfo.PropertyType) ?? PropertyInfo.PropertyType;
                object convertedValue = null;
                if (value != null)
                {
                    if (type.IsEnum)
                    {
                        // Enums accept names case-insensitively or numbers, e.g. "red" or 2. Other
                        // IConvertible types go through Convert.ChangeType with the invariant
                        // culture, so "1.5" becomes 1.5 on any machine locale.
                        convertedValue = value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
                    }
                    else if (typeof(IConvertible).IsAssignableFrom(type))
                    {
                        convertedValue = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Other values are assigned as given, so the property setter must accept
                        // their runtime type.
                        convertedValue = value;
                    }
                }
                // Null reaches the setter unchanged; reference and nullable properties are
                // cleared, and non-nullable value types receive their default.
                PropertyInfo.SetValue(obj, convertedValue);
            }
        }

        public object GetValue(object genericObject)
        {
            return PropertyInfo.GetValue(genericObject);
        }

        public void Serialize(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            // Wrap translations explicitly
            if (Translate && value is string text)
            {
                // Translated strings are wrapped here and unwrapped again in Deserialize, so the
                // two steps stay paired.
                value = TranslationBracketWrapperHelper.Wrap(text);
            }
            // Special handling for object and List<object> to preserve types
            if (ValueType == typeof(object) || ValueType == typeof(List<object>))
            {
                // object and List<object> settings use the type-preserving converter so runtime
                // types survive a round trip; Deserialize chooses the same converter by the same
                // test.
                writer.WritePropertyName(Name);
                NorsavanSerializer.TypePreservingConverter.Write(writer, value, options);
            }
            else
            {
                NorsavanSerializer.WriteValue(writer, Name, value, options);
            }
        }
        public void Deserialize(ref Utf8JsonReader reader, JsonSerializerOptions options, object obj, Func<string, object, object> postDeserializationOperation = null)
        {
            object convertedValue;
            // Use the special deserializer for object and List<object>
            if (ValueType == typeof(object) || ValueType == typeof(List<object>))
            {
                convertedValue = NorsavanSerializer.TypePreservingConverter.Read(ref reader, typeof(object), options);
            }
            else
            {
                // A value that reads as null is replaced by a fresh default, e.g. an empty string,
                // so JSON null clears the property only when CreateInstance also returns null.
                convertedValue = NorsavanSerializer.ReadValue(ValueType, ref reader, options) ?? Reflector.CreateInstance(ValueType);
            }

            // Unwrap translations explicitly
            if (Translate && convertedValue is string text)
            {
                convertedValue = TranslationBracketWrapperHelper.Unwrap(text);
            }

            if (postDeserializationOperation != null)
            {
                // The hook runs after unwrapping, so GenericObject.ConvertSetting sees the final
                // text.
                convertedValue = postDeserializationOperation(Name, convertedValue);
            }
            SetValueViaPropertyInfo(obj, convertedValue);
        }
    }
}
