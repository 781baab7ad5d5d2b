/*
 * Read-only flag telling callers whether an item is hidden.
 */
namespace MelviLix.Interfaces
{
    public interface IHideable
    {
        bool IsHidden { get; }
    }
}
