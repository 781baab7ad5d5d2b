/*
 * Maps a place's name, country and coordinates to and from JSON through Newtonsoft attributes.
 */
using Newtonsoft.Json;

namespace BrideRia.Data.Weather;

public class WeatherLocation
{
    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    [JsonProperty(PropertyName = "country")]
    public string Country { get; set; }

    /// <summary>
    /// JSON uses the short keys "lat" and "lon", not the property names.
    /// </summary>
    [JsonProperty(PropertyName = "lat")]
    public double Latitude { get; set; }

    [JsonProperty(PropertyName = "lon")]
    public double Longitude { get; set; }
}
