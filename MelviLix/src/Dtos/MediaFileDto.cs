/*
 * Links a node item id to a relative media path; object initializers must set both.
 */
namespace MelviLix.Dtos;

public record MediaFileDto
{
    public required long NodeItemId { get; set; }
    public required string RelativeMediaPath { get; set; }
}
