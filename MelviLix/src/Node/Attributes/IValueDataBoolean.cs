/*
 * Adds texts for the true and false states to a value control.
 */
using MelviLix.Interfaces;

namespace MelviLix.Node.Attributes
{
    public interface IValueDataBoolean : IValueDataControl
    {
        string TextTrue { get; set; }
        
        string TextFalse { get; set; }
    }
}
