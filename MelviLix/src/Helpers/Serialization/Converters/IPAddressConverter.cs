using System;
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelviLix.Helpers.Serialization.Converters
{
    public class IPAddressConverter : JsonConverter<IPAddress>
    {
        public override IPAddress Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // An address is stored as its text form, e.g. "192.168.1.10" or "fe80::1".
            var text = reader.GetString();
            return string.IsNullOrEmpty(text) ? null : IPAddress.Parse(text);
        }

        public override void Write(Utf8JsonWriter writer, IPAddress value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString());
        }
    }
}
