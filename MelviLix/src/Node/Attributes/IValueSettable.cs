/*
 * Holds a single read-write flag for whether a value is settable by button.
 */
namespace MelviLix.Node.Attributes
{
    public interface IValueSettable
    {
        bool ButtonSettable { get; set; }
    }
}
