using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using branolix.m.Common;
using branolix.m.Gui;
using branolix.m.Sdk;
using branolix.m.Native;
using System.Security.AccessControl;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using branolix.WebBrowser.Properties;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace App.InputDialogs {
    /// <summary>
    /// Interaction logic for WebBrowserApplication.xaml
    /// </summary>
    public partial class App2 : Application, ISingleInstanceApp {

        // Unique identifier for our application
        private const string UniqueApplicationIdentifier = "branolixWebBrowserApp";

        // The browser control hosted in our main window
        public static BrowserControl CurrentBrowser;

        // Our main window
        private MainWindow mainWindow;

        // Use a shared AppInfo instance
        public static AppInfo AppInfo;

        public App2() {

        }

        protected override void OnExit(ExitEventArgs e) {
            try {
                // Allow base code to run
                base.OnExit(e);

                // Make sure to remove our hook on shutdown
                SingleInstance<App2>.Cleanup();
            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, e);
                throw;
            }
        }

        protected override void OnStartup(StartupEventArgs e) {
            try {

                // Allow the base code to run
                base.OnStartup(e);

                EventManager.RegisterClassHandler(typeof(TextBox), TextBox.PreviewMouseLeftButtonDownEvent,
                    new MouseButtonEventHandler(SelectivelyIgnoreMouseButton));
                EventManager.RegisterClassHandler(typeof(TextBox), TextBox.GotKeyboardFocusEvent,
                    new RoutedEventHandler(SelectAllText));
                EventManager.RegisterClassHandler(typeof(TextBox), TextBox.MouseDoubleClickEvent,
                    new RoutedEventHandler(SelectAllText));

                // Create our main window
                mainWindow = new MainWindow();

                // Values taken from the command line
                bool usePersistence = false;
                string lastUrl = string.Empty;
                string exceptionSite = string.Empty;

                // Make sure we have a valid command-line
                if (e.Args.Length == 0 || e.Args[0] != "branolix://browser") {

                    // Quit immediately...
                    Application.Current.Shutdown();
                    return;
                }

                // Process the command line
                CommandLineArguments parsedArgs = new CommandLineArguments(e.Args);

                // IMPORTANT - make sure settings are never persisted from our wrapper!!!
                branolix.m.Sdk.Settings.AllowSaving = false;

                // Attempt to load our application info
                AppInfo = AppInfo.Load(Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AppInfo.xml"), false);

                // Temp variable
                string initUrl = string.Empty;
                string persistenceFilePath = "browser_settings.xml";

                // Check for our defaults...
                if (AppInfo != null) {
                    initUrl = AppInfo.Settings["HomePageDefault"].GetValue<string>(string.Empty);
                    persistenceFilePath = AppInfo.Settings["PersistenceFilePath"].GetValue<string>(persistenceFilePath);
                }

                // Check for persisted application settings
                if (parsedArgs["--settings"] != null) {

                    // The settings file to load
                    string persistedSettingsFilePath = parsedArgs["--settings"];

                    // Make sure the file exists...
                    if (File.Exists(persistedSettingsFilePath)) {

                        // Load our persisted settings
                        branolix.m.Sdk.Settings.Load(persistedSettingsFilePath, false, true);

                        // Make sure we have our init url
                        initUrl = branolix.m.Sdk.Settings.Applications["m.Browser"].UserSettings["HomePageDefault"].GetValue<string>(initUrl);
                        persistenceFilePath = branolix.m.Sdk.Settings.Applications["m.Browser"].UserSettings["PersistenceFilePath"].GetValue<string>(
                            persistenceFilePath);

                    }
                }

                // The url to load...
                string loadUrl = initUrl;

                // Check whether we have to be the first instance
                if (parsedArgs["--first-instance"] != null) {
                    if (!SingleInstance<App2>.InitializeAsFirstInstance("WebBrowserApp")) {
                        Application.Current.Shutdown();
                        return;
                    }
                }

                // Check for a new url to load
                if (parsedArgs["--url"] != null) {
                    loadUrl = parsedArgs["--url"];
                }

                // Check for a different persistence file
                if (parsedArgs["--persistence-file"] != null) {
                    persistenceFilePath = parsedArgs["--persistence-file"];
                }

                // Check whether persistence is requested
                if (parsedArgs["--exception-site"] != null) {
                    usePersistence = true;
                }

                // Check value of requested url...
                if (parsedArgs["--request-url"] != null) {
                    lastUrl = parsedArgs["--request-url"];
                }

                // Check if we are supposed to listen for an expected site
                if (parsedArgs["--exception-site"] != null) {
                    exceptionSite = parsedArgs["--exception-site"];
                }

                // Check if we are supposed to launch an external process
                if (parsedArgs["--external-app"] != null) {

                    // Make sure we have not requested to open the url in the current instance
                    if (parsedArgs["--force-restart"] == null || (parsedArgs["--force-restart"] != null && parsedArgs["--force-restart"] != "1" && parsedArgs["--force-restart"] != "true")) {

                        // The application path to the external application...
                        string extAppPath = parsedArgs["--external-app"];

                        // The application arguments that pass the url on
                        string extAppArg = "--url {0}";

                        // Check for custom arguments
                        if (parsedArgs["--external-arg"] != null) {
                            extAppArg = parsedArgs["--external-arg"];
                        }

                        // Make sure the file exists...
                        if (File.Exists(extAppPath)) {

                            // Setup our ProcessStartInfo object
                            ProcessStartInfo extAppStartInfo = new ProcessStartInfo();
                            extAppStartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                            extAppStartInfo.WorkingDirectory = Path.GetDirectoryName(extAppPath);
                            extAppStartInfo.FileName = extAppPath;
                            extAppStartInfo.Arguments = String.Format(extAppArg, loadUrl);

                            // Launch the process
                            Process.Start(extAppStartInfo);

                            // We are done, close the wrapper
                            Application.Current.Shutdown();
                            return;
                        }

                        // The external application was not found
                        Application.Current.Shutdown(-1);
                        return;
                    }
                }

                // Pick the browse mode requested on the command line
                BrowseMode browseMode = BrowseMode.Normal;
                if (parsedArgs["--force-restart"] != null) {
                    if (parsedArgs["--force-restart"] == "1") {
                        browseMode = BrowseMode.LoadedState;
                    }
                    else if (parsedArgs["--force-restart"] == "true") {
                        browseMode = BrowseMode.SavedState;
                    }
                }

                // Create our browser control
                CurrentBrowser = new BrowserControl(loadUrl, browseMode, mainWindow, persistenceFilePath, usePersistence, lastUrl, exceptionSite);

                // Track our results
                int addResult = mainWindow.RootGrid.Children.Add(CurrentBrowser);

                // Show our windows
                mainWindow.Show();

            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, e);
                throw;
            }
        }

        /// <summary>
        /// Make sure single click events focus the text box...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e) {
            DependencyObject parent = null;
            TextBox tb = null;

            try {
                // find the TextBox
                parent = e.OriginalSource as UIElement;

                while (parent != null && !(parent is TextBox))
                    parent = VisualTreeHelper.GetParent(parent);

                if (parent != null) {
                    tb = (TextBox)parent;

                    if (!tb.IsKeyboardFocusWithin) {
                        tb.Focus();
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, sender, e, parent, tb);
                throw;
            }
        }

        private void SelectAllText(object sender, RoutedEventArgs e) {
            TextBox tb = null;

            try {
                tb = e.OriginalSource as TextBox;

                if (tb != null) {
                    tb.SelectAll();
                }
            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, sender, e, tb);
                throw;
            }
        }

        /// <summary>
        /// Handles processing of additional command-line arguments.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool SignalExternalCommandLineArgs(IList<string> args) {

            // The main window handle
            IntPtr handle = IntPtr.Zero;

            try {

                // Make sure the main window exists
                if (mainWindow != null) {
                    
                    // Get the main window handle
                    handle = new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle;

                    // Focus
                    SetForegroundWindow(handle);
                }

                // Allow second instance to close itself out...
                return true;
            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, args, handle);
                throw;
            }
        }

        private void SetForegroundWindow(IntPtr handle) {


            // Required for window focus
            IntPtr ForegroundThread = IntPtr.Zero;
            IntPtr AppThread = IntPtr.Zero;

            try {
                if (Interop.GetForegroundWindow() != handle) {
                    // Get the ID of the window's thread, and the foreground window's thread.
                    // Attach the foreground thread to the current thread, and set the foreground
                    // window. Then detach the threads.
                    // This ensures the foreground window will be restored, and puts it in
                    // front of the other application's windows.

                    ForegroundThread = Interop.GetWindowThreadProcessId(Interop.GetForegroundWindow(), out _);
                    AppThread = Interop.GetWindowThreadProcessId(handle, out _);

                    if (ForegroundThread != AppThread) {
                        bool bAttached = Interop.AttachThreadInput(ForegroundThread, AppThread, true);

                        bool bHandled = Interop.SetForegroundWindow(handle);
                        IntPtr hres = Interop.SetFocus(handle);

                        bAttached = Interop.AttachThreadInput(ForegroundThread, AppThread, false);
                    }
                    else {
                        bool bHandled = Interop.SetForegroundWindow(handle);
                    }

                    // If the window is minimized, restore it.
                    if (Interop.IsIconic(handle)) {
                        int intRet = Interop.ShowWindow(handle, Interop.ShowWindowStyles.SW_RESTORE);
                    }
                    else {
                        int intRet = Interop.ShowWindow(handle, Interop.ShowWindowStyles.SW_SHOW);
                    }
                }
            }
            catch (Exception ex) {
                ExceptionLogger.LogException(ex, this, handle, ForegroundThread, AppThread);
                throw;
            }
        }

    }

}
