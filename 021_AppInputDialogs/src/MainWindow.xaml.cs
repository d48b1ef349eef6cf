using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using branolix.m.Native;
using branolix.m.Gui;
using branolix.m.Common;
using System.Windows.Threading;

namespace App.InputDialogs {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        public MainWindow() {

            // If using Windows 7...disable flicks, press and hold, and tap feedback
            Stylus.SetIsFlicksEnabled(this, false);
            Stylus.SetIsPressAndHoldEnabled(this, false);
            Stylus.SetIsTapFeedbackEnabled(this, false);
            Stylus.SetIsTouchFeedbackEnabled(this, false);

            // Allow our base code to run
            InitializeComponent();

            // Set the window state
            this.WindowState = WindowState.Maximized;

            // Set the title for the window.
            this.Title = "m.WebBrowser";

            // Hook our window procedure once the handle exists
            this.SourceInitialized += MainWindow_SourceInitialized;

            // Required to setup the hotkeys
            this.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
        }

        /// <summary>
        /// Ctrl+S saves the state of the current browser...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            try {

                // Make sure our control exists
                if (App2.CurrentBrowser != null) {

                    // Check for the save shortcut
                    if (e.Key == Key.S) {

                        if (e.KeyboardDevice.Modifiers == ModifierKeys.Control) {

                            // Save the browser state
                            App2.CurrentBrowser.Save();

                        }
                    }

                }
            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, sender, e);
                throw;
            }
        }

        /// <summary>
        /// Required to add a WndProc interceptor to handle our maximize functions...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_SourceInitialized(object sender, EventArgs e) {
            
            // The main window handle
            IntPtr handle = IntPtr.Zero;

            try {

                // Get the main window handle
                handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

                // Add the interop hook.
                System.Windows.Interop.HwndSource.FromHwnd(handle).AddHook(new
                    System.Windows.Interop.HwndSourceHook(cs_WndProc));

            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, sender, e, handle);
                throw;
            }
        }

        /// <summary>
        /// WndProc interceptor that handles our maximize and restore functions...
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        static IntPtr cs_WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            
            // Required to handle our custom restore operation
            IntPtr TitleHandle = IntPtr.Zero;
            int result;

            try {

                // Check for different messages
                switch (msg) {
                    case (int)Interop.WindowMessages.WM_SYSCOMMAND:

                        // Handle restore requests (SC_RESTORE)
                        if (wParam.ToInt32() == 61728)
                        {
                            // Find our window by its title
                            TitleHandle = Interop.FindWindow(null, "branolix.m.WebBrowser");

                            // Check for a valid handle
                            if (TitleHandle != System.IntPtr.Zero) {
                                result = Interop.SendMessage(TitleHandle, 1690, 0, 0);
                            }

                            // Handled
                            handled = true;
                        }

                        // Message handling complete
                        break;
                    // WM_GETMINMAXINFO
                    case 0x0024:
                        MaximizeWpfWindow.WmGetMinMaxInfo(hwnd, lParam);

                        // Handled
                        handled = true;

                        // Message handling complete
                        break;
                }

                return System.IntPtr.Zero;
            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, hwnd, msg, wParam, lParam, handled, TitleHandle);
                throw;
            }
        }
    }
}
