/*
 * Default weather template that reveals a current-weather border and four forecast-day borders
 * after each weather update. OnWeatherUpdated calls showWeather, which either starts the
 * CurrentPopIn storyboard on the current border or, without animation, makes all five borders
 * visible at once. A storyboard completion handler starts the one ForecastPopIn storyboard on each
 * forecast border, changing its BeginTime before each start so the days pop in at 500, 800, 1200
 * and 1500 ms.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using static branolix.Controls.WeatherChart.WeatherApi;

namespace branolix.Controls.WeatherChart.Templates
{
    public partial class Default : UserControl, IWeatherTemplate
    {
        public Default() {
            InitializeComponent();
        }        

        /// <summary>
        /// Trigger the Animation of the Forecast
        /// </summary>
        private void Storyboard_Completed(object sender, EventArgs e) {
            ((Storyboard)Resources["ForecastPopIn"]).BeginTime = TimeSpan.FromMilliseconds(500);
            ((Storyboard)Resources["ForecastPopIn"]).Begin(bdrForecastDay0);

            ((Storyboard)Resources["ForecastPopIn"]).BeginTime = TimeSpan.FromMilliseconds(800);
            ((Storyboard)Resources["ForecastPopIn"]).Begin(bdrForecastDay1);

            ((Storyboard)Resources["ForecastPopIn"]).BeginTime = TimeSpan.FromMilliseconds(1200);
            ((Storyboard)Resources["ForecastPopIn"]).Begin(bdrForecastDay2);

            ((Storyboard)Resources["ForecastPopIn"]).BeginTime = TimeSpan.FromMilliseconds(1500);
            ((Storyboard)Resources["ForecastPopIn"]).Begin(bdrForecastDay3);
        }

        /// <summary>
        /// First step, triggers animation of main weather.
        /// </summary>
        private void showWeather() {
            // UseAnimation is read at every update, so changing it affects the next
            // OnWeatherUpdated call.
            if (this.UseAnimation)
                ((Storyboard)Resources["CurrentPopIn"]).Begin(bdrCurrent);
            else {
                // Without animation, visibility is set directly on the current border and on every
                // forecast border.
                bdrCurrent.Visibility = Visibility.Visible;

                bdrForecastDay0.Visibility = System.Windows.Visibility.Visible;
                bdrForecastDay1.Visibility = System.Windows.Visibility.Visible;
                bdrForecastDay2.Visibility = System.Windows.Visibility.Visible;
                bdrForecastDay3.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Defaults to false, so borders appear instantly unless a caller turns animation on.
        /// </summary>
        public bool UseAnimation { get; set; } = false;

        /// <summary>
        /// The EventArgs are not read; each call reruns showWeather.
        /// </summary>
        public void OnWeatherUpdated(EventArgs e) {
            showWeather();
        }

        /// <summary>
        /// Template Event to show logo clicks
        /// </summary>
        public event EventHandler LogoClicked;
    }
}
