/*
 * Compact weather template that raises LogoClicked, with itself as sender, when a mouse button is
 * released over its logo border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace branolix.Controls.WeatherChart.Templates
{
    public partial class SmallNow : UserControl, IWeatherTemplate
    {
        public SmallNow() {
            InitializeComponent();         
        }

        public bool UseAnimation { get; set; } = false;

        public void OnWeatherUpdated(EventArgs e) {

        }

        /// <summary>
        /// Template Event to show logo clicks
        /// </summary>
        public event EventHandler LogoClicked;


        private void bdrLogo_PreviewMouseUp(object sender, MouseButtonEventArgs e) {
            // Only when a handler is attached is the mouse-up marked handled; otherwise the routed
            // event continues to other elements.
            if (LogoClicked != null) {
                LogoClicked(this, new EventArgs());
                e.Handled = true;
            }
        }
    }
}
