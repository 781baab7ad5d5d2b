/*
 * Holds one day's forecast: a code, condition text, weekday name, image, and low and high values.
 */
namespace BrideRia.Data.Weather;

[Serializable]
public class WeatherForecast
{
    /// <summary>
    /// Strings start empty rather than null, so readers need no null check; Code stays 0.
    /// </summary>
    public WeatherForecast()
    {
        Condition = "";
        DayOfWeek = "";
        Image = "";
        Low = 0;
        High = 0;
    }

    public int Code { get; set; }

    public string Condition { get; set; }

    public string DayOfWeek { get; set; }
    public string Image { get; set; }
    public double Low { get; set; }
    public double High { get; set; }
}
