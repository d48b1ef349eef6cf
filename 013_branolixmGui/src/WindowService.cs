using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using static branolix.m.Native.Interop;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Media;
namespace branolix.m.Gui
{
    public partial class WindowService
    {
        /// <summary>
        /// Device capability index of the horizontal logical pixels per inch.
        /// </summary>
        private const int LOGPIXELSX = 88;

        /// <summary>
        /// Device capability index of the vertical logical pixels per inch.
        /// </summary>
        private const int LOGPIXELSY = 90;

        /// <summary>
        /// Show command that activates and shows a window.
        /// </summary>
        private const int SW_SHOW = 5;

        /// <summary>
        /// Extended window style of a tool window.
        /// </summary>
        private const int WS_EX_TOOLWINDOW = 0x00000080;

        /// <summary>
        /// Extended window style that forces a window onto the taskbar.
        /// </summary>
        private const uint WS_EX_APPWINDOW = 0x00040000;

        /// <summary>
        /// A field to store the window.
        /// </summary>
        private Window window;

        /// <summary>
        /// A field to store the window type.
        /// </summary>
        private WindowType windowType;

        /// <summary>
        /// A field to store the window type to apply once the window is loaded.
        /// </summary>
        private WindowType pendingWindowType;

        /// <summary>
        /// A field to store whether the application runs as the Windows shell.
        /// </summary>
        private static bool isShell = false;

        /// <summary>
        /// A field to store whether the taskbar was hidden.
        /// </summary>
        private static bool taskBarHidden = false;

        /// <summary>
        /// A field to store whether the Windows shell was hidden.
        /// </summary>
        private static bool windowsShellHidden = false;

        /// <summary>
        /// A field to store the initial work area.
        /// </summary>
        private static ScreenRect screenRectIn = new ScreenRect();

        /// <summary>
        /// A field to store the opened miniframework window.
        /// </summary>
        private static AppBarWindow mfoWindow = null;

        /// <summary>
        /// A field to store the app bar window.
        /// </summary>
        private static AppBarWindow appBarWindow = null;

        /// <summary>
        /// A field to store the override shell.
        /// </summary>
        private static string overrideShell = null;

        /// <summary>
        /// A field to store the wallpaper window.
        /// </summary>
        public static WallpaperWindow WallpaperWindow = null;

        /// <summary>
        /// A field to store the window handle.
        /// </summary>
        private IntPtr hWnd = IntPtr.Zero;
        
        /// <summary>
        /// A field to store the former parent handle of the window.
        /// </summary>
        IntPtr hWndFormerParent = IntPtr.Zero;

