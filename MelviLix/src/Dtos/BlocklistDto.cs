/*
 * Holds one blocklist entry for JSON exchange: an IP address, its numeric id and the UTC time it
 * was last blocked.
 */
#nullable disable
using System;
using System.Net;
using System.Text.Json.Serialization;

namespace MelviLix.Dtos
{
    public record BlocklistDto
    {
        [JsonPropertyName("id")]
        public long Id { get; set; }

        [JsonPropertyName("address")]
        public IPAddress Address { get; set; }

        [JsonPropertyName("lastBlockedUtc")]
        public DateTime LastBlockedUtc { get; set; }
    }
}
