/*
 * Exposes a read-write image reference for a node value.
 */
using MelviLix.References;

namespace MelviLix.Node.Attributes
{
    public interface IValueDataImage
    {
        ImageReference Image { get; set; }
    }
}
