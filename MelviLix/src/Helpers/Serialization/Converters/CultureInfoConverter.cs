/*
 * Serializes a CultureInfo as its culture name string and rebuilds it from that name with the
 * CultureInfo constructor.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization.Converters
{
    public class CultureInfoConverter : JsonConverter<CultureInfo>
    {
        public override CultureInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var cultureName = reader.GetString();
            // A JSON null gives the invariant culture, while a name the runtime does not know
            // makes the constructor throw CultureNotFoundException.
            return cultureName != null ? new CultureInfo(cultureName) : CultureInfo.InvariantCulture;
        }

        public override void Write(Utf8JsonWriter writer, CultureInfo value, JsonSerializerOptions options)
        {
            // Write only the culture name, not the entire object
            writer.WriteStringValue(value.Name);
        }
    }
}
