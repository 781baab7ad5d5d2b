/*
 * Top-level JSON reply that bundles a request id, the usage and stats records, and two suggestion
 * lists.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace MelviLix.Dtos;

public record KnxImportMappingResponse
{
    [JsonPropertyName("requestId")]
    public string? RequestId { get; set; }

    [JsonPropertyName("usage")]
    public KnxAiUsageDto? Usage { get; set; }

    [JsonPropertyName("stats")]
    public KnxAiStatsDto? Stats { get; set; }

    /// <summary>
    /// Controls and Statuses share one element type, and either list stays null when its key is
    /// absent.
    /// </summary>
    [JsonPropertyName("controls")]
    public List<KnxImportSuggestionDto>? Controls { get; set; }

    [JsonPropertyName("statuses")]
    public List<KnxImportSuggestionDto>? Statuses { get; set; }
}
