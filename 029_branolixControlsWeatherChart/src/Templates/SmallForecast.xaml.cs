using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WeatherApi;
using branolix.Controls.WeatherChart;


namespace branolix.Controls.WeatherChart.Templates
{
    public partial class SmallForecast : UserControl, IWeatherTemplate
    {
        public SmallForecast() {
            InitializeComponent();
        }

        public bool UseAnimation { get; set; } = false;

        public void OnWeatherUpdated(EventArgs e) {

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
