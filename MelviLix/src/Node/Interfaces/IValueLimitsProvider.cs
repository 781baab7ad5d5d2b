/*
 * Try-pattern lookup of min and max for a named value; the bool reports whether limits were found.
 */
namespace MelviLix.Node.Interfaces
{
    public interface IValueLimitsProvider
    {
        bool TryGetValueLimits(string valueName, out double min, out double max);
    }
}
