using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Metro.ColorTables;
using Microsoft.Win32;
using branolix.LicenseManager;
using branolix.m.AppLoader;
using branolix.m.Applications;
using branolix.m.Applications.NativeWindows;
using branolix.m.Common;
using branolix.m.Log;
using branolix.m.Messages;
using branolix.m.Native.Interop;
using branolix.m.Sdk;
using branolix.m.UI;

namespace App
{
     public partial class MainWindow : System.Windows.Window
     {
          private const int WM_SYSCOMMAND = 0x0112;
          private const int SC_RESTORE = 0xF120;
          private const int RestoreRequestMessage = 1690;

          private bool myParent = false;
          private List<IntPtr> desktopWindows;

          /// <summary>
          /// Services must exist before LoadUserInterface, which uses UILoader,
          /// AppService.AppCatalog, WidgetService and MessageHandler. If loading fails, or the
          /// license has expired, the constructor returns early. In that case the Loaded, Closing,
          /// Closed and display-change handlers are never attached.
          /// </summary>
          public MainWindow()
          {
               #region Initialization

               this.InitializeComponent();
               Log.Verbose(LogMessages.Initializing);
               this.MessageService = new branolix.m.Applications.MessageService(Thread.CurrentThread);
               this.MessageService.MessageReceived += new MessageEventHandler(CoreAppMessageReceived);
               this.MessageHandler = new MessageHub(this);
               this.MessageHandler.RegisterMessageHandlers();
               Settings.SettingChanged += new SettingChangedEventHandler(Settings_SettingChanged);
               Log.Verbose(LogMessages.MessageReceiverOk);
               Log.Verbose(LogMessages.MessageHandlerOk);
               this.NotificationService = new branolix.m.Messages.NotificationService();
               bool notificationsInitialized = this.NotificationService.Initialize(Settings.Default);
               ObservableCollectionMt<UserNotification> userNotificationList = this.NotificationService.UserNotificationList;
               userNotificationList.CollectionChanged += new NotifyCollectionChangedEventHandler(UserNotificationList_CollectionChanged);
               Log.Verbose(LogMessages.NotificationCenterOk);

               // ExternalMenu, default false, decides the mode. It is read before UILoader and
               // license setup, because both branch on IsSELECT.
               this.IsSELECT = Configuration.Default.GetValueSet(Settings.ActiveObject).Values.GetItem(Strings.ExternalMenu).GetValue<bool>(false);

               Log.Verbose(LogMessages.ConfigurationSettingsOk);

               this.UILoader = new branolix.m.UI.UILoader();
               this.UILoader.MessageBoxRequest += new MessageEventHandler(UILoader_MessageBoxRequest);
               this.UILoader.ApplicationOptionsChanged += new ApplicationOptionsChangedEventHandler(UILoader_ApplicationOptionsChanged);
               this.UILoader.WindowModeChanged += new WindowModeChangedEventHandler(UILoader_WindowModeChanged);
               this.UILoader.ApplicationTitleChanged += new UserInterfaceEventHandler(UILoader_ApplicationTitleChanged);
               this.UILoader.IsSelectMode = this.IsSELECT;
               Log.Verbose(LogMessages.UILoaderInitialized);

               this.AppHost = new branolix.m.Applications.AppHost();
               Log.Verbose(LogMessages.UILoaderOk);

               this.AppService = new branolix.m.Applications.AppService(IntPtr.Zero, branolix.m.Sdk.Environment.AppsPath, this.AppHost, Thread.CurrentThread, false, false, this.MessageService);
               this.AppService.Loader.Initialize();
               if (this.IsSELECT)
               {
                    // WindowHooking is read only in this mode; otherwise AppService keeps its own
                    // value.
                    this.AppService.WindowHooking = Configuration.Default.GetValueSet(Settings.ActiveObject).Values.GetItem(Strings.WindowHooking).GetValue<bool>(false);
               }
               this.AppService.CurrentAppChanged += new branolix.m.Applications.AppService.CurrentAppChangedEventHandler(AppService_CurrentAppIndexChanged);
               this.AppService.CurrentAppTitleChanged += new branolix.m.Applications.AppService.CurrentAppTitleChangedEventHandler(AppService_CurrentAppTitleChanged);
               Log.Verbose(LogMessages.AppServiceInitialized);

               branolix.LicenseManager.LicenseManager currentLicenseManager = branolix.LicenseManager.LicenseManager.Instance;
               currentLicenseManager.ApplicationRestartRequested += new ApplicationRestartRequestedHandler(licenseManager_ApplicationRestartRequested);
               Log.Verbose(LogMessages.LicenseManagerInitialized);

               this.WidgetService = new branolix.m.Applications.WidgetService(branolix.m.Sdk.Environment.WidgetsPath, Thread.CurrentThread, false, this.MessageService);
               this.WidgetService.Loader.Initialize();
               Log.Verbose(LogMessages.WidgetServiceInitialized);

               string userInterfaceFile = Configuration.Default.GetValueSet(Settings.ActiveObject).Values.GetItem(Strings.MediaUrl).GetValue<string>(Strings.DefaultMediaUrl);
               bool userInterfaceLoaded = this.LoadUserInterface(System.IO.Path.Combine(branolix.m.Common.Windows.System.ApplicationDirectory, userInterfaceFile));
               if (!userInterfaceLoaded)
               {
                    return;
               }

               this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
               this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
               this.Closed += new EventHandler(MainWindow_Closed);
               SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
               #endregion
          }

