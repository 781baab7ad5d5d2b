using System;
using System.Text.Json;
using MelviLix.Object;

namespace MelviLix.Node.Common
{
    /// <summary>
    /// JSON form of a host, written and read property by property through NodeHostConverter:
    /// identity, name, notes, media path, media bytes, the node object (with its "$type") and the
    /// subnodes as an array of the same form.
    /// </summary>
    public partial class NodeHost
    {
        public void Serialize(Utf8JsonWriter writer, JsonSerializerOptions options)
        {
            if (Id.HasValue)
            {
                writer.WriteNumber(nameof(Id), Id.Value);
            }

            writer.WriteString(nameof(Guid), Guid);
            writer.WriteString(nameof(Name), Name);
            if (Notes != null)
            {
                writer.WriteString(nameof(Notes), Notes);
            }

            if (MediaPath != null)
            {
                writer.WriteString(nameof(MediaPath), MediaPath);
            }

            if (MediaFile != null)
            {
                writer.WriteBase64String(nameof(MediaFile), MediaFile);
            }

            if (NodeObject != null)
            {
                writer.WritePropertyName(nameof(NodeObject));
                JsonSerializer.Serialize<GenericObject>(writer, NodeObject, options);
            }

            writer.WritePropertyName(nameof(Nodes));
            writer.WriteStartArray();
            foreach (NodeHost node in mNodes)
            {
                writer.WriteStartObject();
                node.Serialize(writer, options);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }

        /// <summary>
        /// Reads the property <paramref name="propName"/> whose value the reader stands on; false
        /// when the property is not one of a host.
        /// </summary>
        public bool Deserialize(string propName, ref Utf8JsonReader reader, JsonSerializerOptions options)
        {
            switch (propName)
            {
                case nameof(Id):
                    Id = reader.TokenType == JsonTokenType.Null ? null : reader.GetInt64();
                    return true;
                case nameof(Guid):
                    Guid = reader.TokenType == JsonTokenType.String && reader.TryGetGuid(out Guid guid) ? guid : Guid.Empty;
                    return true;
                case nameof(Name):
                    Name = reader.GetString();
                    return true;
                case nameof(Notes):
                    Notes = reader.GetString();
                    return true;
                case nameof(MediaPath):
                    MediaPath = reader.GetString();
                    return true;
                case nameof(MediaFile):
                    MediaFile = reader.TokenType == JsonTokenType.Null ? null : reader.GetBytesFromBase64();
                    return true;
                case nameof(NodeObject):
                    using (JsonDocument document = JsonDocument.ParseValue(ref reader))
                    {
                        mNodeObject = ReadNodeObject(document.RootElement, options);
                    }

                    return true;
                case nameof(Nodes):
                    if (reader.TokenType != JsonTokenType.StartArray)
                    {
                        reader.Skip();
                        return true;
                    }

                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                    {
                        if (reader.TokenType != JsonTokenType.StartObject)
                        {
                            reader.Skip();
                            continue;
                        }

                        var node = new NodeHost();
                        while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                        {
                            string name = reader.GetString();
                            reader.Read();
                            if (!node.Deserialize(name, ref reader, options))
                            {
                                reader.Skip();
                            }
                        }

                        AddChild(node);
                    }

                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The node object stored in <paramref name="element"/>; a type that no loaded assembly
        /// defines gives the placeholder node that keeps the JSON.
        /// </summary>
        private static NodeBase ReadNodeObject(JsonElement element, JsonSerializerOptions options)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            return UnresolvedNodePlaceholder.Create(element)
                ?? JsonSerializer.Deserialize<GenericObject>(element.GetRawText(), options) as NodeBase;
        }
    }
}
