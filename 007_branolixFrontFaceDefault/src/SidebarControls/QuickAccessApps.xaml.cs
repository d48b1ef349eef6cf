/*
 * A sidebar control that asks the main interface for the quick-access app list once it has loaded,
 * and shows those apps in a horizontally scrolling list. On each scroll change it turns the left
 * and right scroll buttons on or off and moves the two gradient stops that fade the list edges.
 * Clicking an app sends a run request for its application ID and then returns to home.
 * ApplicationConverter turns an application ID string into an AppInfo for the list's bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using branolix.m.Sdk;
using branolix.m.UI;
using System.Globalization;
using branolix.m.Messages;

namespace branolix.FrontFace.Default.SidebarControls
{
    /// <summary>
    /// QuickAccessApps.xaml の相互作用ロジック
    /// </summary>
    public partial class QuickAccessApps : UserControl
    {
        /// <summary>
        /// Main interface passed in by the constructor; used to send the list query and run
        /// messages and to go back to home.
        /// </summary>
        MainUserInterface parentMui;

        public QuickAccessApps(MainUserInterface mainUserInterface)
        {
            InitializeComponent();
            this.parentMui = mainUserInterface;
            this.Loaded += new RoutedEventHandler(this.QuickAccessApps_Loaded);
        }

        /// <summary>
        /// Sends the query from the Loaded event rather than the constructor, so the list is
        /// requested only once the control is part of the visual tree.
        /// </summary>
        private void QuickAccessApps_Loaded(object sender, RoutedEventArgs e)
        {
            this.parentMui.Main.SendQuery(Queries.QuickAccessAppsList);
        }

        private void scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer viewer = e.Source as ScrollViewer;
            if (viewer != null)
            {
                RepeatButton buttonLeft = this.AppList.Template.FindName("scrollLeft", this.AppList) as RepeatButton;
                if (buttonLeft != null)
                {
                    // Left scrolling is possible only while there is overflow and the view is not
                    // already at the left edge.
                    buttonLeft.IsEnabled = viewer.ScrollableWidth > 0.0 && viewer.HorizontalOffset > 0.0;
                }

                RepeatButton buttonRight = this.AppList.Template.FindName("scrollRight", this.AppList) as RepeatButton;
                if (buttonRight != null)
                {
                    // Right scrolling is possible while the right edge of the viewport is still
                    // short of the full content width.
                    buttonRight.IsEnabled = viewer.ScrollableWidth > 0.0 && viewer.HorizontalOffset + viewer.ViewportWidth < viewer.ExtentWidth;
                }

                if (buttonLeft != null && buttonRight != null)
                {
                    // When neither direction can scroll, both buttons are collapsed together;
                    // otherwise both stay visible, even if one is disabled.
                    if (!(buttonLeft.IsEnabled || buttonRight.IsEnabled))
                    {
                        buttonLeft.Visibility = buttonRight.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        buttonLeft.Visibility = buttonRight.Visibility = Visibility.Visible;
                    }
                }

                GradientStop stopLeft = this.AppList.Template.FindName("gradientstop1", this.AppList) as GradientStop;
                GradientStop stopRight = this.AppList.Template.FindName("gradientstop2", this.AppList) as GradientStop;

                if (viewer.ExtentWidth > viewer.ActualWidth && stopLeft != null && stopRight != null)
                {
                    if (buttonLeft.IsEnabled)
                    {
                        // Puts the fade 100 pixels in from the left edge, as a fraction of the
                        // list width; for a 500-pixel list the offset is 0.2.
                        stopLeft.Offset = 100.0 / this.AppList.ActualWidth;
                    }
                    else
                    {
                        stopLeft.Offset = 0.001;
                    }

                    if (buttonRight.IsEnabled)
                    {
                        // Mirrors the left fade from the right edge; for a 500-pixel list this
                        // gives 1 − 0.2 = 0.8.
                        stopRight.Offset = 1.0 - (100.0 / this.AppList.ActualWidth);
                    }
                    else
                    {
                        stopRight.Offset = 0.999;
                    }
                }
                else
                {
                    stopLeft.Offset = 0.001;
                    stopRight.Offset = 0.999;
                }
            }
        }

        private void btnApp_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's content is the AppInfo bound to it, and its ApplicationId is
            // sent as a RunApp message to the FrontFace receiver before the view returns home.
            this.parentMui.Main.SendMessage(MessageTypes.RunApp, Receivers.FrontFace, ((e.OriginalSource as Button).Content as AppInfo).ApplicationId);
            this.parentMui.OnHomeButtonClick();
        }
    }

    public class ApplicationConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Returns null when there is no app repository, when the value is not a string, or when no
        /// app matches the ID.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Main.AppRepository != null && value is string)
            {
                AppInfo appInfo = Main.AppRepository.FindAppByApplicationID(value as string);
                if (appInfo != null)
                {
                    return appInfo;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; binding back from an AppInfo to an ID is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