          internal branolix.m.UI.UILoader UILoader { get; set; }
          public MessageHub MessageHandler { get; set; }
          public branolix.m.Gui.WindowService WindowService { get; set; }
          public branolix.m.Applications.MessageService MessageService { get; set; }
          public branolix.m.Applications.AppHost AppHost { get; set; }
          public branolix.m.Applications.AppService AppService { get; set; }
          public branolix.m.Applications.WidgetService WidgetService { get; set; }
          public branolix.m.Messages.NotificationService NotificationService { get; set; }
          public bool IsSELECT { get; set; }

          /// <summary>
          /// Minimizing and then maximizing makes the window re-maximize onto the new display
          /// bounds after a resolution or monitor change.
          /// </summary>
          private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
          {
               this.WindowState = System.Windows.WindowState.Minimized;
               this.WindowState = System.Windows.WindowState.Maximized;
          }

          /// <summary>
          /// The HwndSource exists only from OnSourceInitialized on. Before this point FromVisual
          /// gives no source, so the hook could not be added.
          /// </summary>
          protected override void OnSourceInitialized(EventArgs e)
          {
               base.OnSourceInitialized(e);
               HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
               source.AddHook(new HwndSourceHook(WndProc));
          }

          /// <summary>
          /// Both restore paths end in RelaunchApplication. A system-menu or taskbar SC_RESTORE
          /// relaunches directly. RestoreRequestMessage is honoured only while suspended (myParent
          /// true) and is turned into SC_RESTORE. handled is never set, so WPF still does its own
          /// processing of every message.
          /// </summary>
          private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
          {
               if (msg == WM_SYSCOMMAND)
               {
                    if (wParam == new IntPtr(SC_RESTORE))
                    {
                         this.RelaunchApplication();
                    }
               }
               else if (msg == RestoreRequestMessage && this.myParent)
               {
                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    // SendMessage to this window from its own thread calls the window procedure
                    // synchronously, so the relaunch has run through the WM_SYSCOMMAND branch
                    // before this returns.
                    IntPtr result = NativeMethods.SendMessage(handle, WindowMessages.WM_SYSCOMMAND, SC_RESTORE, 0);
               }
               return IntPtr.Zero;
          }

