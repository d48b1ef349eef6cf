/*
 * Main WPF window that builds and wires the program's services in its constructor. These are a
 * message service, a router that forwards app changes to receivers, notifications, a UI loader
 * whose events reshape this window, an app host and app service, the license manager singleton and
 * a widget service. It then loads a user interface file from the current directory. On success it
 * styles the window, configures and validates the license from the active page's project, starts
 * the scheduler, registers the page's workers with the router and starts the page. Loaded attaches
 * the app service to this window and activates the page, Closed deactivates it and saves settings,
 * and option and window-mode events from the loader toggle window features.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro.ColorTables;
using branolix.LicenseManager;
using branolix.m.Applications;
using branolix.m.Common;
using branolix.m.Common.Windows;
using branolix.m.Gui;
using branolix.m.Log;
using branolix.m.Messages;
using branolix.m.Sdk;
using branolix.m.UI;
using AppEventArgs = branolix.m.Applications.AppEventArgs;

namespace App.Resources {
    public partial class MainWindow : Window {
        /// <summary>
        /// Holds the loaded user interface; ActivePage is checked for null in the Loaded and Closed
        /// handlers and in RefreshAppStatus, while LoadUserInterface reads it only after a
        /// successful load and CleanUpForUnlock requires it to be set.
        /// </summary>
        internal UILoader UILoader { get; set; }
        public MessageRouter MessageHandler { get; set; }
        public WindowService WindowService { get; set; }
        public MessageService MessageService { get; set; }
        public AppHost AppHost { get; set; }
        public AppService AppService { get; set; }
        public WidgetService WidgetService { get; set; }
        public NotificationService NotificationService { get; set; }

        public MainWindow() {
            InitializeComponent();
            #region LOG
            LogWriter.WriteLog(StringDecoder.Decode(2064));
            #endregion

            #region MESSSAGEHANDLER
            // Created first because AppService and WidgetService receive it below, and the setting
            // and loader handlers send through it.
            MessageService = new MessageService(branolix.m.Core.GetInstance());
            // Queried messages come back to MessageQueriedEventHandler, which logs them and
            // dispatches them through this same service.
            MessageEventHandler eventHandler = MessageQueriedEventHandler;
            MessageService.Queried += eventHandler;
            MessageHandler = new MessageRouter(this);
            MessageHandler.RegisterHandlers();
            // Every setting change is rebroadcast as a SettingChanged message, which reaches the
            // page's SettingChangedWorker registered in LoadUserInterface.
            Settings.SettingChanged += Settings_SettingChanged;
            LogWriter.WriteLog(StringDecoder.Decode(2125));
            LogWriter.WriteLog(StringDecoder.Decode(2178));
            #endregion

            #region NOTIFICATIONSERVICE
            NotificationService = new NotificationService();
            bool initializeNotifications = NotificationService.Initialize(Configuration.Current);
            ObservableCollectionMt<UserNotification> userNotifications = NotificationService.GetUserNotifications();
            // Only additions trigger popups; removals, resets and moves in the notification
            // collection are ignored, and each popup call reads the configuration current at that
            // moment.
            userNotifications.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs args) {
                if (args.Action == NotifyCollectionChangedAction.Add) {
                    bool shown = NotificationService.ShowPopups(Configuration.Current);
                }
            };
            LogWriter.WriteLog(StringDecoder.Decode(2249));
            LogWriter.WriteLog(StringDecoder.Decode(2312));
            #endregion

            #region UILOADER
            UILoader = new UILoader();
            // Message relays page messages into the message service, while the other three events
            // change this window's options, state and title.
            UILoader.Message += UILoader_Message;
            UILoader.ApplicationOptionsChanged += UILoader_ApplicationOptionsChanged;
            UILoader.WindowModeChanged += UILoader_WindowModeChanged;
            UILoader.ApplicationTitleChanged += UILoader_ApplicationTitleChanged;
            LogWriter.WriteLog(StringDecoder.Decode(2361));
            #endregion

            #region APPHOST
            AppHost = new AppHost();
            LogWriter.WriteLog(StringDecoder.Decode(2402));
            #endregion

            #region APPSERVICE
            // Starts without an owner handle (IntPtr.Zero); the real window is attached in
            // MainWindow_Loaded, once it exists.
            AppService = new AppService(IntPtr.Zero, AppWindow.Desktop, AppHost, branolix.m.Core.GetInstance(), false, false, MessageService);
            AppService.Apps.Load();
            // Reads the show-titles flag from a nested setting, with false passed as the fallback
            // value.
            AppService.ShowAppTitles = Settings.Current[StringDecoder.Decode(637)][StringDecoder.Decode(2455)].Setting.GetValue<bool>(false);
            // Switching apps and retitling an app are forwarded to receivers as image and
            // contrast-color queries.
            AppService.CurrentAppChanged += AppService_CurrentAppIndexChanged;
            AppService.CurrentAppTitleChanged += AppService_CurrentAppTitleChanged;
            LogWriter.WriteLog(StringDecoder.Decode(2474));
            #endregion

            #region LICENSEMANAGER
            LicenseManager licenseManager = LicenseManager.GetInstance();
            licenseManager.ApplicationRestartRequested += licenseManager_ApplicationRestartRequested;
            
            LogWriter.WriteLog(StringDecoder.Decode(2519));
            #endregion
            
            #region WIDGETSERVICE
            WidgetService = new WidgetService(WidgetHost.Default, branolix.m.Core.GetInstance(), false, MessageService);
            WidgetService.Widgets.Initialize();
            LogWriter.WriteLog(StringDecoder.Decode(2578));
            #endregion
            // Runs last because loading needs UILoader, MessageHandler, AppService.Scheduler and
            // the license manager set up above; the file is resolved against the process's current
            // directory.
            LoadUserInterface(Path.Combine(Environment.CurrentDirectory, StringDecoder.Decode(2629)));
            // Attached after loading, so the Loaded handler activates the page just prepared.
            Loaded += MainWindow_Loaded;
            Closed += MainWindow_Closed;
        }

        /// <summary>
        /// A Full restart suppresses the exit message and relaunches the executable once the
        /// application exits; ExternalUiOnly shuts down without relaunching, and any other mode is
        /// ignored.
        /// </summary>
        private void licenseManager_ApplicationRestartRequested(object o, ApplicationRestartRequestedEventArgs e) {
            if (e.RestartMode == RestartMode.Full) {
                FrontFaceApp.NoExitMessage = true;
                // The Exit handler must be registered before Shutdown so it is in place when the
                // Exit event fires and starts the new process.
                Application.Current.Exit += delegate(object s, ExitEventArgs e2) {
                    Process.Start(System.Windows.Forms.Application.ExecutablePath);
                };
                Application.Current.Shutdown();
            }
            else if (e.RestartMode == RestartMode.ExternalUiOnly)
                Application.Current.Shutdown();
        }

        private void Settings_SettingChanged(object sender, SettingChangedEventArgs e) {
            // Sends the changed setting object as the payload, with its name as a further
            // argument.
            MessageService.SendMessage(MessageTypes.SettingChanged.ToString(), e.Setting, StringDecoder.Decode(1237), e.Name, false);
        }

        private void AppService_CurrentAppTitleChanged(object sender, AppTitleEventArgs e) {
            MessageHandler.ForwardToReceivers(e.App, Queries.QueryGeneratePixelContrastColor);
        }

        private void AppService_CurrentAppIndexChanged(object sender, AppEventArgs e) {
            MessageHandler.ForwardToReceivers(e.App, Queries.QueryGetImage);
        }

        /// <summary>
        /// Deactivates the page and passes it back to SetPage before saving settings; the result of
        /// Save is not acted on.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e) {
            if (UILoader.ActivePage != null) {
                UILoader.ActivePage.Deactivate();
                UILoader.SetPage(UILoader.ActivePage);
            }
            bool saved = SettingsStore.Save(SettingsStore.Current);
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e) {
            // The window handle exists only after loading, so attaching the app service and giving
            // the license manager its owner handle wait for this event.
            AppService.AttachWindow(AppWindow.FromWindow(Window.GetWindow(this)));
            LicenseManager.GetInstance().OwnerHandle = WindowHelper.GetHandle(this);

            if (UILoader.ActivePage != null) {
                UILoader.ActivePage.Activate();
            }
            // Queued at Loaded priority so WaitForSignal runs after the current loading pass, not
            // inside this handler; the returned operation is not awaited.
            var operation = Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (DispatcherOperationCallback) delegate {
                FrontFaceApp.WaitForSignal();
                return null;
            }, this);
        }

        private void MessageQueriedEventHandler(MessageEventArgs e) {
            Logger.Log(StringDecoder.Decode(1284), e.Message.Id, e.Message.Source, e.Message.Type);
            MessageService.Dispatch(e.Message);
        }

        private void UILoader_Message(MessageEventArgs e) {
            MessageService.SendMessage(e.Message, false);
        }

        private void UILoader_ApplicationTitleChanged(object sender, UserInterfaceEventArgs e) {
            Logger.Log(StringDecoder.Decode(1349), e.UserInterface.Title);
            Title = e.UserInterface.Title;
        }

        /// <summary>
        /// Everything below depends on UILoader.Load returning true; on false only a log line is
        /// written, leaving no active page, license setup, scheduler or workers.
        /// </summary>
        private void LoadUserInterface(string path) {
            LogWriter.WriteLog(StringDecoder.Decode(1406), path);
            if (UILoader.Load(path)) {
                LogWriter.WriteLog(StringDecoder.Decode(1437), UILoader.ActivePage.Id);
                // Switches the DevComponents controls to the Metro style, generating its colors
                // from white and dim gray.
                StyleManager.MetroColorGeneratorParameters = new MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.DimGray);
                StyleManager.Style = eStyle.Metro;
                LicenseManager licenseManager = LicenseManager.GetInstance();
                licenseManager.IsEvaluation = false;
                // The license manager is filled entirely from the active page's project, with the
                // page title as product name, before Validate runs.
                licenseManager.ProductId = UILoader.ActivePage.Project.ProductId;
                licenseManager.SetProductVersion(UILoader.ActivePage.Project.Version.Major, UILoader.ActivePage.Project.Version.Minor, UILoader.ActivePage.Project.Version.Build);
                licenseManager.ProductName = UILoader.ActivePage.Title;
                licenseManager.LicenseKey = UILoader.ActivePage.Project.LicenseKey;
                licenseManager.SerialNumber = UILoader.ActivePage.Project.SerialNumber;
                licenseManager.CustomerName = UILoader.ActivePage.Project.CustomerName;
                licenseManager.Company = UILoader.ActivePage.Project.Company;
                licenseManager.ActivationCode = UILoader.ActivePage.Project.ActivationCode;
                licenseManager.Edition = UILoader.ActivePage.Project.Edition;
                licenseManager.Language = UILoader.ActivePage.Project.Language;
                licenseManager.InstallationId = UILoader.ActivePage.Project.InstallationId;
                licenseManager.AutoActivate = true;
                try {
                    licenseManager.Validate();
                    DateTime expirationDate = licenseManager.ExpirationDate;
                    DateTime now = DateTime.Now;
                    // Only date parts are compared, so a license expiring earlier today still
                    // passes; one expiring yesterday is deactivated, a message is shown and
                    // shutdown is requested.
                    if (expirationDate.Date < now.Date) {
                        licenseManager.Deactivate();
                        MessageBoxResult result = MessageBox.Show(StringDecoder.Decode(1466));
                        // Shutdown returns to this method, so the steps after the try block still
                        // run.
                        Application.Current.Shutdown();
                    }
                }
                catch (Exception ex) {
                    // Any exception from validation or deactivation is reported and loading
                    // continues.
                    licenseManager.ReportError(ex, true);
                }
                // The project receives whatever license the manager holds after the validation
                // attempt, whatever its outcome.
                UILoader.ActivePage.Project.License = licenseManager.License;
                UILoader.ActivePage.Initialize();
                // The license file is kept in the same folder as the loaded UI file.
                string licensePath = Path.Combine(Path.GetDirectoryName(path), FrontFaceApp.licenseFileName);
                LicenseFile.Update(licensePath, true, false);
                AppService.Scheduler.Start();
                // Workers are keyed by message type, worker and page id; CleanUpForUnlock removes
                // the query-result and received-message workers with the same three values.
                MessageHandler.AddWorker(MessageTypes.QueryResult.ToString(), UILoader.ActivePage.QueryResultWorker, UILoader.ActivePage.Id);
                MessageHandler.AddWorker(MessageTypes.SettingChanged.ToString(), UILoader.ActivePage.SettingChangedWorker, UILoader.ActivePage.Id);
                MessageHandler.AddWorker(StringDecoder.Decode(1650), UILoader.ActivePage.MessageReceivedWorker, UILoader.ActivePage.Id);
                // The page starts only after license, scheduler and worker registration are in
                // place.
                UILoader.ActivePage.Start();
            }
            else
                LogWriter.WriteLog(StringDecoder.Decode(1681));
        }

        /// <summary>
        /// Adds the active page's view to the root grid; with no active page only the log line is
        /// written.
        /// </summary>
        public void RefreshAppStatus() {
            LogWriter.WriteLog(StringDecoder.Decode(1710));
            if (UILoader.ActivePage != null) {
                int num = rootGrid.Children.Add(UILoader.ActivePage.View);
                LogWriter.WriteLog(StringDecoder.Decode(1739), UILoader.ActivePage.Id);
            }
        }

        /// <summary>
        /// Requires an active page: it clears the root grid, unregisters two of the page's workers
        /// and passes the page back to SetPage.
        /// </summary>
        private void CleanUpForUnlock() {
            LogWriter.WriteLog(StringDecoder.Decode(1770), UILoader.ActivePage.Id);
            rootGrid.Children.Clear();
            MessageHandler.Unregister(MessageTypes.QueryResult.ToString(), UILoader.ActivePage.QueryResultWorker, UILoader.ActivePage.Id);
            MessageHandler.Unregister(StringDecoder.Decode(1650), UILoader.ActivePage.MessageReceivedWorker, UILoader.ActivePage.Id);
            UILoader.SetPage(UILoader.ActivePage);
            LogWriter.WriteLog(StringDecoder.Decode(1805));
        }

        /// <summary>
        /// Null user interfaces are ignored. FullScreenExclusively maximizes and removes border and
        /// resizing; Maximized and Minimized only set the state, and any other mode leaves the
        /// window unchanged.
        /// </summary>
        private void UILoader_WindowModeChanged(object sender, WindowModeChangedEventArgs e) {
            if (e.UserInterface == null)
                return;
            Logger.Log(StringDecoder.Decode(1828), e.OldWindowMode.ToString(), e.NewWindowMode.ToString());
            switch (e.NewWindowMode) {
                case WindowMode.FullScreenExclusively:
                    WindowState = WindowState.Maximized;
                    WindowStyle = WindowStyle.None;
                    ResizeMode = ResizeMode.NoResize;
                    return;
                case WindowMode.Maximized:
                    WindowState = WindowState.Maximized;
                    return;
                case WindowMode.Minimized:
                    WindowState = WindowState.Minimized;
                    break;
            }
        }

        private void UILoader_ApplicationOptionsChanged(object sender, ApplicationOptionsChangedEventArgs e) {
            if (e.UserInterface == null)
                return;
            Logger.Log(StringDecoder.Decode(1897), e.UserInterface.Name);
            // Each enum value is tested as a mask against the new and old options: newly set
            // values are enabled, newly cleared ones disabled, unchanged ones skipped. For
            // example, old ServerTitle and new ServerTitle|UseElo enables only UseElo, setting
            // Topmost. A zero value matches both masks and never reaches a switch.
            Array values = Enum.GetValues(typeof (ApplicationOptions));
            foreach (ApplicationOptions applicationOptions in values) {
                if ((applicationOptions & e.NewApplicationOptions) == applicationOptions) {
                    if ((applicationOptions & e.OldApplicationOptions) != applicationOptions) {
                        switch (applicationOptions) {
                            case ApplicationOptions.Border:
                                // Border throws whether it is being set or cleared, which stops
                                // the loop before later options are handled.
                                throw new NotSupportedException();
                            case ApplicationOptions.ServerTitle:
                                ServerTitleLabel.Enable();
                                break;
                            case ApplicationOptions.WindowsLog:
                                WindowsLog.Enable();
                                break;
                            case ApplicationOptions.LogButton:
                                // Toggles the host UI with a flag that is true unless the Windows
                                // version is reported as Wow64, then stores the helper's resulting
                                // state on the user interface.
                                bool flag = SystemInfo.GetWindowsVersion() != WindowsVersion.Wow64;
                                string executablePath = System.Windows.Forms.Application.ExecutablePath;
                                bool toggled = HostUiHelper.Toggle(flag, false, executablePath, true);
                                e.UserInterface.HostUiState = HostUiHelper.State;
                                break;
                            case ApplicationOptions.UseElo:
                                Topmost = true;
                                break;
                            case ApplicationOptions.CaptionButtons:
                                WindowStyle = WindowStyle.None;
                                // WPF allows AllowsTransparency to change only before the window
                                // handle exists, so it is set only when no handle has been created
                                // yet.
                                if (new WindowInteropHelper(this).Handle == IntPtr.Zero)
                                    AllowsTransparency = true;
                                break;
                            case ApplicationOptions.AllowPageSwitch:
                                // Enables page switching and starts the app service.
                                AppService.IsEnabled = true;
                                AppService.Start();
                                break;
                            // Turning this option on or off only writes a log line.
                            case ApplicationOptions.EscEndsApplication:
                                LogWriter.WriteLog(StringDecoder.Decode(1958));
                                break;
                        }
                    }
                }
                else if ((applicationOptions & e.OldApplicationOptions) == applicationOptions) {
                    switch (applicationOptions) {
                        case ApplicationOptions.Border:
                            throw new NotSupportedException();
                        case ApplicationOptions.ServerTitle:
                            ServerTitleLabel.Disable();
                            break;
                        case ApplicationOptions.WindowsLog:
                            WindowsLog.Disable();
                            break;
                        case ApplicationOptions.LogButton:
                            HostUiHelper.Disable();
                            break;
                        case ApplicationOptions.UseElo:
                            Topmost = false;
                            break;
                        case ApplicationOptions.CaptionButtons:
                            if (new WindowInteropHelper(this).Handle == IntPtr.Zero)
                                AllowsTransparency = false;
                            break;
                        case ApplicationOptions.AllowPageSwitch:
                            // Disabling page switching first closes the current app, then turns
                            // the app service off.
                            bool closed = AppService.CurrentApp.Close();
                            AppService.IsEnabled = false;
                            break;
                        case ApplicationOptions.EscEndsApplication:
                            LogWriter.WriteLog(StringDecoder.Decode(1958));
                            break;
                    }
                }
            }
        }
    }
}
