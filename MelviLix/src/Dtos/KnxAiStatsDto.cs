/*
 * Carries four counts read from snake_case JSON keys; a missing key leaves its count at zero, the
 * int default.
 */
using System.Text.Json.Serialization;

namespace MelviLix.Dtos;

public record KnxAiStatsDto
{
    [JsonPropertyName("input_count")]
    public int InputCount { get; set; }

    [JsonPropertyName("output_count")]
    public int OutputCount { get; set; }

    [JsonPropertyName("paired_count")]
    public int PairedCount { get; set; }

    [JsonPropertyName("templated_count")]
    public int TemplatedCount { get; set; }
}
