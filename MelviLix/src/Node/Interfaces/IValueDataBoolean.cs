/*
 * Boolean value control that adds the display texts for true and false.
 */
namespace MelviLix.Node.Interfaces
{
    public interface IValueDataBoolean : IValueDataControl
    {
        string TextTrue { get; set; }
        string TextFalse { get; set; }
    }
}
