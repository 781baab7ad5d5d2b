using BrideRia.Data.Weather;
using Newtonsoft.Json;
using Xunit;

namespace NORSAVAN.Tests;

public class BrideRiaDataTests
{
    [Fact]
    public void WeatherLocationReadsTheCloudFieldNames()
    {
        var location = JsonConvert.DeserializeObject<WeatherLocation>("{\"name\":\"Graz\",\"country\":\"AT\",\"lat\":47.07,\"lon\":15.44}");

        Assert.Equal("Graz", location.Name);
        Assert.Equal(15.44, location.Longitude);
        Assert.Contains("\"lat\":47.07", JsonConvert.SerializeObject(location));
    }
}
