/*
 * Json.NET converter that accepts every type and hands the work to GenericObject: reading creates
 * an instance of the requested type and lets it fill itself from a JObject, and writing lets the
 * object fill a new JObject.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelviLix.Object.Namespace
{
    public class GenericObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override bool CanRead => true;
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jo = JObject.Load(reader);
            var converter = objectType;
            if (converter != null)
            {
                var obj = GenericObject.CreateObject(converter);
                obj?.Deserialize(jo, serializer);
                return obj;
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value must be a GenericObject; anything else fails this cast.
            var jo = new JObject();
            ((GenericObject)value).Serialize(jo, serializer);
            jo.WriteTo(writer);
        }
    }
}
