/*
 * Extends NodeItemDto with a string naming the node's object type.
 */
namespace MelviLix.Dtos
{
    public record NodeItemTreeDto : NodeItemDto
    {
        string _NodeObjectType;
        public string NodeObjectType { get => _NodeObjectType; set => _NodeObjectType = value; }
    }
}
