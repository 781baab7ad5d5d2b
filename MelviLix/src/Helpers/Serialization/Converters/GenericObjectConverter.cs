/*
 * Reads and writes GenericObject and its subtypes as JSON objects tagged with a "$type" string.
 * Write emits the tag first and then lets the object write its own properties under the context
 * given to the constructor. Read buffers the object, picks the concrete type from the tag or falls
 * back to the requested type, and creates it through GenericObject.CreateObject. It then feeds
 * each remaining property to the instance one at a time, so a property that fails is reported
 * without losing the others.
 */
using MelviLix.Object;
using MelviLix.Object.Namespace;
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization.Converters
{
    public class GenericObjectConverter(NORSAVANSerializerContextEnum context) : JsonConverter<GenericObject>
    {
        /// <summary>
        /// Only Write uses this context; Read does not pass it on.
        /// </summary>
        private readonly NORSAVANSerializerContextEnum _context = context;

        /// <summary>
        /// Overriding CanConvert lets this one converter serve every type derived from
        /// GenericObject, not only GenericObject itself.
        /// </summary>
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(GenericObject).IsAssignableFrom(typeToConvert);
        }

        public override GenericObject? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                return null;
            }

            using JsonDocument document = JsonDocument.ParseValue(ref reader);
            // Because the whole object is buffered, "$type" is found even when it is not the first
            // property.
            Type objectType = typeToConvert;
            string? storedTypeName = null;

            if (document.RootElement.TryGetProperty("$type", out JsonElement typeValue))
            {
                storedTypeName = typeValue.GetString();
                if (!string.IsNullOrEmpty(storedTypeName))
                {
                    Type? resolvedType = Reflector.ResolveTypeString(storedTypeName);
                    if (resolvedType != null)
                    {
                        objectType = resolvedType;
                    }
                }
            }

            // An abstract target with no usable tag, such as an abstract base whose "$type" is
            // missing or does not resolve, is reported and read as null.
            if (objectType.IsAbstract)
            {
                NorsavanSerializer.ReportDeserializationError(nameof(GenericObjectConverter),
                    new JsonException($"Stored type '{storedTypeName}' did not resolve to a concrete type for {typeToConvert}."));
                return null;
            }

            GenericObject instance = GenericObject.CreateObject(objectType)
                ?? throw new JsonException($"{nameof(GenericObjectConverter)}: could not create an instance of {objectType}.");

            foreach (JsonProperty property in document.RootElement.EnumerateObject())
            {
                if (property.Name == "$type") continue;

                try
                {
                    // Each property value is re-encoded into its own buffer so that
                    // instance.Deserialize can be given a ref Utf8JsonReader, which a JsonElement
                    // cannot supply. The new reader copies the caller's trailing-comma, comment
                    // and depth settings.
                    byte[] data = JsonSerializer.SerializeToUtf8Bytes(property.Value, options);
                    Utf8JsonReader propertyReader = new Utf8JsonReader(data, new JsonReaderOptions
                    {
                        AllowTrailingCommas = options.AllowTrailingCommas,
                        CommentHandling = options.ReadCommentHandling,
                        MaxDepth = options.MaxDepth
                    });
                    // This first Read() places the new reader on the value's first token, which is
                    // where Deserialize starts.
                    propertyReader.Read();
                    instance.Deserialize(property.Name, ref propertyReader, options);
                }
                catch (Exception ex)
                {
                    // The report label joins the converter name, the concrete type and the
                    // property name, and the loop then continues with the next property.
                    NorsavanSerializer.ReportDeserializationError($"{nameof(GenericObjectConverter)}: {objectType}.{property.Name}", ex);
                }
            }

            return instance;
        }

        public override void Write(Utf8JsonWriter writer, GenericObject value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            writer.WriteString("$type", value.TypeString);
            value.Serialize(writer, options, _context);
            writer.WriteEndObject();
        }
    }
}
