/*
 * Code-behind for a small weather control built on WeatherChartControl; it loads its XAML and
 * passes logo clicks to the base class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace branolix.Controls.WeatherChart
{
    public partial class WeatherControlSmallNow : WeatherChartControl
    {
        public WeatherControlSmallNow()
        {
            InitializeComponent();
        }

        private void SmallNow_LogoClicked(object sender, EventArgs e)
        {
            OnLogoClicked();
        }
    }
}
