/*
 * Reads and writes a List<T> of SimpleObject subtypes as a JSON array of objects. Write serializes
 * each item under its runtime type, so subclass members are included. Read builds each element
 * with ReadArrayObject. That method starts with a T and replaces it with the subtype named by a
 * "SimpleType" property when that type derives from T.
 */
using MelviLix.Object;
using MelviLix.Object.Namespace;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;


namespace MelviLix.Helpers.Serialization.Converters
{
    // Handles List<SimpleObject> or List<SubClassOfSimpleObject>
    public class SimpleObjectListConverter<T> : JsonConverter<List<T>> where T : SimpleObject
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(List<T>).IsAssignableFrom(typeToConvert);
        }

        
        public override List<T> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            List<T> resultList = new List<T>();
            // Starting on StartArray, each Read moves to the next element's StartObject, so an
            // empty array meets EndArray at once and gives an empty list.
            while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
            {
                resultList.Add((T)ReadArrayObject(ref reader, typeof(T), options));
            }
            return resultList;
        }
        private object? ReadArrayObject(ref Utf8JsonReader reader, Type ot, JsonSerializerOptions options)
        {
            try
            {
                // The instance is created before any property is read, so properties that come
                // before "SimpleType" go to this T.
                T? item = (T?)Reflector.CreateInstance(ot);
                while (reader.Read())
                {
                    if (reader.TokenType == JsonTokenType.EndObject) return item;

                    if (reader.TokenType != JsonTokenType.PropertyName) return null; // unexpected token; abort

                    string? propertyName = reader.GetString();
                    reader.Read();

                    // The SimpleType that Write puts first names the item's own type
                    if (propertyName == "SimpleType" && Reflector.ResolveTypeString(reader.GetString()) is Type itemType && ot.IsAssignableFrom(itemType))
                    {
                        // Unlike SimpleObjectConverter, the replacement is made even when an
                        // instance already exists, and values passed to the earlier instance are
                        // dropped. The resolved type must be assignable to T; any other type
                        // string leaves the current item in place.
                        item = (T?)Reflector.CreateInstance(itemType);
                    }

                    // If the item isn't null, pass the data to it for deserialization
                    if (item != null)
                    {
                        if (!item.Deserialize(propertyName, ref reader, options))
                        {
                            reader.Skip();
                        }
                    }
                    else
                    {
                        reader.Skip();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is printed and then rethrown, so one bad element fails the whole
                // list.
                Console.WriteLine(ex);
                throw;
            }
            return null;
        }

        public override void Write(Utf8JsonWriter writer, List<T> list, JsonSerializerOptions options)
        {
            writer.WriteStartArray();
            foreach (T? item in list)
            {
                // Serializing under item.GetType() rather than T routes each item through the
                // handling for its own class, so subclass data is written.
                JsonSerializer.Serialize(writer, item, item.GetType(), options);
                
            }
            writer.WriteEndArray();
        }

       
    }
}
