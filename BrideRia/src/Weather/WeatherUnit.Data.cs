/*
 * Chooses Metric or US units for weather values; Metric is the default (0).
 */
namespace BrideRia.Data.Weather;

public enum WeatherUnit
{
    Metric, US
}
