/*
 * Stores an untyped ArrayList as a JSON array in which each non-null item is wrapped as an object.
 * The wrapper holds "$type", the string Reflector builds for the item's runtime type, and
 * "$value", the item serialized under that type. Read reverses this by resolving each "$type" and
 * deserializing "$value" into it, so mixed items come back as their own types rather than as
 * JsonElement. Null items are written and read as bare JSON nulls.
 */
using MelviLix.Object.Namespace;
using System;
using System.Collections;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization.Converters
{
    public class ArrayListConverter : JsonConverter<ArrayList>
    {
        public override ArrayList Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            ArrayList values = new ArrayList();
            try
            {
                // Buffering the whole array in a JsonDocument also moves the reader past the
                // array's end, which a converter's Read must do.
                using var doc = JsonDocument.ParseValue(ref reader);
                JsonElement docRoot = doc.RootElement;
                var docArray = docRoot.EnumerateArray();
                while (docArray.MoveNext())
                {
                    JsonElement element = docArray.Current;
                    if (element.ValueKind == JsonValueKind.Null)
                    {
                        values.Add(null); // Handle null values
                        continue;
                    }

                    // Every non-null element must be an object with both "$type" and "$value";
                    // GetProperty throws when either is missing.
                    string typeName = element.GetProperty("$type").GetString()!;
                    var textValue = element.GetProperty("$value");
                    Type objectType = Reflector.ResolveTypeString(typeName);
                    object ob = JsonSerializer.Deserialize(textValue.GetRawText(), objectType, options);
                    values.Add(ob);
                }
            }
            catch (Exception ex)
            {
                // A failure is reported and the items read so far are returned, so one bad element
                // shortens the list instead of failing the surrounding document.
                NorsavanSerializer.ReportDeserializationError(nameof(ArrayListConverter), ex);
            }
            return values;
        }

        public override void Write(Utf8JsonWriter writer, ArrayList value, JsonSerializerOptions options)
        {
            writer.WriteStartArray();

            foreach (var item in value)
            {
                if (item == null)
                {
                    writer.WriteNullValue();
                }
                else
                {
                    Type itemType = item.GetType();
                    writer.WriteStartObject();
                    writer.WriteString("$type", Reflector.GetTypeString(itemType));
                    writer.WritePropertyName("$value");
                    // Passing itemType rather than object makes "$value" carry the members of the
                    // runtime type, which Read restores through the recorded "$type".
                    JsonSerializer.Serialize(writer, item, itemType, options);
                    writer.WriteEndObject();
                }
            }
            writer.WriteEndArray();
        }
    }
}
