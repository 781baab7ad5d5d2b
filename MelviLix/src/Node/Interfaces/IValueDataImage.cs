/*
 * Single settable image reference that a value data object can carry.
 */
using MelviLix.References;

namespace MelviLix.Node.Interfaces
{
    public interface IValueDataImage
    {
        ImageReference Image { get; set; }
    }
}