          /// <summary>
          /// While suspended, closing is refused so the window stays available to be restored.
          /// RelaunchApplication clears myParent only as its last step.
          /// </summary>
          private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
          {
               if (this.myParent)
               {
                    e.Cancel = true;
               }
          }

          /// <summary>
          /// RestartOnly relaunches the executable from the Exit handler, so the new process starts
          /// only once this one is exiting. Closing the main window is preferred over Shutdown so
          /// that the Closing and Closed handlers run. If that window is this one and it is
          /// suspended, Closing cancels the close. RestartAndUpgrade only closes and starts
          /// nothing.
          /// </summary>
          private void licenseManager_ApplicationRestartRequested(object o, ApplicationRestartRequestedEventArgs e)
          {
               if (e.RestartMode == RestartMode.RestartOnly)
               {
                    CoreAppEngine.SuppressApplicationExit = true;
                    System.Windows.Application application = System.Windows.Application.Current;
                    application.Exit += (sender, e2) =>
                    {
                         System.Diagnostics.Process.Start(
                         branolix.m.Common.Windows.System.ExecutableFilePath);
                    };
                    if (System.Windows.Application.Current.MainWindow != null)
                    {
                         System.Windows.Application.Current.MainWindow.Close();
                         return;
                    }
                    System.Windows.Application.Current.Shutdown();
                    return;
               }
               if (e.RestartMode == RestartMode.RestartAndUpgrade)
               {
                    if (System.Windows.Application.Current.MainWindow != null)
                    {
                         System.Windows.Application.Current.MainWindow.Close();
                         return;
                    }
                    System.Windows.Application.Current.Shutdown();
               }
          }

          private void Settings_SettingChanged(object sender, SettingChangedEventArgs e)
          {
               // The user interface receives this through the SettingChanged subscription made in
               // LoadUserInterface.
               this.MessageService.PostMessage(MessageTypes.SettingChanged.ToString(), e.Name, "Message", e.Value, false, null, null);
          }

          private void AppService_CurrentAppTitleChanged(object sender, AppTitleEventArgs e)
          {
               this.MessageHandler.NotifyQueryReceivers(e.Title, Queries.SetTITLE);
          }

          private void AppService_CurrentAppIndexChanged(object sender, AppEventArgs e)
          {
               this.MessageHandler.NotifyQueryReceivers(e.AppIndex, Queries.SetAPPINDEX);
          }

          private void MainWindow_Closed(object sender, EventArgs e)
          {
               if (this.UILoader.UserInterface != null)
               {
                    this.UILoader.UserInterface.Close();
                    this.UILoader.Unload(this.UILoader.UserInterface);
               }
               bool foregroundNotifierStopped = branolix.m.Interop.ForegroundNotification.getInstance().stop();
          }

          /// <summary>
          /// The window handle exists only once the window is loaded, so HostWindowHandle is
          /// assigned here. OnMainWindowLoaded is queued at Loaded priority, so it runs after the
          /// current Loaded handling completes, not inside it.
          /// </summary>
          private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
          {
               this.AppService.HostWindowHandle = new WindowInteropHelper(this).Handle;
               branolix.LicenseManager.LicenseManager.Instance.OwnerWindowTitle = this.Title;
               if (this.UILoader.UserInterface != null)
               {
                    this.UILoader.UserInterface.Show();
               }

               Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
               DispatcherOperation operation = dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                                              new DispatcherOperationCallback(delegate(object arg) { AppEnvironment.OnMainWindowLoaded(); return null; }),
                                              this);
          }

          /// <summary>
          /// Every incoming message is logged at Info level and then forwarded unchanged.
          /// </summary>
          private void CoreAppMessageReceived(branolix.m.Sdk.MessageEventArgs e)
          {
               Log.Info("Message Received:\n" +
                        "\nsender:{0}" +
                        "\nreceiver:{1}" +
                        "\ncommand:{2}" +
                        "\nclass:{3}" +
                        "\ncontent:{4}",
                        e.Message.Sender,
                        e.Message.Receiver,
                        e.Message.Command,
                        e.Message.Class,
                        e.Message.Content);

               this.MessageService.Send(e.Message);
          }

