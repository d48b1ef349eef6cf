/*
 * Runs WeatherApi against the loopback HTTP server. The constructor points both service addresses
 * at that server, and each test stores a response under the path the client is expected to
 * request. Updates report through WeatherDataUpdated or Error, so the tests wait up to ten seconds
 * for one of them. Dispose stops the server.
 */
using System;
using System.Threading;
using branolix.Controls.WeatherChart;
using Xunit;

namespace branolix.Tests.Widgets
{
    /// <summary>
    /// The weather chart's service client against a loopback stand-in of the weather service.
    /// </summary>
    public class WeatherApiTests : IDisposable
    {
        /// <summary>
        /// Only this path is answered; a request built differently from key, conditions/forecast,
        /// language and place gets 404.
        /// </summary>
        private const string Path = "key/conditions/forecast/lang:EN/q/Testville.xml";
        private readonly LoopbackHttpServer server = new LoopbackHttpServer();

        public WeatherApiTests()
        {
            WeatherApi.ServiceUrl = server.BaseUri.AbsoluteUri;
            // The search text is appended after "aq?query=". The server ignores the query string,
            // so the page stored as "aq" answers any search.
            WeatherApi.LocationServiceUrl = server.BaseUri.AbsoluteUri + "aq?query=";
        }

        private static string Document(DateTime observed)
        {
            // "r" writes the time in UTC with whole seconds, which the client has to turn back
            // into the local observation time.
            return "<response><current_observation><display_location><city>Testville</city></display_location>" +
                "<observation_time_rfc822>" + observed.ToUniversalTime().ToString("r") + "</observation_time_rfc822>" +
                "<icon>rain</icon><temp_c>12.46</temp_c><temp_f>54.4</temp_f><relative_humidity>65%</relative_humidity>" +
                "<wind_mph>10</wind_mph><wind_dir>NW</wind_dir></current_observation>" +
                "<forecast><simpleforecast><forecastdays>" +
                "<forecastday><date><weekday>Monday</weekday></date><icon>clear</icon><high><celsius>18.6</celsius><fahrenheit>65</fahrenheit></high><low><celsius>8</celsius><fahrenheit>46</fahrenheit></low></forecastday>" +
                "<forecastday><date><weekday>Tuesday</weekday></date><icon>snow</icon><high><celsius>1</celsius><fahrenheit>34</fahrenheit></high><low><celsius>-3</celsius><fahrenheit>27</fahrenheit></low></forecastday>" +
                "</forecastdays></simpleforecast></forecast></response>";
        }

        private static WeatherApi Load(bool force)
        {
            var api = new WeatherApi(string.Empty, "EN", true, "key");
            var updated = new ManualResetEventSlim();
            api.WeatherDataUpdated += (s, e) => updated.Set();
            api.UpdateWeatherData("Testville", "EN", true, "key", force);
            // Fails the test if no update arrives within 10000 ms.
            Assert.True(updated.Wait(10000));
            return api;
        }

        [Fact]
        public void A_served_forecast_becomes_the_weather_data()
        {
            DateTime observed = DateTime.Now.AddMinutes(-10);
            server.Set(Path, Document(observed), "text/xml");

            WeatherApi api = Load(true);

            Assert.Equal("Testville", api.LocationName);
            Assert.Equal("rain", api.CurrentCondition);
            // Celsius values are kept as given, and "65%" is read as the number 65.
            Assert.Equal(12.46, api.CurrentTemperature);
            Assert.Equal(65, api.CurrentHumidity);
            // wind_mph 10 is converted with the mile factor 1.609344, giving 16.09344, and is
            // compared to two decimals.
            Assert.Equal(16.09, api.CurrentWindSpeed, 2);
            Assert.Equal("NW", api.CurrentWindDirection);
            // Compared only to the minute with "g", since the served time carries no fraction of a
            // second.
            Assert.Equal(observed.ToString("g"), api.ObservationTime.ToString("g"));
            Assert.Equal(new[] { "Monday", "Tuesday" }, api.Forecasts.ConvertAll(f => f.Weekday));
            // Forecast temperatures are rounded and suffixed: 18.6 gives "19°C" and -3 gives
            // "-3°C".
            Assert.Equal("19°C", api.Forecasts[0].TemperatureHigh);
            Assert.Equal("-3°C", api.Forecasts[1].TemperatureLow);
            Assert.Equal("snow", api.Forecasts[1].Condition);
        }

        [Fact]
        public void A_failed_download_is_reported_and_changes_no_data()
        {
            server.Set(Path, "gone", status: 500);
            var api = new WeatherApi(string.Empty, "EN", true, "key");
            bool updated = false;
            api.WeatherDataUpdated += (s, e) => updated = true;

            api.UpdateWeatherData("Testville", "EN", true, "key", true);

            // Error starts empty, so the poll waits until the failed download sets a message.
            Assert.True(SpinWait.SpinUntil(() => api.Error != string.Empty, 10000));
            Assert.False(updated);
            // The earlier state stays as it was: the name stays empty and no forecasts appear.
            Assert.Equal(string.Empty, api.LocationName);
            Assert.Empty(api.Forecasts);
        }

        [Fact]
        public void A_place_search_gives_the_names_and_locations_the_service_answers()
        {
            server.Set("aq", "{\"RESULTS\":[{\"name\":\"Paris, France\",\"type\":\"city\",\"l\":\"/q/zmw:00000.1.07156\"}," +
                "{\"name\":\"Paris, Texas\",\"type\":\"city\",\"l\":\"/q/zmw:75460.1.99999\"}]}", "application/json");

            var places = WeatherApi.QueryLocation("Paris");

            Assert.Equal(new[] { "Paris, France", "Paris, Texas" }, places.ConvertAll(p => p.Name));
            // Each Location is the "l" field with its leading "/q/" removed.
            Assert.Equal(new[] { "zmw:00000.1.07156", "zmw:75460.1.99999" }, places.ConvertAll(p => p.Location));
        }

        public void Dispose()
        {
            // Closing the listener ends the server's serving thread.
            server.Dispose();
        }
    }
}
