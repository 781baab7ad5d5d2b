/*
 * Extends the min, max and average statistic with sum and total values.
 */
using Svg;

namespace MelviLix.Common
{
    public interface ICounterStatisticData : IStatisticData
    {
        public double SumValue { get; set; }
        public double TotalValue { get; set; }
    }
}