          private void UILoader_MessageBoxRequest(branolix.m.Sdk.MessageEventArgs e)
          {
               this.MessageService.ShowMessageBox(e.Message, false);
          }

          private void UILoader_ApplicationTitleChanged(object sender, UserInterfaceEventArgs e)
          {
               Log.Info("Application Title Changed:\n" +
                        "\ntitle={0}", e.UserInterface.Title);

               this.Title = e.UserInterface.Title;
          }

          /// <summary>
          /// In IsSELECT mode the license data is fixed here. Otherwise it comes from the loaded
          /// user interface, which must be non-null; this is only called after a successful Load.
          /// Both branches end with ForceTrialMode false and TrialMode true. A "config"
          /// command-line option shows the license status.
          /// </summary>
          private void SetLicenseInfoHandler(branolix.LicenseManager.LicenseManager lm)
          {
               if (this.IsSELECT)
               {
                    lm.StatusViewName = "FrontFace_LICENSE_INFORMATION";
                    lm.ApplicationName = Strings.AppTitle;
                    lm.TrialExpiringMessage = "License_Expiring";
                    lm.TrialExpiredMessage = "Trial_License_Expired";
                    lm.TrialDays = 14;
                    lm.TrialAvailable = true;
                    Version version = this.GetType().Assembly.GetName().Version;
                    lm.SetVersion(version.Major, version.Minor, version.Build);
                    lm.CopyrightDate = branolix.m.Common.Windows.System.CopyrightDate;
                    lm.ConfigurationPath = branolix.m.Sdk.Environment.CoreLicenseConfiguration;
               }
               else
               {
                    UserInterface ui = this.UILoader.UserInterface;
                    lm.StatusViewName = ui.ApplicationInfo.StatusViewName;
                    lm.SetVersion(ui.ApplicationInfo.Version.Major, ui.ApplicationInfo.Version.Minor, ui.ApplicationInfo.Version.Build);
                    lm.ApplicationName = ui.Title;
                    lm.SerialNumberFileName = ui.ApplicationInfo.SerialNumberFileName;
                    lm.TrialExpiringMessage = ui.ApplicationInfo.TrialExpiringMessage;
                    lm.TrialDays = ui.ApplicationInfo.TrialDays;
                    lm.TrialAvailable = ui.ApplicationInfo.TrialAvailable;
                    lm.ProductKey = ui.ApplicationInfo.ProductKey;
                    lm.TrialExpiredMessage = ui.ApplicationInfo.TrialExpiredMessage;
                    lm.CopyrightDate = ui.ApplicationInfo.CopyrightDate;
                    lm.ConfigurationPath = ui.ApplicationInfo.LicenseConfigurationPath;
                    lm.PurchaseUrl = ui.ApplicationInfo.PurchaseUrl;
                    if (ui.ApplicationInfo.AllowExternalLicenseActivation)
                    {
                         // The user interface is read when the event fires, not captured here, so
                         // a later user interface answers.
                         lm.ExternalLicenseActivationHandler +=
                              delegate(object s, ExternalLicenseActivationEventArgs e)
                              {
                                   e.Cancel = this.UILoader.UserInterface.IsExternalLicenseActivationDenied(e);
                              };
                    }
               }
               lm.ForceTrialMode = false;
               lm.TrialMode = true;

               if (AppEngine.CommandLineOptions != null)
               {
                    if (AppEngine.CommandLineOptions["config"] != null)
                    {
                         lm.DisplayStatus();
                    }
               }
          }

