/*
 * Holds rounded summary statistics for one object property, built from either analog or counter
 * statistic data, and exposes them as parallel name and value lists.
 */
namespace MelviLix.Common
{
	[Serializable]
	public class StatisticsData
	{
		public bool IsAnalog = false;

		public double MinValue { get; set; }
		public double MaxValue { get; set; }
		public double SumValue { get; set; }
		public double TotalValue { get; set; }
		public double AverageValue { get; set; }
		public string ObjectName { get; set; }
		public string PropertyName { get; set; }
		public string Units { get; set; }
		public int DecimalPlaces { get; set; }

		public StatisticsData()
		{
		}

		/// <summary>
		/// Analog data has no sum or total, so those stay 0.
		/// </summary>
		public StatisticsData(IStatisticData analogPlotData)
		{
			IsAnalog = true;
			// A null DecimalPlaces means two places; e.g. a minimum of 3.14159 becomes 3.14.
			DecimalPlaces = analogPlotData.DecimalPlaces ?? 2;
			MinValue = Math.Round(analogPlotData.MinValue, DecimalPlaces);
			MaxValue = Math.Round(analogPlotData.MaxValue, DecimalPlaces);
			AverageValue = Math.Round(analogPlotData.AverageValue, DecimalPlaces);
			Units = analogPlotData.Units;
			ObjectName = analogPlotData.ObjectName;
			PropertyName = analogPlotData.PropertyName;
		}

		public StatisticsData(ICounterStatisticData counterPlotData)
		{
			IsAnalog = false;
			DecimalPlaces = counterPlotData.DecimalPlaces ?? 2;
			MinValue = Math.Round(counterPlotData.MinValue, DecimalPlaces);
			MaxValue = Math.Round(counterPlotData.MaxValue, DecimalPlaces);
			AverageValue = Math.Round(counterPlotData.AverageValue, DecimalPlaces);
			TotalValue = Math.Round(counterPlotData.TotalValue, DecimalPlaces);
			SumValue = Math.Round(counterPlotData.SumValue, DecimalPlaces);
			Units = counterPlotData.Units;
			ObjectName = counterPlotData.ObjectName;
			PropertyName = counterPlotData.PropertyName;
		}

		/// <summary>
		/// Returns three names for analog data and five for counter data, in the same order as
		/// GetStatValues.
		/// </summary>
		public List<string> GetStatValuesNames()
		{
			var names = new List<string>
			{
				"Min",
				"Max",
				"Avg"
			};

			if (!IsAnalog)
			{
				names.Add("Count");
				names.Add("Total");
			}

			return names;
		}

		public List<double> GetStatValues()
		{
			var values = new List<double>
			{
				MinValue,
				MaxValue,
				AverageValue
			};

			if (!IsAnalog)
			{
				// Entries 3 and 4 line up with the names Count and Total.
				values.Add(SumValue);
				values.Add(TotalValue);
			}

			return values;
		}
	}
}
