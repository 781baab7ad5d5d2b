/*
 * Streams a NodeHost and its subtypes as a JSON object whose properties the host reads and writes
 * itself. Read creates an instance of the requested type up front. If that gives null, a
 * "SimpleType" property names the type to create. Every property is then offered to the host's
 * Deserialize, and any property it declines is skipped. Write only adds the object braces around
 * the host's own Serialize output.
 */
using System;
using System.Text.Json;
using System.Linq;
using System.Text;
using MelviLix.Node.Common;
using MelviLix.Object.Namespace;

namespace MelviLix.Helpers.Serialization.Converters
{
    [Obsolete("Should be removed and replaced with serializer class NodeItemDto")]
    public class NodeHostConverter : System.Text.Json.Serialization.JsonConverter<NodeHost>
    {
        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(NodeHost).IsAssignableFrom(typeToConvert);
        }
        public override NodeHost? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            NodeHost? host = (NodeHost?)Reflector.CreateInstance(typeToConvert);
            // The loop returns when it reaches the object's EndObject; running out of tokens
            // before that returns null.
            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    return host;
                }
                if (reader.TokenType != JsonTokenType.PropertyName)
                {
                    return null;
                }

                string? propertyName = reader.GetString();
                reader.Read();

                // A subtype is chosen only when no instance was made up front, and properties seen
                // before "SimpleType" are skipped. For example, reading
                // {"A":1,"SimpleType":"X","B":2} into an abstract type skips A, creates an X, and
                // passes both SimpleType and B to it.
                if (host == null)
                {
                    //Determine the type of the object for conversion
                    if (propertyName == "SimpleType")
                    {
                        string? stype = reader.GetString();
                        if (!string.IsNullOrEmpty(stype))
                        {
                            Type itemType = Reflector.ResolveTypeString(stype);
                            if (itemType != null)
                            {
                                host = (NodeHost?)Reflector.CreateInstance(itemType);
                            }
                        }
                    }
                }
                if (host != null)
                {
                    // If the host isn't null, pass the data to it for deserialization
                    if (!host.Deserialize(propertyName, ref reader, options))
                    {
                        // A false result counts as an unhandled property. Skip steps over its
                        // value, including a whole nested object or array, so the next Read lands
                        // on a property name.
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

        public override void Write(Utf8JsonWriter writer, NodeHost host, JsonSerializerOptions options)
        {

            writer.WriteStartObject();
            // Read can pick a subtype only if Serialize writes a "SimpleType" property, because no
            // type tag is added here.
            host.Serialize(writer, options);
            writer.WriteEndObject();
        }
    }
}
