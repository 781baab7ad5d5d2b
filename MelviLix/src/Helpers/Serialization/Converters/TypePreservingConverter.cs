/*
 * Preserves the runtime type of values held in object-typed members and in List<object>. Write
 * wraps a non-null value as an object with "$type", taken from Reflector.GetTypeString, and
 * "$value". For any List<>, each non-null item inside "$value" is wrapped the same way. Read
 * unwraps this shape by resolving "$type" and deserializing "$value" into that type. Non-object
 * tokens and objects without "$type" are passed through without type restoration, and any failure
 * while reading is reported and yields null.
 */
using MelviLix.Object.Namespace;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization.Converters
{
    /// <summary>
    /// Converter class for object types AND List of Object types
    /// </summary>
    public class TypePreservingConverter : JsonConverter<object>
    {
        public override bool CanConvert(Type typeToConvert)
        {
            // Only object and List<object> match as declared types. A typed list such as List<int>
            // reaches this converter only when it is stored in an object member.
            return typeToConvert == typeof(object) || (typeToConvert.IsGenericType &&
                typeToConvert.GetGenericTypeDefinition() == typeof(List<>)
                && typeToConvert.GetGenericArguments().SingleOrDefault() == typeof(object));
        }

        public override object? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            try
            {

                // Numbers, strings, booleans, nulls and arrays go to NorsavanSerializer.ReadValue
                // with the target type.
                if (reader.TokenType != JsonTokenType.StartObject)
                {
                    // Fallback: handle primitive values, arrays without $type
                    return NorsavanSerializer.ReadValue(typeToConvert, ref reader, options);
                }

                using JsonDocument doc = JsonDocument.ParseValue(ref reader);

                if (!doc.RootElement.TryGetProperty("$type", out JsonElement typeElement))
                {
                    // An object without "$type" is deserialized into the requested type using the
                    // options from GetNonObjectConverterOptions.
                    return JsonSerializer.Deserialize(doc.RootElement.GetRawText(), typeToConvert, NorsavanSerializer.GetNonObjectConverterOptions(options));
                }

                string typeString = typeElement.GetString();
                Type? type = Reflector.ResolveTypeString(typeString);

                // An unresolvable name throws here, the catch below reports it, and the value
                // reads as null.
                if (type == null)
                    throw new JsonException("Unable to find type: " + typeString);

                if (doc.RootElement.TryGetProperty("$value", out var valueElement))
                {
                    // For example, a List<object> holding 3 and "a" is written as the list's
                    // "$type" plus a "$value" array of two wrapped items. Reading creates that
                    // list type and deserializes each item into its own resolved type.
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var list = (System.Collections.IList)Activator.CreateInstance(type)!;
                        Type itemType = type.GetGenericArguments()[0];

                        foreach (var element in valueElement.EnumerateArray())
                        {
                            if (element.ValueKind == JsonValueKind.Object &&
                                element.TryGetProperty("$type", out var itemTypeElement))
                            {
                                Type? actualItemType = Reflector.ResolveTypeString(itemTypeElement.GetString());
                                var innerValue = element.GetProperty("$value");
                                // A wrapped item falls back to the list's declared item type when
                                // its "$type" does not resolve. It is read with the caller's
                                // options, while Write serializes list items with the non-object
                                // options.
                                list.Add(JsonSerializer.Deserialize(innerValue.GetRawText(), actualItemType ?? itemType, options));
                            }
                            else
                            {
                                // Unwrapped elements, including the JSON nulls Write emits for
                                // null items, are read straight into the list's item type.
                                list.Add(JsonSerializer.Deserialize(element.GetRawText(), itemType, NorsavanSerializer.GetNonObjectConverterOptions(options)));
                            }
                        }

                        return list;
                    }
                    else
                    {
                        return JsonSerializer.Deserialize(valueElement.GetRawText(), type, NorsavanSerializer.GetNonObjectConverterOptions(options));
                    }
                }

                // This is reached when "$type" resolves but "$value" is absent.
                throw new JsonException("Malformed type-preserving object");
            }
            catch (Exception ex)
            {
                NorsavanSerializer.ReportDeserializationError(nameof(TypePreservingConverter), ex);
                return null;
            }
        }


        public override void Write(Utf8JsonWriter writer, object? value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            Type type = value.GetType();

            writer.WriteStartObject();
            writer.WriteString("$type", Reflector.GetTypeString(type));
            writer.WritePropertyName("$value");

            // Only List<> gets per-item wrapping. Other collections and arrays are serialized
            // whole under the outer tag, so their items' runtime types are not recorded.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                writer.WriteStartArray();

                foreach (var item in (System.Collections.IEnumerable)value)
                {
                    if (item == null)
                    {
                        writer.WriteNullValue();
                        continue;
                    }

                    writer.WriteStartObject();
                    writer.WriteString("$type", Reflector.GetTypeString(item.GetType()));
                    writer.WritePropertyName("$value");
                    JsonSerializer.Serialize(writer, item, item.GetType(), NorsavanSerializer.GetNonObjectConverterOptions(options));
                    writer.WriteEndObject();
                }

                writer.WriteEndArray();
            }
            else
            {
                JsonSerializer.Serialize(writer, value, type, NorsavanSerializer.GetNonObjectConverterOptions(options));
            }

            writer.WriteEndObject();
        }
    }
}
