using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using WeatherApi;

namespace branolix.Controls.WeatherChart
{
    internal partial class SmallForcastBox : UserControl
    {
        public SmallForcastBox() {
            InitializeComponent();
        }

        public void UpdateForecastData(Forecast forecast) {
          
        }
    }
}
