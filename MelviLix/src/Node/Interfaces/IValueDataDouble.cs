/*
 * Floating-point value control with a unit, a decimal places count, and a minimum and maximum
 * value.
 */
namespace MelviLix.Node.Interfaces
{
    public interface IValueDataDouble : IValueDataControl
    {
        string Unit { get; set; }
        int DecimalPlaces { get; set; }
        double MinValue { get; set; }
        double MaxValue { get; set; }
    }
}
