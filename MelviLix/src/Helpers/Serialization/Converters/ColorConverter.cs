using System;
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization.Converters
{
    /// <summary>
    /// JSON converter for MelviLix.Drawing.Color. It writes the same object form as
    /// GenericObjectConverter ("$type" followed by the settings), so either converter reads what the
    /// other wrote. It also reads the text form of the Color type converter: "A; R; G; B", a system
    /// color name, or an empty string for an empty color.
    /// </summary>
    public class ColorConverter : JsonConverter<Drawing.Color>
    {
        public override Drawing.Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Null:
                    return null;
                case JsonTokenType.String:
                    return (Drawing.Color)TypeDescriptor.GetConverter(typeof(Drawing.Color)).ConvertFrom(reader.GetString() ?? "");
                case JsonTokenType.StartObject:
                    var color = new Drawing.Color();
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonTokenType.EndObject)
                        {
                            return color;
                        }

                        if (reader.TokenType != JsonTokenType.PropertyName)
                        {
                            throw new JsonException($"{nameof(ColorConverter)}: unexpected token {reader.TokenType}.");
                        }

                        string propertyName = reader.GetString();
                        reader.Read();
                        if (propertyName == "$type" || !color.Deserialize(propertyName, ref reader, options))
                        {
                            reader.Skip();
                        }
                    }

                    throw new JsonException($"{nameof(ColorConverter)}: incomplete object.");
                default:
                    throw new JsonException($"{nameof(ColorConverter)}: cannot read a color from {reader.TokenType}.");
            }
        }

        public override void Write(Utf8JsonWriter writer, Drawing.Color value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            writer.WriteString("$type", value.TypeString);
            value.Serialize(writer, options, NORSAVANSerializerContextEnum.Default);
            writer.WriteEndObject();
        }
    }
}
