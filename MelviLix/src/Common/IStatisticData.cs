/*
 * Summary of one object property: min, max and average values, with units and a nullable
 * decimal-place count.
 */
using Svg;

namespace MelviLix.Common
{
    public interface IStatisticData
    {
        double MinValue { get; set; }
        double MaxValue { get; set; }
        double AverageValue { get; set; }
        string ObjectName { get; set; }
        string PropertyName { get; set; }
        string Units { get; set; }
        int? DecimalPlaces { get; set; }
    }
}
