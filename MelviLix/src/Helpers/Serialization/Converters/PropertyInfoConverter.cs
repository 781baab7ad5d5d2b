/*
 * Converts a PropertyInfo through a surrogate made of plain strings. Write records the property
 * name and the assembly-qualified names of its declaring and property types. Read deserializes
 * those strings and finds the property again by name on the resolved declaring type.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using MelviLix.Object.Namespace;


namespace MelviLix.Helpers.Serialization.Converters
{
    public class PropertyInfoConverter : JsonConverter<PropertyInfo>
    {
        public override PropertyInfo? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Use a surrogate model
            var serializablePropertyInfo = JsonSerializer.Deserialize<SerializablePropertyInfo>(ref reader, options);

            // A JSON null gives a null surrogate, and so a null result.
            return serializablePropertyInfo?.GetPropertyInfo();
        }

        public override void Write(Utf8JsonWriter writer, PropertyInfo value, JsonSerializerOptions options)
        {
            var serializablePropertyInfo = new SerializablePropertyInfo(value);
            JsonSerializer.Serialize(writer, serializablePropertyInfo, options);
        }
    }

    public class SerializablePropertyInfo
    {
        public string PropertyName { get; set; }
        public string? DeclaringTypeName { get; set; }
        public string PropertyTypeName { get; set; }

        public SerializablePropertyInfo() { }  // Needed for deserialization

        public SerializablePropertyInfo(PropertyInfo property)
        {
            PropertyName = property.Name;
            // DeclaringTypeName is the only type name that GetPropertyInfo uses to locate the
            // property.
            DeclaringTypeName = property?.DeclaringType?.AssemblyQualifiedName;
            PropertyTypeName = property.PropertyType.AssemblyQualifiedName;
        }

        public PropertyInfo? GetPropertyInfo()
        {
            
            // Resolve the type using the class's type resolver method
            return Reflector.ResolveTypeString(DeclaringTypeName)?.GetProperty(PropertyName);
        }
    }
}
