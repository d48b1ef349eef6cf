using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using static branolix.Controls.WeatherChart.WeatherApi;
using branolix.Controls.WeatherChart;


namespace branolix.Controls.WeatherChart.Templates
{
    public partial class SmallForecast : UserControl, IWeatherTemplate
    {
        public SmallForecast() {
            InitializeComponent();
        }

        public bool UseAnimation { get; set; } = false;

        /// <summary>
        /// Each box shows one of the first days of the forecast of the WeatherApi in DataContext.
        /// </summary>
        public void OnWeatherUpdated(EventArgs e) {
            WeatherApi api = DataContext as WeatherApi;
            SmallForcastBox[] boxes = { fbDay0, fbDay1, fbDay2 };
            for (int i = 0; api != null && i < boxes.Length && i < api.Forecasts.Count; i++)
                boxes[i].UpdateForecastData(api.Forecasts[i]);
        }

        /// <summary>
        /// Template Event to show logo clicks
        /// </summary>
        public event EventHandler LogoClicked;


        /// <summary>
        /// Only raises the event when the host has subscribed. Otherwise the click stays unhandled
        /// and keeps routing to parent elements.
        /// </summary>
        private void Image_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            if (LogoClicked != null) {
                LogoClicked(this, new EventArgs());
                e.Handled = true;
            }
        }
    }
}