        /// <summary>
        /// A field to store whether the window is attached to the desktop list view; a top-level
        /// window's former parent is IntPtr.Zero, so the handle alone cannot tell.
        /// </summary>
        bool attachedToDesktop = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowService"/> class.
        /// </summary>
        /// <param name="window">The window.</param>
        public WindowService(Window window)
            : this(window, WindowType.Normal)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowService"/> class.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="type">The type.</param>
        public WindowService(Window window, WindowType type)
            : this(window, type, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowService"/> class.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="type">The type.</param>
        /// <param name="targetScreen">The one-based number of the target screen, or 0 for none.</param>
        public WindowService(Window window, WindowType type, int targetScreen)
        {
            
            this.window = window;
            // A targetScreen larger than the screen count is ignored, and 0 or less keeps the
            // default startup location. For example, with two screens, 2 selects AllScreens[1].
            if (Screen.AllScreens.Length >= targetScreen)
            {
                if (targetScreen > 0)
                {
                   window.WindowStartupLocation = WindowStartupLocation.Manual;
                   Rectangle screen = Screen.AllScreens[(targetScreen - 1)].WorkingArea;
                   window.Left = screen.Left;
                   window.Top = screen.Top;
                }
            }

            // The handle is IntPtr.Zero while the native window does not exist yet; it is read again
            // on Loaded. While it is zero the reparenting in SetDesktopParent is skipped.
            this.hWnd = new WindowInteropHelper(window).Handle;
            if (this.window.IsLoaded)
            {
                this.Type = type;
            }
            else
            {
                // Window state and placement are applied on Loaded when the window is not loaded
                // yet.
                this.pendingWindowType = type;
                this.window.Loaded += new RoutedEventHandler(window_Loaded);
            }
            
            this.window.Closed += new EventHandler(WindowClosed);
            // Every instance adds its own handler to the process-wide event.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        /// <summary>
        /// Handles the Loaded event of the window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        void window_Loaded(object sender, RoutedEventArgs e)
        {
            this.hWnd = new WindowInteropHelper(window).Handle;
            this.Type = pendingWindowType;
        }

        /// <summary>
        /// Gets or sets the type of the window.
        /// </summary>
        /// <value>The type.</value>
        public WindowType Type
        {
            get { return windowType; }
            set
            {
                windowType = value;
                // No type allows resizing.
                this.window.ResizeMode = ResizeMode.NoResize;
                switch (value)
                {
                    case WindowType.Normal:
                        SetDesktopParent(false);
                        this.window.WindowStyle = WindowStyle.SingleBorderWindow;
                        this.window.WindowState = WindowState.Normal;
                        this.window.Topmost = true;
                        break;
                    case WindowType.Fullscreen:
                        SetDesktopParent(false);
                        this.window.WindowStyle = WindowStyle.None;
                        this.window.WindowState = WindowState.Maximized;
                        this.window.Topmost = true;
                        break;
                    case WindowType.Fullarea:
                        SetDesktopParent(false);
                        this.window.WindowStyle = WindowStyle.None;
                        this.window.WindowState = WindowState.Normal;
                        // Fills the primary screen's working area instead of maximizing.
                        this.window.Left = Screen.PrimaryScreen.WorkingArea.Left;
                        this.window.Top = Screen.PrimaryScreen.WorkingArea.Top;
                        this.window.Width = Screen.PrimaryScreen.WorkingArea.Width;
                        this.window.Height = Screen.PrimaryScreen.WorkingArea.Height;
                        this.window.Topmost = true;
                       break;
                    case WindowType.Kiosk:
                        SetDesktopParent(false);
                        this.window.WindowStyle = WindowStyle.None;
                        this.window.WindowState = WindowState.Maximized;
                        this.window.Topmost = true;
                        // Kiosk is the only type that hides the taskbar. Closing the window shows
                        // it again.
                        WindowService.HideTaskBar();
                        break;
                    case WindowType.Desktop:
                        this.window.WindowStyle = WindowStyle.None;
                        this.window.WindowState = WindowState.Normal;
                        this.window.Topmost = false;
                        this.window.Left = 0;
                        this.window.Top = 0;
                        this.window.Width = SystemParameters.PrimaryScreenWidth;
                        this.window.Height = SystemParameters.PrimaryScreenHeight;
                        // Reparents into the desktop list view after the size is set. The return
                        // value is not used.
                        SetDesktopParent(true);
                        Int32 uCurExStyle = NativeMethods.GetWindowLong(hWnd, (int)GWLIndex.GWL_EXSTYLE);
                        // -20 selects the extended style. Adding WS_EX_TOOLWINDOW and clearing
                        // WS_EX_APPWINDOW keeps the reparented desktop window off the taskbar and
                        // out of Alt+Tab. The cast to uint lets the uint mask clear the bit.
                        Int32 uRet = NativeMethods.SetWindowLong(hWnd, (int)GWLIndex.GWL_EXSTYLE, (uint)(uCurExStyle | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);
                        break;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the application runs as the Windows shell.
        /// </summary>
        /// <value><c>true</c> if the application is the shell; otherwise, <c>false</c>.</value>
        public static bool IsShell
        {
            get { return isShell; }
            private set { isShell = value; }
        }

        /// <summary>
        /// Handles the UnhandledException event of the CurrentDomain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="UnhandledExceptionEventArgs"/> instance containing the event data.</param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (taskBarHidden)
            {
                // Runs only when the process is about to end, so the taskbar is not left hidden.
                if (e.IsTerminating)
                {
                    ShowTaskBar();
                }
            }
        }

        /// <summary>
        /// Handles the Closed event of the window.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void WindowClosed(object sender, EventArgs e)
        {
            if (taskBarHidden)
            {
                ShowTaskBar();
            }
        }

        /// <summary>
        /// Attaches the window to the desktop list view or restores its former parent.
        /// </summary>
        /// <param name="attachToDesktop">if set to <c>true</c>, attaches the window to the desktop; otherwise restores its former parent.</param>
        private bool SetDesktopParent(bool attachToDesktop)
        {
            if (attachToDesktop)
            {
                if (this.hWnd != IntPtr.Zero)
                {
                    // The former parent is stored only while not attached. Without this check, a
                    // second switch to Desktop would overwrite it with the desktop list view.
                    if (!attachedToDesktop)
                    {
                        hWndFormerParent = NativeMethods.GetParent(hWnd);
                    }

                    // Walks Progman, then SHELLDLL_DefView, then SysListView32. If any step finds
                    // nothing, the result is IntPtr.Zero, and SetParent with a null parent makes
                    // the desktop the parent.
                    IntPtr pWorkerW = NativeMethods.FindWindow( "Progman", null );
                    pWorkerW = NativeMethods.FindWindowEx(pWorkerW, IntPtr.Zero, "SHELLDLL_DefVIew", null);
                    pWorkerW = NativeMethods.FindWindowEx(pWorkerW, IntPtr.Zero, "SysListView32", null);
                    // The result of SetParent is not checked, so true means only that a handle
                    // existed.
                    IntPtr retval = NativeMethods.SetParent(hWnd, pWorkerW);
                    attachedToDesktop = true;

                    return true;
                }

                return false;
            }

            // Restores only when the window was attached to the desktop. Every type except Desktop
            // calls this, so leaving Desktop mode undoes the reparenting.
            if (attachedToDesktop)
            {
                if (this.hWnd != IntPtr.Zero)
                {
                    IntPtr retval = NativeMethods.SetParent(hWnd, hWndFormerParent);
                    attachedToDesktop = false;
                    return true;
                }
            }
            return false;
        }


        public static bool ShutdownWindowsShell(bool shutdownSideBar = false, bool hideOnly = false, string shellPath = null, bool replaceWallpaper = false, bool useSystemWallPapers = true)
        {
            bool result = false;
            // hideOnly only hides the desktop and taskbar and never touches the registry or the
            // wallpaper.
            if (!hideOnly)
            {
                result = UnregisterWindowWithBranolix(shutdownSideBar, false);

                if (!string.IsNullOrEmpty(shellPath))
                {
                    // The current shell is stored before the new one is written, so the
                    // parameterless RestoreWindowsShell can write it back.
                    overrideShell = GetShell();
                    if (overrideShell == shellPath)
                    {
                        // IsShell becomes true only when the registry already names shellPath as
                        // the shell.
                        IsShell = true;
                    }

                    // The registry write does not affect the result, which comes from
                    // UnregisterWindowWithBranolix alone.
                    bool shellResult = SetShell(shellPath);
                }

                if (replaceWallpaper)
                {
                    // The previous wallpaper window is closed and disposed first, so only one is
                    // shown at a time.
                    if (WallpaperWindow != null)
                    {
                        WallpaperWindow.Close();

                        ((IDisposable)WallpaperWindow).Dispose();
                    }

                    WallpaperWindow = new WallpaperWindow(useSystemWallPapers);

                    WallpaperWindow.Show();
                }
            }
            else
            {
                HideWindowsShell();
                result = true;
            }

            return result;
        }

        public static bool SetWorkArea(int left, int top, int right, int bottom)
        {
            ScreenRect lpvResult = new ScreenRect();

            bool retval1 = NativeMethods.SystemParametersInfo((int)SPI.SPI_GETWORKAREA, 0, ref lpvResult, 2);
            // Saves the current work area on every call. After several calls, RestoreWorkArea
            // returns to the area before the last call, not the first.
            bool retval2 = NativeMethods.SystemParametersInfo((int)SPI.SPI_GETWORKAREA, 0, ref WindowService.screenRectIn, 2);

            // These are edges, not sizes. On a 1920x1080 screen with a 40 pixel bar at the bottom,
            // pass 0, 0, 1920, 1040.
            lpvResult.Left = left;
            lpvResult.Top = top;
            lpvResult.Right = right;
            lpvResult.Bottom = bottom;

            return NativeMethods.SystemParametersInfo((int)SPI.SPI_SETWORKAREA, 0, ref lpvResult, 2);
        }

        public static Rectangle GetScreenResolution()
        {
            Rectangle result = new Rectangle();
            // SystemParameters reports device-independent units of 1/96 inch, so they are scaled
            // by DPI/96. For example, 1280 at 120 DPI gives 1280 * 1.25 = 1600 pixels.
            result.Width = (int)(SystemParameters.PrimaryScreenWidth * (WindowService.GetDPI().X / 96d));
            result.Height = (int)(SystemParameters.PrimaryScreenHeight * (WindowService.GetDPI().Y / 96d));

            return result;
        }

        public static System.Windows.Point GetDPI()
        {
            System.Windows.Point result = new System.Windows.Point();
            // Uses the screen DC. It is released with the same null window handle it was obtained
            // with.
            IntPtr handle = NativeMethods.GetDC(IntPtr.Zero);

            result.X = NativeMethods.GetDeviceCaps(handle, LOGPIXELSX);
            result.Y = NativeMethods.GetDeviceCaps(handle, LOGPIXELSY);

            int retval = NativeMethods.ReleaseDC(IntPtr.Zero, handle);

            return result;
        }

        public static void RestoreWorkArea()
        {
            bool retval = NativeMethods.SystemParametersInfo((int)SPI.SPI_SETWORKAREA, 0, ref WindowService.screenRectIn, 2);
        }

        /// <summary>
        /// Gets the current shell.
        /// </summary>
        /// <returns>string representing windows shell to retrieve.</returns>
        public static string GetShell()
        {
            RegistryKey localMachine = null;
            RegistryKey localMachineWinlogon = null;

            try
            {
                // On a 64-bit system the 64-bit view is opened, so a 32-bit process reads the real
                // Winlogon key and not the redirected one.
                if (Environment.Is64BitOperatingSystem)
                {
                    localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                }

                localMachineWinlogon = localMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", false);

                if (localMachineWinlogon != null)
                {
                    // A missing value yields "Explorer.exe". A value that is not a string yields
                    // null.
                    return localMachineWinlogon.GetValue("Shell", "Explorer.exe") as string;
                }
                else
                {
                    return "Explorer.exe";
                }
            }
            catch
            {
                return "Explorer.exe";
            }
            finally
            {
                if (localMachine != null)
                {
                    localMachine.Close();
                    localMachine.Dispose();
                }

                if (localMachineWinlogon != null)
                {
                    localMachineWinlogon.Close();
                    localMachineWinlogon.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the windows shell. (WARNING DANGER - BE WARNED)
        /// </summary>
        /// <param name="filename">the shell file name</param>
        /// <returns>whether the shell could be written.</returns>
        public static bool SetShell(string filename)
        {
            RegistryKey localMachine = null;
            RegistryKey localMachineWinlogon = null;

            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                else
                {
                    localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
                }

                // Opened writable, which needs write access to HKLM. A denied open throws and the
                // method returns false.
                localMachineWinlogon = localMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", true);

                if (localMachineWinlogon != null)
                {
                    localMachineWinlogon.SetValue("Shell", filename, RegistryValueKind.String);
                }

                // Also returns true when the Winlogon key is absent, although nothing is written
                // then.
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (localMachine != null)
                {
                    localMachine.Close();
                    localMachine.Dispose();
                }

                if (localMachineWinlogon != null)
                {
                    localMachineWinlogon.Close();
                    localMachineWinlogon.Dispose();
                }
            }
        }

        public static void RestoreWindowsShell()
        {
            // overrideShell stays null unless ShutdownWindowsShell got a shell path, and then no
            // registry value is written back.
            WindowService.RestoreWindowsShell(overrideShell);
        }

        /// <summary>
        /// Restores the windows shell.
        /// </summary>
        public static void RestoreWindowsShell(string shellPath)
        {
            string windowsPath = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

            // When the shell was only hidden, it is shown again. The registry, the wallpaper and
            // explorer are left alone.
            if (WindowService.windowsShellHidden)
            {
                WindowService.ShowWindowsShell();
                return;
            }

            if (!string.IsNullOrEmpty(shellPath))
            {
                bool shellResult = SetShell(shellPath);
            }

            if (WallpaperWindow != null)
            {
                WallpaperWindow.Close();

                ((IDisposable)WallpaperWindow).Dispose();
                WallpaperWindow = null;
            }

            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = Path.Combine(windowsPath, "explorer.exe");
            start.WorkingDirectory = windowsPath;
            Process explorer = new Process();
            explorer.StartInfo = start;

            bool retVal = explorer.Start();

            try
            {
                // Waits at most 5 seconds. True only if explorer exits in that time, and the
                // result is not used.
                bool exitVal = explorer.WaitForExit(5000);
            }
            catch
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Hides the windows shell.
        /// </summary>
        public static void HideWindowsShell()
        {
            // The flag is set before hiding, so RestoreWindowsShell(string) takes the show-only
            // path.
            WindowService.windowsShellHidden = true;
            WindowService.HideDesktop();
            WindowService.HideTaskBar();
        }

        /// <summary>
        /// Shows the windows shell.
        /// </summary>
        public static void ShowWindowsShell()
        {
            WindowService.windowsShellHidden = false;
            WindowService.ShowDesktop();
            WindowService.ShowTaskBar();
        }

        public static void ShowDesktop()
        {
            // A zero parent searches top-level windows only.
            IntPtr winHandle = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, "Progman", null);
            int retVal = NativeMethods.ShowWindow(winHandle, ShowWindowStyles.SW_SHOW);
        }

        public static void HideDesktop()
        {
            IntPtr winHandle = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, "Progman", null);
            int retVal = NativeMethods.ShowWindow(winHandle, ShowWindowStyles.SW_HIDE);
        }
        
        public void SetTargetScreen(int targetScreen)
        {
            // Zero-based, unlike the constructor's one-based targetScreen. Out-of-range values are
            // ignored. For example, 1 selects the second screen.
            if (targetScreen >= 0 && targetScreen < Screen.AllScreens.Length)
            {
                Rectangle screen = Screen.AllScreens[(targetScreen)].WorkingArea;
                this.window.Left = screen.Left;
                this.window.Top = screen.Top;
            }
        }

        /// <summary>
        /// Loads the theme.
        /// </summary>
        /// <param name="themeAssemblyName">Name of the theme assembly.</param>
        public static void LoadTheme(string themeAssemblyName)
        {
            // Builds a relative pack URI of the form "Name;component/Styles.xaml". LoadComponent
            // throws if the assembly or resource cannot be found.
            ResourceDictionary themeDictionary = System.Windows.Application.LoadComponent(new Uri(themeAssemblyName + ";component/Styles.xaml", UriKind.Relative)) as ResourceDictionary;

            // Each call appends another dictionary. For duplicate keys the dictionary added last
            // wins.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(themeDictionary);
        }

        /// <summary>
        /// Moves the cursor to the bottom right corner of the primary screen.
        /// </summary>
        public static void HideCursor()
        {
            // Windows keeps the cursor on the screen, so these coordinates leave it at the bottom
            // right edge.
            bool retval = NativeMethods.SetCursorPos((int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight);
        }

        /// <summary>
        /// Applies the zoom and uses the specified element to zoom.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="zoomFactor">The zoom factor.</param>
        public static void ApplyZoom(FrameworkElement element, double zoomFactor)
        {
            if (element is Window)
            {
                // For a window, the zoom is applied to its content.
                element = ((Window)element).Content as FrameworkElement;
            }

            // A factor of 0 removes the transform, which leaves the element at normal size like a
            // factor of 1.
            if (zoomFactor == 0)
            {
                element.LayoutTransform = null;
                return;
            }

            element.LayoutTransform = new ScaleTransform(zoomFactor, zoomFactor);
        }

        /// <summary>
        /// Initializes the tray icon that shows the window again and restores its state when double clicked.
        /// </summary>
        /// <param name="window">a window to restore from tray.</param>
        /// <param name="restoreState">a window state after tray icon was double clicked.</param>
        /// <param name="toolTip">the information for mouse cursor hover to show alt text.</param>
        /// <param name="icon">the icon representing application in tray</param>
        /// <returns>retrieve the instance of the notify icon</returns>
        public static NotifyIcon InitTrayIcon(Window window, WindowState restoreState, string toolTip, Icon icon)
        {
            var result = new NotifyIcon();
            result.Icon = icon;
            result.Text = toolTip;
            // The icon shows at once. It stays until the caller hides or disposes the returned
            // NotifyIcon. Text longer than 63 characters throws.
            result.Visible = true;
            result.DoubleClick += delegate(object o, EventArgs e)
            {
                // Show comes first so the restored state applies to a visible window.
                window.Show();
                window.WindowState = restoreState;
            };

            return result;
        }

        /// <summary>
        /// Initializes the tray icon.
        /// </summary>
        /// <param name="toolTip">the information for mouse cursor hover to show alt text.</param>
        /// <param name="icon">the icon representing application in tray</param>
        /// <returns>retrieve the instance of the notify icon</returns>
        public static NotifyIcon InitTrayIcon(string toolTip, Icon icon)
        {
            var result = new NotifyIcon();
            result.Icon = icon;
            result.Text = toolTip;
            result.Visible = true;

            return result;
        }

        public static void ShowTaskBar()
        {
            IntPtr taskSelectWnd = NativeMethods.FindWindow("Shell_TrayWnd", "");
            // Finds a top-level window by class atom and the title "Start", and hides it together
            // with the tray window.
            IntPtr taskBtnWnd = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, new IntPtr(49175), "Start");

            int br = NativeMethods.ShowWindow(taskSelectWnd, SW_SHOW);
            int bo = NativeMethods.ShowWindow(taskBtnWnd, SW_SHOW);

            taskBarHidden = false;
        }

        public static void HideTaskBar()
        {
            IntPtr taskSelectWnd = NativeMethods.FindWindow("Shell_TrayWnd", "");
            IntPtr taskBtnWnd = NativeMethods.FindWindowEx(IntPtr.Zero, IntPtr.Zero, new IntPtr(49175), "Start");

            int br = NativeMethods.ShowWindow(taskSelectWnd, ShowWindowStyles.SW_HIDE);
            int bo = NativeMethods.ShowWindow(taskBtnWnd, ShowWindowStyles.SW_HIDE);

            // While this flag is set, WindowClosed and a terminating unhandled exception show the
            // taskbar again.
            taskBarHidden = true;
        }

        /// <summary>
        /// Shows the specified dialog placed according to the window type.
        /// </summary>
        /// <param name="dialog">The dialog.</param>
        /// <returns></returns>
        public bool? ShowDialog(Window dialog)
        {
            // Fullarea and Desktop dialogs fill the working area, Fullscreen dialogs are
            // maximized, and Normal and Kiosk dialogs keep their own size.
            switch (this.windowType)
            {
                case WindowType.Fullarea:
                case WindowType.Desktop:
                    dialog.WindowState = WindowState.Normal;
                    dialog.Left = Screen.PrimaryScreen.WorkingArea.Left;
                    dialog.Top = Screen.PrimaryScreen.WorkingArea.Top;
                    dialog.Width = Screen.PrimaryScreen.WorkingArea.Width;
                    dialog.Height = Screen.PrimaryScreen.WorkingArea.Height;
                    break;
                case WindowType.Fullscreen:
                    dialog.WindowState = WindowState.Maximized;
                    break;
                case WindowType.Normal:
                    break;
                case WindowType.Kiosk:
                    break;
            }

            dialog.WindowStyle = WindowStyle.None;
            dialog.ShowInTaskbar = true;
            dialog.ShowActivated = true;
            // The dialog is never topmost, whatever the owner window is set to.
            dialog.Topmost = false;
            return dialog.ShowDialog();
        }
    }
}
