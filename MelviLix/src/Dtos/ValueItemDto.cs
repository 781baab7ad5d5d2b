/*
 * Carries one named value of a node item, identified by NodeItemId, with a type string and the
 * value kept as a JsonNode rather than a typed object.
 */
using System;
using System.Text.Json.Nodes;

namespace MelviLix.Dtos
{
    public record ValueItemDto
    {
        long _NodeItemId;
        string _Name;
        string _Type;
        JsonNode _SerializedValue;
        public long NodeItemId { get => _NodeItemId; set => _NodeItemId = value; }
        public string Name { get => _Name; set => _Name = value; }
        public string Type { get => _Type; set => _Type = value; }
        public JsonNode SerializedValue { get => _SerializedValue; set => _SerializedValue = value; }
    }
}
