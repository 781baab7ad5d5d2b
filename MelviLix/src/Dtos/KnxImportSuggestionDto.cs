/*
 * Maps the one-letter JSON keys a, s and t onto these properties; each stays null when its key is
 * missing.
 */
using System.Text.Json.Serialization;

namespace MelviLix.Dtos;

public record KnxImportSuggestionDto
{
    [JsonPropertyName("a")]
    public string? Address { get; set; }

    [JsonPropertyName("s")]
    public string? StatusAddress { get; set; }

    [JsonPropertyName("t")]
    public string? Template { get; set; }
}
