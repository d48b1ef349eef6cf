using System;

namespace branolix.Controls.WeatherChart
{
    /// <summary>
    /// The chart of the coming days, as WeatherControlSmallNow is that of now.
    /// </summary>
    public partial class WeatherControlSmallForecast : WeatherChartControl
    {
        public WeatherControlSmallForecast()
        {
            InitializeComponent();
        }

        private void SmallForecast_LogoClicked(object sender, EventArgs e)
        {
            OnLogoClicked();
        }
    }
}
