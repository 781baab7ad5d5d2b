/*
 * Chooses between metric and US units, with Metric as the default zero value.
 */
namespace MelviLix.Cloud.Weather
{
    public enum WeatherUnit { Metric, US }
}
