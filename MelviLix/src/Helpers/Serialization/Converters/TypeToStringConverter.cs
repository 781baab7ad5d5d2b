/*
 * Writes a Type as its assembly-qualified name and reads it back through
 * Reflector.ResolveTypeString, so a Type round-trips as a single JSON string.
 */
using MelviLix.Object.Namespace;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization.Converters
{
    public class TypeToStringConverter : JsonConverter<Type>
    {
        public override void Write(Utf8JsonWriter writer, Type value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.AssemblyQualifiedName);
        }

        public override Type? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // A JSON null gives a null string, which is passed to ResolveTypeString unchanged.
            string? value = reader.GetString();
            return Reflector.ResolveTypeString(value);
        }
    }
}
