/*
 * Single flag marking whether a value can be set through a button.
 */
namespace MelviLix.Node.Interfaces
{
    public interface IValueSettable
    {
        bool ButtonSettable { get; set; }
    }
}