          /// <summary>
          /// Returns false when the file fails to load or the license is expired. A license
          /// exception is handed to ProcessLicenseError, and loading then continues.
          /// </summary>
          private bool LoadUserInterface(string userInterfacePath)
          {
               branolix.LicenseManager.LicenseManager licenseManager = null;
               Log.Verbose(LogMessages.LoadingUserInterface, userInterfacePath);
               if (this.UILoader.Load(userInterfacePath))
               {
                    UserInterface ui = this.UILoader.UserInterface;
                    Log.Verbose(LogMessages.UserInterfaceLoaded, ui.Id);
                    // The global DotNetBar style is set before any license check below can display
                    // anything.
                    StyleManager.MetroColorGeneratorParameters = new MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.SteelBlue);
                    StyleManager.Style = eStyle.Metro;
                    licenseManager = branolix.LicenseManager.LicenseManager.Instance;
                    this.SetLicenseInfoHandler(licenseManager);
                    try
                    {
                         licenseManager.CheckLicense();
                         if (licenseManager.IsExpired)
                         {
                              return false;
                         }
                         // Compares calendar dates only, so this is true at any time of day on the
                         // end date.
                         if (licenseManager.EndDate.Date == DateTime.Now.Date)
                         {
                              licenseManager.DisplayStatus();
                              MessageBoxResult result = ApplicationMessageBox.ShowStatusMessage("Trial_Warning_MainWindow_Expiring");
                              if (System.Windows.Application.Current.MainWindow != null)
                              {
                                   System.Windows.Application.Current.MainWindow.Close();
                              }
                              else
                              {
                                   System.Windows.Application.Current.Shutdown();
                              }
                         }
                    }
                    catch (Exception ex)
                    {
                         licenseManager.ProcessLicenseError(ex, true);
                    }
                    // LicenseLevel is copied before Initialize so that the user interface sees it
                    // during initialization.
                    ui.ApplicationInfo.LicenseLevel = licenseManager.LicenseLevel;
                    ui.Initialize();
                    string resourcePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(userInterfacePath), AppEnvironment.ResourceFolder);
                    ResourceLoader.LoadResources(resourcePath, true, false);
                    this.AppService.AppCatalog.Load();
                    this.WidgetService.Widgets.Load();
                    // Subscriptions are keyed by ui.Id and made after the catalogs load. Activate
                    // comes last.
                    this.MessageHandler.SubscribeNamed(MessageTypes.AppsRequested.ToString(), new MessageWorker(ui.QueryResultWorker), ui.Id);
                    this.MessageHandler.SubscribeNamed(MessageTypes.SettingChanged.ToString(), new MessageWorker(ui.SettingChangedWorker), ui.Id);
                    this.MessageHandler.SubscribeNamed(CoreAppMessageTypes.MessageReceived, new MessageWorker(ui.MessageReceivedWorker), ui.Id);
                    ui.Activate();
                    return true;
               }
               Log.Error(LogMessages.UserInterfaceNotLoaded);
               return false;
          }

          /// <summary>
          /// Adds the user interface view to rootGrid. Call once per loaded user interface, because
          /// a WPF element can have only one parent panel.
          /// </summary>
          public void UpdateWindowTitle()
          {
               Log.Verbose(LogMessages.AttachingUserInterface);
               if (this.UILoader.UserInterface != null)
               {
                    int index = this.rootGrid.Children.Add(this.UILoader.UserInterface.View);
                    Log.Verbose(LogMessages.UserInterfaceAttached, this.UILoader.UserInterface.Id);
               }
          }

          private void UILoader_WindowModeChanged(object sender, WindowModeChangedEventArgs e)
          {
               if (e.UserInterface == null)
               {
                    return;
               }
               Log.Info("Window Mode Changed:\n" +
                        "\nprevMode={0}" +
                        "\nmode={1}",
                        e.PreviousMode.ToString(),
                        e.WindowMode.ToString());
               // TitleHide sets the state before the style. Modes not listed leave the window
               // unchanged.
               switch (e.WindowMode)
               {
                    case WindowMode.TitleHide:
                         {
                              this.WindowState = System.Windows.WindowState.Maximized;
                              this.WindowStyle = System.Windows.WindowStyle.None;
                              this.ResizeMode = System.Windows.ResizeMode.NoResize;
                         }
                         break;
                    case WindowMode.Maximize:
                         {
                              this.WindowState = System.Windows.WindowState.Maximized;
                         }
                         break;
                    case WindowMode.Minimize:
                         {
                              this.WindowState = System.Windows.WindowState.Minimized;
                         }
                         break;
               }
          }

          /// <summary>
          /// The first argument is true on every Windows version except Windows 7. The last
          /// argument is true unless LicenseLevel is 2.
          /// </summary>
          private void UpdateShellIntegration()
          {
               bool notWindows7 = branolix.m.Common.Windows.Helper.SystemVersion != branolix.m.Common.Windows.WindowsVersion.Windows7;
               string executablePath = null;
               executablePath = branolix.m.Common.Windows.System.ExecutableFilePath;
               bool updated = ShellIntegration.Update(notWindows7, false, executablePath, true, branolix.LicenseManager.LicenseManager.Instance.LicenseLevel != 2);
          }

          /// <summary>
          /// Acts only on flags whose state changed. A flag in the new set but not the previous one
          /// is applied, and a flag in the previous set but not the new one is undone. Unchanged
          /// flags are left alone. Example: previous WindowLess, new WindowLess|Resizable, so only
          /// Resizable runs and sets Topmost. Any change to Size throws.
          /// </summary>
          private void UILoader_ApplicationOptionsChanged(object sender, ApplicationOptionsChangedEventArgs e)
          {
               if (e.UserInterface == null)
               {
                    return;
               }
               Log.Info("Ptions Changed:\n" +
                        "\noptions={0}", e.UserInterface.Name);
               Array values = Enum.GetValues(typeof(ApplicationOptions));
               foreach (ApplicationOptions option in values)
               {
                    if ((option & e.ApplicationOptions) == option)
                    {
                         if ((option & e.PreviousOptions) != option)
                         {
                              switch (option)
                              {
                                   case ApplicationOptions.Size:
                                        throw new NotSupportedException();
                                   case ApplicationOptions.WindowLess:
                                        TaskbarHelper.HideTaskbar();
                                        continue;
                                   case ApplicationOptions.Inactive:
                                        TaskbarHelper.HideStartButton();
                                        continue;
                                   case ApplicationOptions.Unselectable:
                                        this.UpdateShellIntegration();
                                        e.UserInterface.SetShellHandle(ShellIntegration.ShellWindowHandle);
                                        continue;
                                   case ApplicationOptions.Resizable:
                                        this.Topmost = true;
                                        continue;
                                   case ApplicationOptions.WindowHide:
                                        // WPF requires WindowStyle None whenever
                                        // AllowsTransparency is true, hence this order.
                                        // AllowsTransparency can only be changed before the window
                                        // is first shown.
                                        this.WindowStyle = System.Windows.WindowStyle.None;
                                        this.AllowsTransparency = true;
                                        continue;
                                   // Event handlers are attached only if StartWindowMonitoring has
                                   // produced a WindowManager. Clearing the flag removes the same
                                   // handlers; removal by a new delegate instance works because
                                   // delegates compare by target and method.
                                   case ApplicationOptions.ApplicationIdle:
                                        this.AppService.EnableIdleDetection = true;
                                        this.AppService.StartWindowMonitoring();
                                        if (this.AppService.WindowManager == null)
                                        {
                                             continue;
                                        }
                                        this.AppService.WindowManager.AppWindowActivated += new AppWindowEventHandler(NativeWindows_AppWindowActivated);
                                        this.AppService.WindowManager.AppWindowInplacePositionChanging += new AppWindowStateEventHandler(NativeWindows_AppWindowPositionChanging);
                                        this.AppService.WindowManager.AppWindowDestroyed += new AppWindowEventHandler(NativeWindows_AppWindowDestroyed);
                                        continue;
                                   case ApplicationOptions.AppLoaderLog:
                                        Log.Default("AppLoader is runnig in debug mode");
                                        continue;
                                   default:
                                        continue;
                              }
                         }
                    }
                    else if ((option & e.PreviousOptions) == option)
                    {
                         switch (option)
                         {
                              case ApplicationOptions.Size:
                                   throw new NotSupportedException();
                              case ApplicationOptions.WindowLess:
                                   {
                                        TaskbarHelper.ShowTaskbar();
                                   }
                                   break;
                              case ApplicationOptions.Inactive:
                                   {
                                        TaskbarHelper.ShowStartButton();
                                   }
                                   break;
                              case ApplicationOptions.Unselectable:
                                   {
                                        ShellIntegration.Restore();
                                   }
                                   break;
                              case ApplicationOptions.Resizable:
                                   {
                                        this.Topmost = false;
                                   }
                                   break;
                              case ApplicationOptions.WindowHide:
                                   {
                                        this.AllowsTransparency = false;
                                   }
                                   break;
                              case ApplicationOptions.ApplicationIdle:
                                   {
                                        bool monitoringStopped = this.AppService.WindowManager != null && this.AppService.WindowManager.StopMonitoring();
                                        this.AppService.EnableIdleDetection = false;
                                        if (this.AppService.WindowManager != null)
                                        {
                                             this.AppService.WindowManager.AppWindowActivated -= new AppWindowEventHandler(NativeWindows_AppWindowActivated);
                                             this.AppService.WindowManager.AppWindowInplacePositionChanging -= new AppWindowStateEventHandler(NativeWindows_AppWindowPositionChanging);
                                             this.AppService.WindowManager.AppWindowDestroyed -= new AppWindowEventHandler(NativeWindows_AppWindowDestroyed);
                                        }
                                   }
                                   break;
                              case ApplicationOptions.AppLoaderLog:
                                   {
                                        Log.Default("AppLoader is runnig in debug mode");
                                   }
                                   break;
                         }
                    }
               }
          }

          private void NativeWindows_AppWindowDestroyed(object sender, AppWindowEventArgs e)
          {
               this.MessageHandler.NotifyQueryReceivers(e.AppId, Queries.AppWindowDestroyed);
          }

          private void NativeWindows_AppWindowPositionChanging(object sender, ref RECT position, AppWindowEventArgs e)
          {
               this.MessageHandler.NotifyQueryReceivers(e.AppId, Queries.AppWindowPositionChanging);
          }

          private void NativeWindows_AppWindowActivated(object sender, AppWindowEventArgs e)
          {
               this.MessageHandler.NotifyQueryReceivers(e.AppId, Queries.AppWindowActivated);
          }

          /// <summary>
          /// Order matters here. myParent is set first so that close attempts are cancelled and the
          /// restore message is honoured. The window is then unhosted and the shell and desktop
          /// windows are brought back, and only then is an app activated. RelaunchApplication
          /// undoes these steps in roughly the reverse order.
          /// </summary>
          public void SuspendApplication(bool hideWindow)
          {
               AppProxy proxy = null;
               this.myParent = true;
               this.WindowState = System.Windows.WindowState.Minimized;
               this.AppService.Hosted = false;
               ShellIntegration.SetHostWindow(IntPtr.Zero);
               ShellIntegration.Restore();
               this.UnhookWindow(true);
               proxy = this.AppService.ActivateApp();
               if (proxy is NativeAppProxy)
               {
                    // A native app whose window carries the shell window title is detached rather
                    // than attached.
                    if (!string.Equals(NativeMethods.GetWindowText((proxy as NativeAppProxy).WindowHandle), Strings.ShellWindowTitle))
                    {
                         this.AppService.WindowManager.Attach((proxy as NativeAppProxy).WindowHandle);
                    }
                    else
                    {
                         this.AppService.WindowManager.Detach();
                    }
               }
               else
               {
                    this.AppService.WindowManager.Detach();
               }
               if (hideWindow)
               {
                    this.Hide();
               }
          }

          /// <summary>
          /// Requires a loaded user interface; ui is used without a null check. myParent is cleared
          /// only after Show, so closing stays blocked until the relaunch has finished.
          /// </summary>
          public void RelaunchApplication()
          {
               this.UpdateShellIntegration();

               UserInterface ui = this.UILoader.UserInterface;

               branolix.m.Sdk.MessageEventArgs q = new branolix.m.Sdk.MessageEventArgs();
               branolix.m.Sdk.Message m = new branolix.m.Sdk.Message();
               m.Command = "HideInfoWindow";
               m.AppendConfirmation = false;
               q.Message = m;
               // Sent before the window is re-hosted.
               ui.SendMessage(q);
               this.AppService.Hosted = true;
               ShellIntegration.SetHostWindow(new WindowInteropHelper(this).Handle);
               AppProxy proxy = this.AppService.ActivateApp();
               if (proxy is NativeAppProxy)
               {
                    this.AppService.WindowManager.Attach((proxy as NativeAppProxy).WindowHandle);
               }
               else
               {
                    this.AppService.WindowManager.Detach();
               }
               // This blocks the UI thread for 500 ms after activation, before the desktop windows
               // are hidden again.
               Thread.Sleep(500);
               this.UnhookWindow(false);
               this.AppService.StartApplicationStartUpMethods(proxy, true, true);
               this.Show();
               this.myParent = false;
          }

          /// <summary>
          /// Collects top-level windows of class WorkerW, plus the Progman window titled "Program
          /// Manager". &amp;&amp; binds tighter than ||, so the title test applies only to Progman.
          /// Requires desktopWindows to exist; UnhookWindow creates it before calling here.
          /// </summary>
          public void RefreshWindowHandles()
          {
               this.desktopWindows.Clear();
               EnumWindowsProc enumerationCallback = delegate(IntPtr hwnd, IntPtr lParam)
               {
                    string windowClassIdentifier = NativeMethods.GetClassName(hwnd);
                    string windowText = "";
                    if (windowClassIdentifier == "Progman")
                    {
                         windowText = NativeMethods.GetWindowText(hwnd);
                    }
                    if (windowClassIdentifier == "WorkerW" || windowClassIdentifier == "Progman" && windowText == "Program Manager")
                    {
                         this.desktopWindows.Add(hwnd);
                    }
                    return true;
               };
               bool result = NativeMethods.EnumWindows(enumerationCallback, IntPtr.Zero);
          }

          /// <summary>
          /// true shows the desktop windows (used when suspending), false hides them (used when
          /// relaunching and hosting). The list is rebuilt on every call because these handles can
          /// change between calls.
          /// </summary>
          private void UnhookWindow(bool windowCoverage)
          {
               this.desktopWindows = new List<IntPtr>();
               this.RefreshWindowHandles();

               foreach (IntPtr hWnd in this.desktopWindows)
               {
                    if (windowCoverage)
                    {
                         int showResult = NativeMethods.ShowWindow(hWnd, ShowWindowStyles.SW_SHOW);
                         int unhookResult = NativeMethods.ShowWindow(hWnd, ShowWindowStyles.SW_SHOW);
                    }
                    else
                    {
                         int unhookResult = NativeMethods.ShowWindow(hWnd, ShowWindowStyles.SW_HIDE);
                    }
               }
          }

          /// <summary>
          /// Only additions refresh notifications; removals, moves and resets do not.
          /// </summary>
          private void UserNotificationList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
          {
               if (e.Action == NotifyCollectionChangedAction.Add)
               {
                    bool notificationShown = this.NotificationService.Update(Settings.Default);
               }
          }
     }
}
