/*
 * Shows a window of power and exit choices for the Main front end. The constructor chooses which
 * buttons are visible from the Main instance's shell-replacement flag, its kiosk mode and
 * per-button user settings. Each click handler then closes this window and either calls a native
 * power action, closes the application's main window, or does both. The Main reference is kept for
 * the restore-shell path, which sets a flag on it before the main window closes. Loading may start
 * an expand storyboard, and Escape closes the window with no action.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using branolix.m.Common;
using branolix.m.Native;
using App;

namespace branolix.FrontFace.Default {
    /// <summary>
    /// Interaction logic for Shutdown.xaml
    /// </summary>
    public partial class ShutdownDialog : Window {

        #region Private Memebers

        /// <summary>
        /// Kept from the constructor so the restore-shell handler can set RestoreShell on the same
        /// Main instance that opened this dialog.
        /// </summary>
        Main userInterface;

        #endregion

        #region Construction

        public ShutdownDialog(Main userInterface) {
            InitializeComponent();

            this.userInterface = userInterface;

            // Exit and restore-shell are mutually exclusive. Exactly one of them is visible,
            // depending on ReplacesWindowsShell.
            if (userInterface.ReplacesWindowsShell) {
                exitButton.Visibility = Visibility.Hidden;
                restoreShellButton.Visibility = Visibility.Visible;
            } else {
                exitButton.Visibility = Visibility.Visible;
                restoreShellButton.Visibility = Visibility.Hidden;
            }

            #region disable buttons

            // Each block below can only hide a button, never show one. A button is hidden only
            // when its user setting, read with false as the fallback, is true and the interface is
            // in kiosk mode, so outside kiosk mode these settings change nothing.
            if (userInterface.Settings.UserSettings[StringTable.ReadString(4119)].GetValue<bool>(false) &&
                userInterface.IsKioskMode) {
                exitButton.Visibility = Visibility.Hidden;
            }

            if (userInterface.Settings.UserSettings[StringTable.ReadString(4136)].GetValue<bool>(false)) {
                if (userInterface.IsKioskMode) {
                    restartButton.Visibility = Visibility.Hidden;
                }
            }

            if (userInterface.Settings.UserSettings[StringTable.ReadString(4159)].GetValue<bool>(false)) {
                if (userInterface.IsKioskMode) {
                    shutdownButton.Visibility = Visibility.Hidden;
                }
            }

            if (userInterface.Settings.UserSettings[StringTable.ReadString(4184)].GetValue<bool>(false)) {
                if (userInterface.IsKioskMode) {
                    displayOffButton.Visibility = Visibility.Hidden;
                }
            }

            if (userInterface.Settings.UserSettings[StringTable.ReadString(4213)].GetValue<bool>(false)) {
                if (userInterface.IsKioskMode) {
                    hibernateButton.Visibility = Visibility.Hidden;
                }
            }

            if (userInterface.Settings.UserSettings[StringTable.ReadString(4240)].GetValue<bool>(false)) {
                if (userInterface.IsKioskMode) {
                    logOffButton.Visibility = Visibility.Hidden;
                }
            }

            if (userInterface.Settings.UserSettings[StringTable.ReadString(4257)].GetValue<bool>(false)) {
                if (userInterface.IsKioskMode) {
                    standbyButton.Visibility = Visibility.Hidden;
                }
            }

            #endregion
        }

        #endregion

        #region Event Handling

        private void buttonClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void buttonExit_Click(object sender, RoutedEventArgs e) {
            // This dialog closes first, then the application's main window, with no native power
            // call.
            this.Close();
            Application.Current.MainWindow.Close();
        }

        private void btnLogOff_Click(object sender, RoutedEventArgs e) {
            this.Close();
            // Log off, standby and hibernate leave the main window open and only close this dialog
            // before the native call.
            Windows.LogOff();
        }

        private void btnStandby_Click(object sender, RoutedEventArgs e) {
            this.Close();
            Windows.Standby(false);
        }

        private void btnHibernate_Click(object sender, RoutedEventArgs e) {
            this.Close();
            Windows.Hibernate(false);
        }

        private void btnShutdown_Click(object sender, RoutedEventArgs e) {
            // Shutdown and restart also close the main window before the native call, unlike the
            // log off, standby and hibernate handlers.
            this.Close();
            Application.Current.MainWindow.Close();
            Windows.Shutdown(false);
        }

        private void window_KeyUp(object sender, KeyEventArgs e) {
            if(e.Key == Key.Escape) { this.Close(); }
        }

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_MONITORPOWER = 0xF170;
        private const int SC_MONITORPOWEROFF = 2;

        private void btnDisplayOff_Click(object sender, RoutedEventArgs e) {
            //send message to turn monitor off.
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // WM_SYSCOMMAND with SC_MONITORPOWER and an lParam of 2 asks Windows to power the
            // display off. It is sent before Close so the handle still belongs to an open window.
            int ret = Interop.SendMessage(handle, WM_SYSCOMMAND, SC_MONITORPOWER, SC_MONITORPOWEROFF);
            this.Close();
        }

        private void window_Loaded(object sender, RoutedEventArgs e) {
            // Reads a flag from another application's settings, with true as the fallback. Only
            // when it is false is the storyboard looked up by key and started, and FindResource
            // throws if no resource has that key.
            if (!branolix.m.Sdk.Settings.Applications[StringTable.ReadString(3917)].UserSettings[StringTable.ReadString(3936)].GetValue<bool>(true)) {
                Storyboard sdbExpandWindow = (Storyboard)this.FindResource(StringTable.ReadString(3973));
                sdbExpandWindow.Begin(this);
            }
        }

        private void btnRestart_Click(object sender, RoutedEventArgs e) {
            this.Close();
            Application.Current.MainWindow.Close();
            Windows.Reboot(true);
        }

        private void btnRestoreShell_Click(object sender, RoutedEventArgs e) {
            // Set before the main window closes, so the flag is already true by the time Main
            // shuts down.
            userInterface.RestoreShell = true;
            this.Close();
            Application.Current.MainWindow.Close();
        }

        #endregion

    }
}
