/*
 * Adds one error flag to NodeItemDto; record equality also compares this flag.
 */
namespace MelviLix.Dtos;

public record NodeItemConfigDto: NodeItemDto
{
    public bool HasReferencesInError { get; set; }
}
