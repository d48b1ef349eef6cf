using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using branolix.FrontFace.Default.SidebarControls;
using branolix.m.Gui.Controls;
using branolix.m.Messages;
using App;

namespace branolix.FrontFace.Default
{
    /// <summary>
    /// The main view of the default user interface: a title bar with the current app's title, a
    /// sidebar with the notifications, quick settings, removable devices and the current app's
    /// shortcuts, a status bar with the quick access apps, the stored app list and an overlay
    /// layer for elements the shell hands in.
    /// </summary>
    public partial class MainUserInterface : UserControl
    {
        private readonly RemovableDevices removableDevices;
        private readonly ACMBar acmBar;

        public MainUserInterface(Main main)
        {
            InitializeComponent();
            Main = main;
            DataContext = main;
            SidebarControls.NotificationArea notifications = new SidebarControls.NotificationArea(this);
            notifications.SetBinding(DataContextProperty, new Binding("DataContext") { Source = NotificationArea });
            notificationExpander.Content = notifications;
            settingsExpander.Content = new QuickSettings(this);
            devicesExpander.Content = removableDevices = new RemovableDevices(this);
            appControlExpander.Content = acmBar = new ACMBar(this);
            QuickAccessApps quickAccessApps = new QuickAccessApps(this);
            StatusPanel.Children.Add(quickAccessApps);
            // QuickAccessApps asks for its apps when it is loaded; the answer comes to Main.
            main.Result += delegate(object sender, QueryEventArgs e)
            {
                if (e.Query == Queries.QuickAccessAppsList.ToString())
                    quickAccessApps.AppList.ItemsSource = e.Result as IEnumerable;
            };
            // A drive that is plugged in is shown under the devices.
            ManagementEventWatcher driveWatcher = new ManagementEventWatcher("SELECT * FROM Win32_VolumeChangeEvent WHERE EventType = 2");
            driveWatcher.EventArrived += delegate(object sender, EventArrivedEventArgs e)
            {
                Dispatcher.BeginInvoke((Action)delegate
                {
                    removableDevices.ShowDriveInfos(e.NewEvent["DriveName"] + "\\");
                    devicesExpander.IsExpanded = true;
                });
            };
            Loaded += delegate { driveWatcher.Start(); };
            Unloaded += delegate { driveWatcher.Stop(); };
        }

        public Main Main { get; private set; }

        /// <summary>
        /// How the running apps are shown (ApplySettings reads it from the settings).
        /// </summary>
        public string RunningAppsMode { get; set; }

        /// <summary>
        /// Follows a change of the current app: its close button shows while there is one.
        /// </summary>
        public void Refresh()
        {
            acmBar.ShowCloseButton(Main.CurrentApp != null);
        }

        /// <summary>
        /// Drops the colours set by hand, so that the new theme's colours apply.
        /// </summary>
        public void ResetTheme()
        {
            SideBarBorder.ClearValue(Border.BackgroundProperty);
            TitleBarBorder.ClearValue(Border.BackgroundProperty);
            HomeButton.ClearValue(Control.BackgroundProperty);
        }

        /// <summary>
        /// Applies the general setting: the running apps mode.
        /// </summary>
        public void ApplySettings()
        {
            RunningAppsMode = Main.Settings.UserSettings[StringTable.ReadString(2530)].GetValue<string>();
        }

        public void CloseNotificationArea()
        {
            notificationExpander.IsExpanded = false;
        }

        public void closeApplicationCommandBarUI()
        {
            appControlExpander.IsExpanded = false;
        }

        public void CloseDevicesArea()
        {
            devicesExpander.IsExpanded = false;
        }

        public void CollapseSideBar()
        {
            CloseNotificationArea();
            closeApplicationCommandBarUI();
            CloseDevicesArea();
            settingsExpander.IsExpanded = false;
        }

        /// <summary>
        /// Closes the sidebar and asks the shell for the home app.
        /// </summary>
        public void OnHomeButtonClick()
        {
            CollapseSideBar();
            Main.SendMessage(MessageTypes.RunApp, Receivers.FrontFace, Main.HomeApp);
        }

        public bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Leaving for Windows restores the Windows shell.
        /// </summary>
        public void RequestShellRestore()
        {
            Main.RestoreShell = true;
        }

        /// <summary>
        /// Leaves the kiosk for Windows: closes the shell's window.
        /// </summary>
        public void SwitchDeploymentMode()
        {
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// A modal dialog with the title, the content and the buttons; the button that closed it.
        /// </summary>
        public DialogResult ShowMessage(string title, object content, DialogButtons buttons, string customButton)
        {
            ChildWindow childWindow = new ChildWindow();
            childWindow.Title = title;
            childWindow.Content = content;
            return childWindow.ShowDialog(buttons, customButton);
        }

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            OnHomeButtonClick();
        }

        /// <summary>
        /// The app buttons hold an app id (Main.UpdateAppButtons): asks the shell to run it.
        /// </summary>
        private void AppButton_Click(object sender, RoutedEventArgs e)
        {
            Main.SendMessage(MessageTypes.RunApp, Receivers.FrontFace, (sender as Button).DataContext as string);
        }
    }

    /// <summary>
    /// The notification badge: how many of the notifications it is given are unread.
    /// </summary>
    public class UnreadNotificationsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<UserNotification> notifications = value as IEnumerable<UserNotification>;
            return notifications == null ? null : (object)notifications.Count(notification => !notification.Read);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
