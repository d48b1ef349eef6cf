/*
 * Runs a chart widget whose chart and settings dialog are built lazily on first request.
 * GetUserInterface loads the place, place name and units flag from user settings and pushes them
 * to the chart through ApplySettings. GetSettingsInterface copies the same fields into the dialog
 * and subscribes to its result event. On Apply the handler reads the dialog back, updates the
 * chart, saves the values and refreshes the chart again. Failures are reported with context and
 * rethrown.
 */
using System;
using System.Windows;
using branolix.m.Sdk;
using System.Xml.Serialization;
using Events;

[assembly: AppType("Widget")]

namespace branolix.Widget.Weather
{
    /// <summary>
    /// Dashboard gadget that holds the chosen place and metric-units flag, loads them from user
    /// settings and pushes them to the chart.
    /// </summary>
    public class Widget : m.Sdk.Widget
    {
        /// <summary>
        /// Null until GetUserInterface first runs; ApplySettings and the dialog handler dereference
        /// it, so they rely on the user interface having been built first.
        /// </summary>
        public UserControl1 ChartControl;

        private Settings settingsGui = null;
        private string Location = null;
        private string LocationName = null;
        private bool UseMetricSystem = false;

        public Widget()
            :base()
        {
            HasSettingsDialog = true;
        }

        public override FrameworkElement GetUserInterface()
        {
            try
            {

                // The guard makes the settings load run once; later calls return the same control
                // without rereading user settings.
                if (ChartControl == null)
                {
                    ChartControl = new UserControl1(this);
                    Location = base.Settings.UserSettings[StringLookup.Get(368)].GetValue<string>(StringLookup.Get(385));
                    LocationName = base.Settings.UserSettings[StringLookup.Get(412)].GetValue<string>(StringLookup.Get(437));
                    // The metric-units flag defaults to true when nothing has been saved.
                    UseMetricSystem = base.Settings.UserSettings[StringLookup.Get(464)].GetValue<bool>(true);
                    ApplySettings();
                }

                return ChartControl;
            }
            catch (Exception ex)
            {
                ErrorReporter.Report(ex, this);
                throw;
            }
        }

        public override FrameworkElement GetSettingsInterface()
        {
            branolix.Controls.WeatherChart.LocationInfo locationInfo = null;
            try
            {

                // The dialog and its event subscription are created once; without this guard every
                // call would add another handler and repeat the Apply logic.
                if (settingsGui == null)
                {
                    settingsGui = new Settings(this);

                    SettingsDialogResult += SettingsInterface_SettingsDialogResult;

                    settingsGui.checkBox.IsChecked = UseMetricSystem;
                    locationInfo = new Controls.WeatherChart.LocationInfo();
                    locationInfo.Location = this.Location;
                    locationInfo.Name = LocationName;
                    settingsGui.cachebox.Value = locationInfo;
                }

            return settingsGui;
            }
            catch (Exception ex)
            {
                // locationInfo is declared outside the try so the report can include it; it stays
                // null when the dialog already existed.
                ErrorReporter.Report(ex, this, locationInfo);
                throw;
            }
        }


        public void ApplySettings()
        {
            try
            {
                ChartControl.SetProperites(Location, UseMetricSystem);
                ChartControl.UpdateChart(false);
            }
            catch (Exception ex)
            {
                ErrorReporter.Report(ex, this);
                throw;
            }
        }

        void SettingsInterface_SettingsDialogResult(object sender, SettingsDialogResultEventArgs e)
        {
            bool? bValue = null;
            try
            {
                // Only Apply changes anything; other dialog results leave the fields and saved
                // settings untouched.
                if (e.Result == SettingsDialogResultEnum.Apply)
	            {
                    bValue = settingsGui.checkBox.IsChecked;
		            UseMetricSystem = (bool)bValue; 
                    // The location fields change only when the box holds a LocationInfo; otherwise
                    // the previous place and name are kept and saved again.
                    if (settingsGui.cachebox.Value is branolix.Controls.WeatherChart.LocationInfo)
                    {
                        Location = (settingsGui.cachebox.Value as branolix.Controls.WeatherChart.LocationInfo).Location;
                        LocationName = (settingsGui.cachebox.Value as branolix.Controls.WeatherChart.LocationInfo).Name;
                    }
                    ApplySettings();

                    // Saves under the same keys GetUserInterface reads, so these values are
                    // restored when the widget is next built.
                    base.Settings.UserSettings[StringLookup.Get(368)].SetValue(Location);
                    base.Settings.UserSettings[StringLookup.Get(412)].SetValue(LocationName);
                    base.Settings.UserSettings[StringLookup.Get(464)].SetValue(UseMetricSystem);
       
                    ChartControl.UpdateChart(true);
	            }
            }
            catch (Exception ex)
            {
                ErrorReporter.Report(ex, this, sender, e, bValue);
                throw;
            }
        }

    }
}
