using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace branolix.Controls.WeatherChart
{
    /// <summary>
    /// A weather chart: shows the weather of Location through the template it hosts, which gets
    /// the WeatherApi as its DataContext and is told of each update.
    /// </summary>
    public class WeatherChartControl : UserControl
    {
        private WeatherApi api;

        /// <summary>
        /// Raised when the logo of any chart is clicked; the sender is that chart.
        /// </summary>
        public static event EventHandler LogoClicked;

        public string ApiKey { get; set; }

        public string Location { get; set; }

        public bool UseMetricSystem { get; set; }

        protected void OnLogoClicked()
        {
            if (LogoClicked != null)
                LogoClicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Loads the weather of Location (from the cache while it is fresh, unless forced).
        /// </summary>
        public void UpdateChart(bool force)
        {
            if (api == null)
            {
                api = new WeatherApi(string.Empty, WeatherApi.GetLanguage(), UseMetricSystem, ApiKey);
                api.WeatherDataUpdated += (sender, e) => (Content as IWeatherTemplate)?.OnWeatherUpdated(e);
                DataContext = api;
            }
            api.UpdateWeatherData(Location, WeatherApi.GetLanguage(), UseMetricSystem, ApiKey, force);
        }

        public static IEnumerable<LocationInfo> QueryLocation(string query)
        {
            return WeatherApi.QueryLocation(query);
        }

        /// <summary>
        /// The resource key of the image of a condition as the service names it (e.g. "rain").
        /// </summary>
        public static string GetConditionImageResourceName(string condition)
        {
            return "WeatherCondition_" + condition;
        }
    }
}
