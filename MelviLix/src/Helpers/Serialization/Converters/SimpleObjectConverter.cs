/*
 * Streams SimpleObject and its non-generic subclasses as JSON objects whose properties the object
 * reads and writes itself. Read creates the requested type up front when it is concrete. Otherwise
 * it waits for a "SimpleType" property naming the type to create. Each property is offered to the
 * item's Deserialize, and declined ones are skipped. Write only adds the object braces around the
 * item's own Serialize output.
 */
using MelviLix.Object;
using MelviLix.Object.Namespace;
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace MelviLix.Helpers.Serialization.Converters
{
    public class SimpleObjectConverter : JsonConverter<SimpleObject>
    {
        public override bool CanConvert(Type typeToConvert)
        {
            // Skip generic types here for other JsonConverters to handle
            if (typeToConvert.IsGenericType) return false;

            // Any SimpleObject or non-generic subclass is accepted, so one converter instance
            // serves the whole hierarchy.
            return typeof(SimpleObject).IsAssignableFrom(typeToConvert);
        }
        public override SimpleObject? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            SimpleObject? item = null;
            // For a concrete target the instance is fixed here, so a "SimpleType" in the JSON does
            // not change the type. Only an abstract target takes its type from that property.
            if (!typeToConvert.IsAbstract)
            {
                //Create a default object for the type for properties that are null
                item = (SimpleObject?)Reflector.CreateInstance(typeToConvert);
            }

            // Read through the JSON tokens
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return item;
                }

                if (reader.TokenType != JsonTokenType.PropertyName)
                {
                    return null; // unexpected token; abort
                }

                string? propertyName = reader.GetString();
                reader.Read();

                // When the item is created from "SimpleType", that same property is also passed to
                // the new item's Deserialize below. Properties that came before it were already
                // skipped.
                if (item == null)
                {
                    if(propertyName == "SimpleType")
                    {
                        string? itemTypeString = reader.GetString();
                        if (!string.IsNullOrEmpty(itemTypeString))
                        {
                            Type? itemType = Reflector.ResolveTypeString(itemTypeString);
                            if (itemType != null)
                            {
                                item = (SimpleObject?)Reflector.CreateInstance(itemType);
                            }
                        }
                    }
                }
                // If the item isn't null, pass the data to it for deserialization
                if (item != null)
                {
                    if(!item.Deserialize(propertyName, ref reader, options))
                    {
                        // A false result counts as an unhandled property, and Skip consumes its
                        // value, including any nested object or array.
                        reader.Skip();
                    }
                }
                else
                {
                    reader.Skip();
                }
            }
            return null;

        }

        public override void Write(Utf8JsonWriter writer, SimpleObject simpleObject, JsonSerializerOptions options)
        {
            
            writer.WriteStartObject();
            // Because no type tag is added here, Read can restore a subtype only if Serialize
            // writes a "SimpleType" property.
            simpleObject.Serialize(writer, options);
            writer.WriteEndObject();
        }
    }
}
