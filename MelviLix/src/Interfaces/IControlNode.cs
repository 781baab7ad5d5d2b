/*
 * Node raising ControlValueChanged with the new value as a string.
 */
namespace MelviLix.Interfaces
{
    public delegate void ControlValueChangedDelegate(string value);

    public interface IControlNode
    {
        event ControlValueChangedDelegate ControlValueChanged;
    }
}
