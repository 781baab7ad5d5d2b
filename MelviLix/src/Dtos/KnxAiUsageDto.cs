/*
 * Holds token counts and a cost read from camelCase JSON keys.
 */
using System.Text.Json.Serialization;

namespace MelviLix.Dtos;

public record KnxAiUsageDto
{
    /// <summary>
    /// Every member is nullable, so an absent key stays null instead of reading as zero.
    /// </summary>
    [JsonPropertyName("promptTokens")]
    public long? PromptTokens { get; set; }

    [JsonPropertyName("completionTokens")]
    public long? CompletionTokens { get; set; }

    [JsonPropertyName("totalTokens")]
    public long? TotalTokens { get; set; }

    [JsonPropertyName("cost")]
    public decimal? Cost { get; set; }
}
