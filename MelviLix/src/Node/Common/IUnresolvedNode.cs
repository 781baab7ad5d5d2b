/*
 * Holds a node object kept as a string until it can be resolved.
 */
namespace MelviLix.Node.Common
{
    public interface IUnresolvedNode
    {
        string UnresolvedNodeObject { get; set; }
    }
}
