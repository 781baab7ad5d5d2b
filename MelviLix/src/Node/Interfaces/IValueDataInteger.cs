/*
 * Integer value control with a unit and integer minimum and maximum bounds.
 */
namespace MelviLix.Node.Interfaces
{
    public interface IValueDataInteger : IValueDataControl
    {
        string Unit { get; set; }
        int MinValue { get; set; }
        int MaxValue { get; set; }
    }
}
