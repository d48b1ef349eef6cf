/*
 * Configures a WPF window hosting FolderDialog from command-line arguments: a start folder that
 * must exist, otherwise the user's Pictures folder; a filter string, otherwise a resource default;
 * and an import directory stored in user settings. Once the native handle exists, a message hook
 * is attached and the stored import directory is passed to FolderDialog. On close, the dialog's
 * import directory is written back to settings.
 */
using branolix.FrontFace.Apps.ImmersiveContentBrowser.Properties;
using System;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using branolix.m.Common;
using branolix.m.Native;


namespace App
{
    public partial class FolderBrowserWindow : System.Windows.Window
    {
        public FolderBrowserWindow()
        {
            this.InitializeComponent();
            CommandLineArguments arguments = new CommandLineArguments(Environment.GetCommandLineArgs());
            
            // Directory.Exists returns false for a null path, so a missing or invalid argument
            // falls back to Pictures.
            if (Directory.Exists(arguments[StringResources.GetString(687)]))
            {
                FolderDialog.SelectedPath = arguments[StringResources.GetString(687)];
            }
            else
            {
                FolderDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }
            
            // Unlike the folder, the filter is used as given whenever it is present, with no
            // validation.
            if (arguments[StringResources.GetString(706)] != null)
            {
                FolderDialog.FilterString = arguments[StringResources.GetString(706)];
            }
            else
            {
                FolderDialog.FilterString = StringResources.GetString(719);
            }
            
            if (Directory.Exists(arguments[StringResources.GetString(770)]))
            {
                Settings.Default.ImportDirectory = arguments[StringResources.GetString(770)];
            }

            // The hook is attached in SourceInitialized because the native window handle does not
            // exist yet inside the constructor.
            SourceInitialized += FolderBrowserWindow_SourceInitialized;
            Stylus.SetIsTouchFeedbackEnabled(this, false);
            Stylus.SetIsTapFeedbackEnabled (this, false);
        }

        private void FolderBrowserWindow_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(WndProc);
            FolderDialog.ImportTargetDir = Settings.Default.ImportDirectory;
        }
        
        private static System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            System.IntPtr targetWindow = default;
            // Both branches mark their message handled, so default processing is skipped; for the
            // system command this holds even when no window with that title is found.
            if (msg != 36)
            {
                if (msg == (int)Interop.WindowMessages.WM_SYSCOMMAND)
                {
                    if (wParam.ToInt32() == 61728)
                    {
                        targetWindow = Interop.FindWindow(null, StringResources.GetString(585));
                        if (targetWindow != System.IntPtr.Zero)
                        {
                            int result = Interop.SendMessage(targetWindow, 1690, 0, 0);
                        }
                        
                        handled = true;
                    }
                }
            }
            else
            {
                MaximizeWpfWindow.WmGetMinMaxInfo(hwnd, lParam);
                handled = true;
            }
            
            return System.IntPtr.Zero;
        }
        
        private void Window_Closed(object sender, EventArgs e)
        {
            Settings.Default.ImportDirectory = FolderDialog.ImportTargetDir;
        }
    }
}
