/*
 * Describes one node item by id, parent, position index, media path and a raw JSON payload.
 */
using System;
using System.Text.Json;

namespace MelviLix.Dtos;

public record NodeItemDto
{
    public long Id { get; set; }
    public long? ParentId { get; set; }
    public Guid Guid { get; set; }
    public string? Name { get; set; }
    public string? Notes { get; set; }
    public uint Index { get; set; }
    public string? MediaPath { get; set; }
    /// <summary>
    /// Holding a JsonElement keeps this payload as untyped JSON instead of binding it to a concrete
    /// class.
    /// </summary>
    public JsonElement NodeObjectSerialized { get; set; }
}
