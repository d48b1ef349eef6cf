/*
 * Shows one of two weather views inside ChartHost and lets the user switch between them by
 * clicking. The constructor picks the view from a stored widget setting and starts an hourly
 * refresh. SetProperites then configures that child and hooks its click handler.
 * weatherControl_MouseUp swaps the child, writes the choice back to the same setting and calls the
 * host widget's ApplySettings. Every member acts only on ChartHost's first child.
 */
namespace branolix.Widget.Weather {
    using branolix.Controls.WeatherChart;
    using branolix.m.Sdk;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Windows.Input;
    using Events;

    public partial class UserControl1 : System.Windows.Controls.UserControl {
        
        private Widget hostWidget;
        
        /// <summary>
        /// Read once per instance and passed to the chart in SetProperites.
        /// </summary>
        private string apiKey = StringLookup.Get(780);
        
        public UserControl1(Widget widget) {
            this.InitializeComponent();
            this.hostWidget = widget;
            // The view setting is read under key 600. Only an exact match with lookup 658 selects
            // WeatherControlSmallNow; any other value gives the forecast view.
            EnumValue v = widget.Settings.UserSettings[StringLookup.Get(600)].GetValue<EnumValue>(StringLookup.Get(658));
            UserControl container = null;
            if ((v.Value == StringLookup.Get(658))) {
                container = new WeatherControlSmallNow();
            }
            else {
                container = new WeatherControlSmallForecast();
            }
            int index = this.ChartHost.Children.Add(container);
            DispatcherTimer renderTimer;
            // At Background priority the Tick runs on the UI thread once an hour and asks for a
            // non-forced refresh.
            renderTimer = new DispatcherTimer(DispatcherPriority.Background);
            renderTimer.Interval = TimeSpan.FromHours(1);
            renderTimer.Tick += new EventHandler(delegate(object s, EventArgs o) {
                        this.UpdateChart(false);
                    });
            renderTimer.IsEnabled = true;
            WeatherChartControl.LogoClicked += new System.EventHandler(this.WeatherChartControl_LogoClicked);
        }
        
        private void WeatherChartControl_LogoClicked(object sender, System.EventArgs e) {
            // The event is static, so only a click on this control's own chart is answered.
            if (this.ChartHost.Children.Contains(sender as UIElement))
                this.hostWidget.OpenURL(StringLookup.Get(495));
        }
        
        public void SetProperites(string location, bool useMetricSystem) {
            UIElement container = default(UIElement);
            if ((this.ChartHost.Children.Count > 0)) {
                container = this.ChartHost.Children[0];
                // If the first child is not a WeatherChartControl, nothing is set. Removing the
                // MouseUp handler before adding it keeps a single subscription when SetProperites
                // is called again on the same child.
                if ((container is WeatherChartControl)) {
                    (container as WeatherChartControl).Background = Brushes.Transparent;
                    (container as WeatherChartControl).ApiKey = this.apiKey;
                    (container as WeatherChartControl).Location = location;
                    (container as WeatherChartControl).UseMetricSystem = useMetricSystem;
                    (container as WeatherChartControl).MouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.weatherControl_MouseUp);
                    (container as WeatherChartControl).MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.weatherControl_MouseUp);
                }

            }
        }
        
        /// <summary>
        /// force is passed straight to the chart; the hourly timer always passes false.
        /// </summary>
        public void UpdateChart(bool force) {
            UIElement container = default(UIElement);
            if ((this.ChartHost.Children.Count > 0)) {
                container = this.ChartHost.Children[0];
                if ((container is WeatherChartControl)) {
                    (container as WeatherChartControl).UpdateChart(force);
                }

            }
        }
        
        private void weatherControl_MouseUp(object sender, MouseButtonEventArgs e) {
            UIElement container = default(UIElement);
            UserControl newContainer = default(UserControl);
            EnumValue v = default(EnumValue);
            EnumValue v2 = default(EnumValue);
            if ((this.ChartHost.Children.Count > 0)) {
                container = this.ChartHost.Children[0];
                // The old child is unhooked before it is cleared, so it no longer calls back into
                // this control.
                container.MouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.weatherControl_MouseUp);
                this.ChartHost.Children.Clear();
                newContainer = null;
                // A Now child is replaced by a forecast view and the setting becomes lookup 631.
                // Any other child gives a Now view and lookup 658, the value the constructor tests
                // for.
                if ((container is WeatherControlSmallNow)) {
                    newContainer = new WeatherControlSmallForecast();
                    v = new EnumValue();
                    v.Value = StringLookup.Get(631);
                    this.hostWidget.Settings.UserSettings[StringLookup.Get(600)].SetValue(v);
                }
                else {
                    newContainer = new WeatherControlSmallNow();
                    v2 = new EnumValue();
                    v2.Value = StringLookup.Get(658);
                    this.hostWidget.Settings.UserSettings[StringLookup.Get(600)].SetValue(v2);
                }
                // The new child has no location, key or MouseUp handler until SetProperites runs
                // on it, so a further click does nothing before then.
                int index = this.ChartHost.Children.Add(newContainer);
                this.hostWidget.ApplySettings();
            }
        }
    }
}
