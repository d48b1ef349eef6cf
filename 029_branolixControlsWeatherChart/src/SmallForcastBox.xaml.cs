/*
 * User control that shows one forecast day: the weekday text and a background brush found in
 * resources under a key derived from the day's condition.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Media;
using static branolix.Controls.WeatherChart.WeatherApi;

namespace branolix.Controls.WeatherChart
{
    internal partial class SmallForcastBox : UserControl
    {
        public SmallForcastBox() {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the day's name and the image of its condition.
        /// </summary>
        public void UpdateForecastData(Forecast forecast) {
            lblDay.Text = forecast.Weekday;
            // If no resource matches the key, or it is not a Brush, the background becomes null.
            display.Background = TryFindResource(WeatherChartControl.GetConditionImageResourceName(forecast.Condition)) as Brush;
        }
    }
}
