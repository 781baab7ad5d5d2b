/*
 * Shapes a KNX import request as a list of objects, each with path, address, name and Dpt strings
 * bound to lowercase JSON keys.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MelviLix.Dtos
{
    public record KnxImportMappingRequest
    {
        /// <summary>
        /// No initializer, so this stays null unless the payload or caller sets it.
        /// </summary>
        public List<KnxImportDto> Objects { get; set; }
    }

    public record KnxImportDto
    {
        [JsonPropertyName("path")]
        public string Path { get; set; }

        [JsonPropertyName("address")]
        public string Address { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("dpt")]
        public string Dpt { get; set; }
    }
}
