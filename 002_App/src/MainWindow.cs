/*
 * Builds the shell's main window and wires its services in the constructor: a message service, a
 * message hub, a notification store, a UI loader, an app host, an app service, a widget service
 * and the license manager. It then loads and licenses the configured user interface file. Messages
 * raised by the UI loader are fed into MessageService, and messages MessageService raises are
 * logged and processed. App, title and native-window events are forwarded to query receivers
 * through MessageHub. Option changes from the loaded interface toggle the taskbar, desktop,
 * Windows shell, topmost, transparency, cursor and native-window monitoring. SuspendApplication
 * and RelaunchApplication hand the screen back to the Windows shell and reclaim it, while
 * isSuspended blocks closing and gates a restore message seen in WndProc.
 */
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
using static branolix.m.Native.Interop;
using branolix.m.Sdk;
using branolix.m.UI;
using App.Resources;

namespace App
{
     public partial class MainWindow : System.Windows.Window
     {
          /// <summary>
          /// WM_SYSCOMMAND and SC_RESTORE are the standard Win32 system-command message and its
          /// restore code. WndProc compares incoming messages against them.
          /// </summary>
          private const int WM_SYSCOMMAND = 0x0112;
          private const int SC_RESTORE = 0xF120;
          /// <summary>
          /// Custom message number matched in WndProc. It is acted on only while isSuspended is
          /// true.
          /// </summary>
          private const int RestoreRequestMessage = 1690;

          /// <summary>
          /// Set by SuspendApplication and cleared as the last step of RelaunchApplication. WndProc
          /// and MainWindow_Closing read it.
          /// </summary>
          private bool isSuspended = false;
          /// <summary>
          /// Null until SetDesktopWindowsVisible first runs. Each call replaces it with a new list,
          /// and RefreshWindowHandles fills that list.
          /// </summary>
          private List<IntPtr> desktopWindows;

          /// <summary>
          /// Construction order matters. MessageService must exist before the UI loader, AppService
          /// and WidgetService, which either receive it or forward into it. IsSELECT is read from
          /// settings before it is copied to the UI loader and used to set
          /// AppService.WindowHooking. If the user interface fails to load, the constructor returns
          /// early, and the Loaded, Closing, Closed and display-change handlers are never attached.
          /// </summary>
          public MainWindow()
          {
               #region Initialization

               this.InitializeComponent();
               Log.Verbose(LogMessages.Initializing);
               // Bound to the creating (UI) thread; the same thread is later passed to AppService
               // and WidgetService.
               this.MessageService = new branolix.m.Applications.MessageService(Thread.CurrentThread);
               this.MessageService.MessageSent += new MessageEventHandler(CoreAppMessageReceived);
               // The hub gets this window and registers its handlers now. Named workers for the
               // loaded interface are subscribed later, in LoadUserInterface.
               this.MessageHandler = new MessageHub(this);
               this.MessageHandler.RegisterMessageHandlers();
               Settings.SettingChanged += new SettingChangedEventHandler(Settings_SettingChanged);
               Log.Verbose(LogMessages.MessageReceiverOk);
               Log.Verbose(LogMessages.MessageHandlerOk);
               this.NotificationService = new branolix.m.Messages.NotificationService();
               // The Load result is not checked. The collection is subscribed either way, and
               // every later Add saves the list back to the same FrontFaceApp.Notifications
               // location.
               bool notificationsInitialized = this.NotificationService.Load(FrontFaceApp.Notifications);
               ObservableCollectionMt<UserNotification> userNotificationList = this.NotificationService.UserNotifications;
               userNotificationList.CollectionChanged += new NotifyCollectionChangedEventHandler(UserNotificationList_CollectionChanged);
               Log.Verbose(LogMessages.NotificationCenterOk);

               // Reads the ExternalMenu user setting, with false as the default. The result
               // selects the fixed licensing values in SetLicenseInfoHandler and decides whether
               // WindowHooking is configured below.
               this.IsSELECT = Settings.Applications[FrontFaceApp.coreSectionName].UserSettings[Strings.ExternalMenu].GetValue<bool>(false);

               Log.Verbose(LogMessages.ConfigurationSettingsOk);

               this.UILoader = new branolix.m.UI.UILoader();
               // Messages the interface sends are pushed into MessageService by
               // UILoader_MessageSent.
               this.UILoader.MessageSent += new MessageEventHandler(UILoader_MessageSent);
               // Option, window-mode and title changes from the loaded interface drive this
               // window's chrome and the shell state through the handlers further down.
               this.UILoader.ApplicationOptionsChanged += new ApplicationOptionsChangedEventHandler(UILoader_ApplicationOptionsChanged);
               this.UILoader.WindowModeChanged += new WindowModeChangedEventHandler(UILoader_WindowModeChanged);
               this.UILoader.ApplicationTitleChanged += new UserInterfaceEventHandler(UILoader_ApplicationTitleChanged);
               this.UILoader.IsSelectMode = this.IsSELECT;
               Log.Verbose(LogMessages.UILoaderInitialized);

               this.AppHost = new branolix.m.Applications.AppHost();
               Log.Verbose(LogMessages.UILoaderOk);

               // Created with a zero host handle because no HWND exists yet. MainWindow_Loaded
               // assigns the real handle.
               this.AppService = new branolix.m.Applications.AppService(IntPtr.Zero, FrontFaceApp.AppsDir, this.AppHost, Thread.CurrentThread, false, false, this.MessageService);
               if (this.IsSELECT)
               {
                    // Set only in the IsSELECT mode. In the other mode AppService keeps its own
                    // default.
                    this.AppService.WindowHooking = Settings.Applications[FrontFaceApp.coreSectionName].UserSettings[Strings.WindowHooking].GetValue<bool>(false);
               }
               this.AppService.CurrentAppChanged += new branolix.m.Applications.AppService.CurrentAppChangedEventHandler(AppService_CurrentAppChanged);
               this.AppService.CurrentAppTitleChanged += new branolix.m.Applications.AppService.CurrentAppTitleChangedEventHandler(AppService_CurrentAppTitleChanged);
               Log.Verbose(LogMessages.AppServiceInitialized);

               branolix.LicenseManager.LicenseManager currentLicenseManager = branolix.LicenseManager.LicenseManager.Instance;
               // Restart and Quit requests from the licence singleton are routed to
               // licenseManager_ApplicationRestartRequested.
               currentLicenseManager.ApplicationRestartRequested += new ApplicationRestartRequestedHandler(licenseManager_ApplicationRestartRequested);
               Log.Verbose(LogMessages.LicenseManagerInitialized);

               this.WidgetService = new branolix.m.Applications.WidgetService(FrontFaceApp.WidgetsDir, Thread.CurrentThread, false, this.MessageService);
               Log.Verbose(LogMessages.WidgetServiceInitialized);

               // The MediaUrl setting names the interface file, with Strings.DefaultMediaUrl as
               // the fallback. Path.Combine returns the setting unchanged if it is already an
               // absolute path; otherwise it is resolved under AppDir.
               string userInterfaceFile = Settings.Applications[FrontFaceApp.coreSectionName].UserSettings[Strings.MediaUrl].GetValue<string>(Strings.DefaultMediaUrl);
               bool userInterfaceLoaded = this.LoadUserInterface(System.IO.Path.Combine(FrontFaceApp.AppDir, userInterfaceFile));
               if (!userInterfaceLoaded)
               {
                    // A failed load or an expired licence stops construction here, so none of the
                    // window event handlers below are attached.
                    return;
               }

               this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
               this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
               this.Closed += new EventHandler(MainWindow_Closed);
               // A static event; the handler stays subscribed for the life of the process.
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

          private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
          {
               // Cycling through Minimized and back to Maximized makes WPF maximize the window
               // again against the changed display settings.
               this.WindowState = System.Windows.WindowState.Minimized;
               this.WindowState = System.Windows.WindowState.Maximized;
          }

          protected override void OnSourceInitialized(EventArgs e)
          {
               // The hook needs an HWND, which first exists at this point, so it cannot be added
               // in the constructor.
               base.OnSourceInitialized(e);
               HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
               source.AddHook(new HwndSourceHook(WndProc));
          }

          /// <summary>
          /// Both restore paths end in RelaunchApplication. A system-menu or taskbar SC_RESTORE
          /// relaunches directly. RestoreRequestMessage is honoured only while suspended (isSuspended
          /// true) and is turned into SC_RESTORE. handled is never set, so WPF still does its own
          /// processing of every message.
          /// </summary>
          private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
          {
               if (msg == WM_SYSCOMMAND)
               {
                    if (wParam == new IntPtr(SC_RESTORE))
                    {
                         // This runs on every SC_RESTORE, whether or not the application is
                         // suspended.
                         this.RelaunchApplication();
                    }
               }
               else if (msg == RestoreRequestMessage && this.isSuspended)
               {
                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    // SendMessage is synchronous. It re-enters WndProc through the WM_SYSCOMMAND
                    // branch above, which calls RelaunchApplication before this call returns. The
                    // result is ignored.
                    IntPtr result = NativeMethods.SendMessage(handle, WindowMessages.WM_SYSCOMMAND, SC_RESTORE, 0);
               }
               return IntPtr.Zero;
          }

          /// <summary>
          /// While suspended, closing is refused so the window stays available to be restored.
          /// RelaunchApplication clears isSuspended only as its last step.
          /// </summary>
          private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
          {
               if (this.isSuspended)
               {
                    e.Cancel = true;
               }
          }

          /// <summary>
          /// Handles the two modes the licence manager can request; any other RestartMode value
          /// does nothing. Both modes close Application.Current.MainWindow when one exists and shut
          /// down directly only when none exists. If that window is this one and it is suspended,
          /// MainWindow_Closing cancels the close.
          /// </summary>
          internal void licenseManager_ApplicationRestartRequested(object o, ApplicationRestartRequestedEventArgs e)
          {
               if (e.RestartMode == RestartMode.Restart)
               {
                    // Flagged before closing so the shutdown path can tell this exit from an
                    // ordinary one.
                    FrontFaceApp.SilentShutDown = true;
                    System.Windows.Application application = System.Windows.Application.Current;
                    // The handler starts a new instance from AppPath only when the current
                    // application raises Exit. It is named e2 because e is already the outer
                    // parameter.
                    application.Exit += (sender, e2) =>
                    {
                         System.Diagnostics.Process.Start(
                         FrontFaceApp.AppPath);
                    };
                    if (System.Windows.Application.Current.MainWindow != null)
                    {
                         System.Windows.Application.Current.MainWindow.Close();
                         return;
                    }
                    System.Windows.Application.Current.Shutdown();
                    return;
               }
               // Quit takes the same close-or-shutdown route, but it neither sets SilentShutDown
               // nor starts a new process.
               if (e.RestartMode == RestartMode.Quit)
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
               // Rebroadcasts every settings change as a SettingChanged message carrying the
               // setting and its app ID. LoadUserInterface subscribes ui.SettingChangedWorker to
               // that type.
               this.MessageService.SendMessage(MessageTypes.SettingChanged.ToString(), e.Setting, "Message", e.AppID, false, null, null);
          }

          private void AppService_CurrentAppTitleChanged(object sender, AppTitleEventArgs e)
          {
               // Title and app changes from AppService reach subscribers only as query
               // notifications, keyed by the Queries value.
               this.MessageHandler.NotifyQueryReceivers(e.Title, Queries.CurrentApplicationTitle);
          }

          private void AppService_CurrentAppChanged(object sender, AppEventArgs e)
          {
               this.MessageHandler.NotifyQueryReceivers(e.App, Queries.CurrentApplication);
          }

          /// <summary>
          /// Attached only when the constructor completed. The interface is closed before it is
          /// unloaded, and the foreground notifier is then stopped; its result is ignored.
          /// </summary>
          private void MainWindow_Closed(object sender, EventArgs e)
          {
               if (this.UILoader.UserInterface != null)
               {
                    this.UILoader.UserInterface.Close();
                    this.UILoader.Unload(this.UILoader.UserInterface);
               }
               bool foregroundNotifierStopped = branolix.m.Interop.ForegroundNotification.getInstance().stop();
          }

          private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
          {
               // The HWND exists now, so AppService gets its real host handle here, replacing the
               // zero passed at construction.
               this.AppService.HostWindowHandle = new WindowInteropHelper(this).Handle;
               // Uses whatever Title holds at this point, which may already have been set by
               // UILoader_ApplicationTitleChanged.
               branolix.LicenseManager.LicenseManager.Instance.OwnerWindowTitle = this.Title;
               if (this.UILoader.UserInterface != null)
               {
                    this.UILoader.UserInterface.Show();
               }

               // On the UI thread, CurrentDispatcher is this window's dispatcher. Queueing at
               // Loaded priority makes WaitForSignal run after the current Loaded processing
               // finishes. The window passed as the argument is not used by the callback.
               Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
               DispatcherOperation operation = dispatcher.BeginInvoke(DispatcherPriority.Loaded,
                                              new DispatcherOperationCallback(delegate(object arg) { FrontFaceApp.WaitForSignal(); return null; }),
                                              this);
          }

          private void CoreAppMessageReceived(branolix.m.Sdk.MessageEventArgs e)
          {
               // Every message MessageService raises is logged with sender, receiver, type, sender
               // type and content before it is processed.
               Log.Info("Message Received:\n" +
                        "\nsender:{0}" +
                        "\nreceiver:{1}" +
                        "\ncommand:{2}" +
                        "\nclass:{3}" +
                        "\ncontent:{4}",
                        e.Message.Sender,
                        e.Message.Receiver,
                        e.Message.Type,
                        e.Message.SenderType,
                        e.Message.Content);

               this.MessageService.ProcessMessage(e.Message);
          }

          private void UILoader_MessageSent(branolix.m.Sdk.MessageEventArgs e)
          {
               // Messages from the interface are not processed here. They are sent through
               // MessageService, which raises them again through CoreAppMessageReceived.
               this.MessageService.SendMessage(e.Message, false);
          }

          private void UILoader_ApplicationTitleChanged(object sender, UserInterfaceEventArgs e)
          {
               Log.Info("Application Title Changed:\n" +
                        "\ntitle={0}", e.UserInterface.ApplicationTitle);

               // The window title always follows the interface's ApplicationTitle.
               this.Title = e.UserInterface.ApplicationTitle;
          }

          /// <summary>
          /// Called from LoadUserInterface before StartSession. In the IsSELECT mode it uses fixed
          /// values; otherwise it copies every value from the loaded interface's ApplicationInfo,
          /// so UILoader.UserInterface must be set. Both paths end with ForceTrialMode false and
          /// TrialMode true.
          /// </summary>
          private void SetLicenseInfoHandler(branolix.LicenseManager.LicenseManager lm)
          {
               if (this.IsSELECT)
               {
                    lm.ApplicationId = "FrontFace_LICENSE_INFORMATION";
                    lm.ProductName = Strings.AppTitle;
                    lm.TrialExpiringMessage = "License_Expiring";
                    lm.TrialExpiredMessage = "Trial_License_Expired";
                    // The trial length in the IsSELECT mode is fixed at 14 days.
                    lm.TrialPeriodLength = 14;
                    lm.TrialAvailable = true;
                    Version version = this.GetType().Assembly.GetName().Version;
                    lm.SetProductVersion(version.Major, version.Minor, version.Build);
                    lm.CopyrightDate = System.IO.File.GetLastWriteTime(FrontFaceApp.AppPath);
                    lm.ConfigurationPath = FrontFaceApp.DefaultSettingsPath;
               }
               else
               {
                    UserInterface ui = this.UILoader.UserInterface;
                    lm.ApplicationId = ui.ApplicationInfo.ProductId;
                    lm.SetProductVersion(ui.ApplicationInfo.Version.Major, ui.ApplicationInfo.Version.Minor, ui.ApplicationInfo.Version.Build);
                    lm.ProductName = ui.ApplicationInfo.ProductName;
                    lm.SerialNumberFileName = ui.ApplicationInfo.SerialNumberFileName;
                    lm.TrialExpiringMessage = ui.ApplicationInfo.TrialExpiringMessage;
                    lm.TrialPeriodLength = ui.ApplicationInfo.TrialDays;
                    lm.TrialAvailable = ui.ApplicationInfo.TrialAvailable;
                    lm.LicenseKey = ui.ApplicationInfo.ProductKey;
                    lm.TrialExpiredMessage = ui.ApplicationInfo.TrialExpiredMessage;
                    lm.CopyrightDate = ui.ApplicationInfo.CopyrightDate;
                    lm.ConfigurationPath = ui.ApplicationInfo.LicenseConfigurationPath;
                    lm.PurchasingUrl = ui.ApplicationInfo.PurchaseUrl;
                    if (ui.ApplicationInfo.AllowExternalLicenseActivation)
                    {
                         // Activation is cancelled whenever the loaded interface reports it as
                         // denied. The handler is attached only when the interface allows external
                         // activation.
                         lm.ExternalLicenseActivation +=
                              delegate(object s, ExternalLicenseActivationEventArgs e)
                              {
                                   e.Cancel = this.UILoader.UserInterface.IsExternalLicenseActivationDenied(e);
                              };
                    }
               }
               lm.ForceTrialMode = false;
               lm.TrialMode = true;

               // Array.IndexOf throws on a null array, hence the null check. The match is exact
               // and case-sensitive: an argument list of {"config"} opens the wizard, but "Config"
               // does not.
               if (FrontFaceApp.Args != null)
               {
                    if (Array.IndexOf(FrontFaceApp.Args, "config") >= 0)
                    {
                         lm.ShowLicenseWizard(false, false);
                    }
               }
          }

          /// <summary>
          /// Returns false when the file fails to load or the license is expired; an expired
          /// license also shuts the application down. A license exception is handed to
          /// HandleLicenseManagerException, and loading then continues unless it asked to quit.
          /// </summary>
          private bool LoadUserInterface(string userInterfacePath)
          {
               branolix.LicenseManager.LicenseManager licenseManager = null;
               Log.Verbose(LogMessages.LoadingUserInterface, userInterfacePath);
               if (this.UILoader.Load(userInterfacePath))
               {
                    UserInterface ui = this.UILoader.UserInterface;
                    Log.Verbose(LogMessages.UserInterfaceLoaded, ui.ID);
                    // The global DotNetBar Metro style is set once the interface has loaded,
                    // before any licence dialog in this method can appear.
                    StyleManager.MetroColorGeneratorParameters = new MetroColorGeneratorParameters(System.Drawing.Color.White, System.Drawing.Color.SteelBlue);
                    StyleManager.Style = eStyle.Metro;
                    licenseManager = branolix.LicenseManager.LicenseManager.Instance;
                    this.SetLicenseInfoHandler(licenseManager);
                    try
                    {
                         licenseManager.StartSession();
                         // Only the date parts are compared. An expiry at 18:00 today matches at
                         // 09:00 today, while an expiry that has already passed on an earlier date
                         // does not and is left to IsExpired below. After the close or shutdown,
                         // execution still continues to that check.
                         if (licenseManager.ExpirationDate.Date == DateTime.Now.Date)
                         {
                              licenseManager.ShowLicenseWizard(false, false);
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
                         // The exception is not rethrown. The licence manager handles it, and
                         // loading continues to the IsExpired check.
                         licenseManager.HandleLicenseManagerException(ex, true);
                    }
                    // IsExpired also holds once the licence manager has asked the shell to quit, from
                    // the session or from the exception handling.
                    if (licenseManager.IsExpired)
                    {
                         System.Windows.Application.Current.Shutdown();
                         return false;
                    }
                    // The licence configuration is copied onto the interface before Initialize, so
                    // the interface starts with its licence level already known.
                    ui.ApplicationInfo.LicenseLevel = licenseManager.Configuration;
                    ui.Initialize();
                    string resourcePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(userInterfacePath), FrontFaceApp.licenseFileName);
                    Settings.Load(resourcePath, true, false);
                    // The app and widget catalogs are refreshed only after those settings are
                    // loaded.
                    this.AppService.AppRepository.Update();
                    this.WidgetService.WidgetRepository.Update();
                    // Subscriptions are keyed by ui.ID and made after the catalogs load. Activate
                    // comes last.
                    this.MessageHandler.SubscribeNamed(MessageTypes.QueryResult.ToString(), new MessageWorker(ui.QueryResultWorker), ui.ID);
                    this.MessageHandler.SubscribeNamed(MessageTypes.SettingChanged.ToString(), new MessageWorker(ui.SettingChangedWorker), ui.ID);
                    this.MessageHandler.SubscribeNamed(CoreAppMessageTypes.MessageReceived, new MessageWorker(ui.MessageReceivedWorker), ui.ID);
                    ui.Activate();
                    return true;
               }
               Log.Error(LogMessages.UserInterfaceNotLoaded);
               return false;
          }

          /// <summary>
          /// Places the interface's MainUI into rootGrid. It does nothing when no interface is
          /// loaded.
          /// </summary>
          public void AttachUserInterface()
          {
               Log.Verbose(LogMessages.AttachingUserInterface);
               if (this.UILoader.UserInterface != null)
               {
                    int index = this.rootGrid.Children.Add(this.UILoader.UserInterface.MainUI);
                    Log.Verbose(LogMessages.UserInterfaceAttached, this.UILoader.UserInterface.ID);
               }
          }

          private void UILoader_WindowModeChanged(object sender, WindowModeChangedEventArgs e)
          {
               // Events without an interface are ignored and not logged.
               if (e.UserInterface == null)
               {
                    return;
               }
               Log.Info("Window Mode Changed:\n" +
                        "\nprevMode={0}" +
                        "\nmode={1}",
                        e.OldWindowMode.ToString(),
                        e.NewWindowMode.ToString());
               // Fullscreen sets the state before the style. Modes not listed leave the window
               // unchanged.
               switch (e.NewWindowMode)
               {
                    case WindowMode.Fullscreen:
                         {
                              // Full screen is a maximized window with no border or caption that
                              // cannot be resized.
                              this.WindowState = System.Windows.WindowState.Maximized;
                              this.WindowStyle = System.Windows.WindowStyle.None;
                              this.ResizeMode = System.Windows.ResizeMode.NoResize;
                         }
                         break;
                    case WindowMode.Maximized:
                         {
                              // Maximized and Minimized change only the state; the style and
                              // resize mode set by a prior Fullscreen are kept.
                              this.WindowState = System.Windows.WindowState.Maximized;
                         }
                         break;
                    case WindowMode.Minimized:
                         {
                              this.WindowState = System.Windows.WindowState.Minimized;
                         }
                         break;
               }
          }

          /// <summary>
          /// The first argument is true on every Windows version except Windows 7. The last
          /// argument is true unless the licence Configuration is 2.
          /// </summary>
          private void UpdateShellIntegration()
          {
               // For example, on Windows 7 this is false and on any other version it is true.
               bool notWindows7 = branolix.m.Common.Windows.Version != branolix.m.Common.Windows.WindowsVersion.Windows7;
               string executablePath = null;
               executablePath = FrontFaceApp.AppPath;
               bool updated = branolix.m.Gui.WindowService.ShutdownWindowsShell(notWindows7, false, executablePath, true, branolix.LicenseManager.LicenseManager.Instance.Configuration != 2);
          }

          /// <summary>
          /// Acts only on flags whose state changed. A flag in the new set but not the previous one
          /// is applied, and a flag in the previous set but not the new one is undone. Unchanged
          /// flags are left alone. Example: previous HideTaskbar, new HideTaskbar|TopMost, so only
          /// TopMost runs and sets Topmost. Any change to FullKiosk throws.
          /// </summary>
          private void UILoader_ApplicationOptionsChanged(object sender, ApplicationOptionsChangedEventArgs e)
          {
               if (e.UserInterface == null)
               {
                    return;
               }
               Log.Info("Ptions Changed:\n" +
                        "\noptions={0}", e.UserInterface.Name);
               // Every defined enum value is tested. A value made of several bits counts as set
               // only when all its bits are set. A member equal to zero, if the enum has one,
               // passes the first test and fails the second, so it does nothing.
               Array values = Enum.GetValues(typeof(ApplicationOptions));
               foreach (ApplicationOptions option in values)
               {
                    if ((option & e.NewApplicationOptions) == option)
                    {
                         if ((option & e.OldApplicationOptions) != option)
                         {
                              switch (option)
                              {
                                   case ApplicationOptions.FullKiosk:
                                        throw new NotSupportedException();
                                   case ApplicationOptions.HideTaskbar:
                                        branolix.m.Gui.WindowService.HideTaskBar();
                                        // continue moves to the next enum value; nothing follows
                                        // the switch inside the loop, so it acts like break here.
                                        continue;
                                   case ApplicationOptions.HideDesktop:
                                        branolix.m.Gui.WindowService.HideDesktop();
                                        continue;
                                   case ApplicationOptions.ShutdownWindowsShell:
                                        this.UpdateShellIntegration();
                                        // After the shell is shut down, the interface is given the
                                        // handle WindowService now reports for the shell window.
                                        e.UserInterface.SetShellHandle(branolix.m.Gui.WindowService.ShellWindowHandle);
                                        continue;
                                   case ApplicationOptions.TopMost:
                                        this.Topmost = true;
                                        continue;
                                   case ApplicationOptions.Transparent:
                                        this.WindowStyle = System.Windows.WindowStyle.None;
                                        // WPF lets AllowsTransparency change only before the
                                        // window's handle exists. Once the window has a handle,
                                        // only the WindowStyle change takes effect.
                                        if (new WindowInteropHelper(this).Handle == IntPtr.Zero)
                                        {
                                             this.AllowsTransparency = true;
                                        }
                                        continue;
                                   case ApplicationOptions.HandleNativeApps:
                                        // Idle detection and monitoring start before the events
                                        // are subscribed. If WindowManager is still null
                                        // afterwards, subscribing is skipped.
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
                                   case ApplicationOptions.RestoreShellToDefault:
                                        // This option only writes a log line.
                                        Log.Default("AppLoader is runnig in debug mode");
                                        continue;
                                   case ApplicationOptions.HideMouseCursor:
                                        // Applied as the option appears.
                                        branolix.m.Gui.WindowService.HideCursor();
                                        continue;
                                   default:
                                        continue;
                              }
                         }
                    }
                    else if ((option & e.OldApplicationOptions) == option)
                    {
                         switch (option)
                         {
                              case ApplicationOptions.FullKiosk:
                                   throw new NotSupportedException();
                              case ApplicationOptions.HideTaskbar:
                                   {
                                        branolix.m.Gui.WindowService.ShowTaskBar();
                                   }
                                   break;
                              case ApplicationOptions.HideDesktop:
                                   {
                                        branolix.m.Gui.WindowService.ShowDesktop();
                                   }
                                   break;
                              case ApplicationOptions.ShutdownWindowsShell:
                                   {
                                        branolix.m.Gui.WindowService.RestoreWindowsShell();
                                   }
                                   break;
                              case ApplicationOptions.TopMost:
                                   {
                                        this.Topmost = false;
                                   }
                                   break;
                              case ApplicationOptions.Transparent:
                                   {
                                        if (new WindowInteropHelper(this).Handle == IntPtr.Zero)
                                        {
                                             this.AllowsTransparency = false;
                                        }
                                   }
                                   break;
                              case ApplicationOptions.HandleNativeApps:
                                   {
                                        // StopMonitoring is called only when a WindowManager
                                        // exists; the && keeps a null manager from being
                                        // dereferenced.
                                        bool monitoringStopped = this.AppService.WindowManager != null && this.AppService.WindowManager.StopMonitoring();
                                        this.AppService.EnableIdleDetection = false;
                                        if (this.AppService.WindowManager != null)
                                        {
                                             // Removing newly created delegates works because
                                             // delegate removal matches by target and method, not
                                             // by instance.
                                             this.AppService.WindowManager.AppWindowActivated -= new AppWindowEventHandler(NativeWindows_AppWindowActivated);
                                             this.AppService.WindowManager.AppWindowInplacePositionChanging -= new AppWindowStateEventHandler(NativeWindows_AppWindowPositionChanging);
                                             this.AppService.WindowManager.AppWindowDestroyed -= new AppWindowEventHandler(NativeWindows_AppWindowDestroyed);
                                        }
                                   }
                                   break;
                              case ApplicationOptions.RestoreShellToDefault:
                                   {
                                        // Removing this option also only logs.
                                        Log.Default("AppLoader is runnig in debug mode");
                                   }
                                   break;
                         }
                    }
               }
          }

          private void NativeWindows_AppWindowDestroyed(object sender, AppWindowEventArgs e)
          {
               // Native window events are reduced to the application ID and a Queries value for
               // the hub's query receivers.
               this.MessageHandler.NotifyQueryReceivers(e.App.ApplicationID, Queries.OnApplicationWindowDestroyed);
          }

          private void NativeWindows_AppWindowPositionChanging(object sender, ref RECT position, AppWindowEventArgs e)
          {
               // The position is passed by ref but is neither read nor changed; only the
               // application ID is forwarded.
               this.MessageHandler.NotifyQueryReceivers(e.App.ApplicationID, Queries.OnApplicationWindowStateChanged);
          }

          private void NativeWindows_AppWindowActivated(object sender, AppWindowEventArgs e)
          {
               this.MessageHandler.NotifyQueryReceivers(e.App.ApplicationID, Queries.OnApplicationWindowActivated);
          }

          /// <summary>
          /// Order matters here. isSuspended is set first so that close attempts are cancelled and the
          /// restore message is honoured. The window is then unhosted and the shell and desktop
          /// windows are brought back, and only then is an app activated. RelaunchApplication
          /// undoes these steps in roughly the reverse order.
          /// </summary>
          public void SuspendApplication(bool hideWindow)
          {
               AppProxy proxy = null;
               this.isSuspended = true;
               this.WindowState = System.Windows.WindowState.Minimized;
               this.AppService.Hosted = false;
               branolix.m.Gui.WindowService.SetHostWindow(IntPtr.Zero);
               branolix.m.Gui.WindowService.RestoreWindowsShell();
               this.SetDesktopWindowsVisible(true);
               // The app proxy returned here decides whether a native window is attached. A null
               // proxy fails the type test and leads to Detach.
               proxy = this.AppService.ActivateApp();
               if (proxy is NativeAppProxy)
               {
                    // A native app whose window title equals Strings.ShellWindowTitle is detached
                    // rather than attached.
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
                    // Hidden only on request. RelaunchApplication calls Show, which brings the
                    // window back either way.
                    this.Hide();
               }
          }

          /// <summary>
          /// Requires a loaded user interface; ui is used without a null check. isSuspended is cleared
          /// only after Show, so closing stays blocked until the relaunch has finished.
          /// </summary>
          public void RelaunchApplication()
          {
               // The shell integration is applied first, before hosting is restored.
               this.UpdateShellIntegration();

               UserInterface ui = this.UILoader.UserInterface;

               // A synchronous HideInfoWindow message is delivered straight to the interface,
               // bypassing MessageService.
               branolix.m.Sdk.MessageEventArgs q = new branolix.m.Sdk.MessageEventArgs();
               branolix.m.Sdk.Message m = new branolix.m.Sdk.Message();
               m.Type = "HideInfoWindow";
               m.IsAsync = false;
               q.Message = m;
               ui.OnMessageReceived(q);
               this.AppService.Hosted = true;
               // Hosting is switched back on with this window's HWND, reversing the zero handle
               // set in SuspendApplication.
               branolix.m.Gui.WindowService.SetHostWindow(new WindowInteropHelper(this).Handle);
               AppProxy proxy = this.AppService.ActivateApp();
               if (proxy is NativeAppProxy)
               {
                    this.AppService.WindowManager.Attach((proxy as NativeAppProxy).WindowHandle);
               }
               else
               {
                    this.AppService.WindowManager.Detach();
               }
               // A fixed half-second pause on the UI thread between activating the app and hiding
               // the desktop windows. The window does not respond during that time.
               Thread.Sleep(500);
               this.SetDesktopWindowsVisible(false);
               // Start-up methods run for whichever proxy was activated, before the window is
               // shown.
               this.AppService.StartApplicationStartUpMethods(proxy, true, true);
               this.Show();
               this.isSuspended = false;
          }

          /// <summary>
          /// Collects top-level windows of class WorkerW, plus the Progman window titled "Program
          /// Manager". &amp;&amp; binds tighter than ||, so the title test applies only to Progman.
          /// Requires desktopWindows to exist; SetDesktopWindowsVisible creates it before calling here.
          /// </summary>
          public void RefreshWindowHandles()
          {
               this.desktopWindows.Clear();
               EnumWindowsProc enumerationCallback = delegate(IntPtr hwnd, IntPtr lParam)
               {
                    string windowClassIdentifier = NativeMethods.GetClassName(hwnd);
                    // The window text is fetched only for Progman, the one class whose title is
                    // tested.
                    string windowText = "";
                    if (windowClassIdentifier == "Progman")
                    {
                         windowText = NativeMethods.GetWindowText(hwnd);
                    }
                    if (windowClassIdentifier == "WorkerW" || windowClassIdentifier == "Progman" && windowText == "Program Manager")
                    {
                         this.desktopWindows.Add(hwnd);
                    }
                    // Returning true lets EnumWindows continue through all top-level windows. Its
                    // result is ignored.
                    return true;
               };
               bool result = NativeMethods.EnumWindows(enumerationCallback, IntPtr.Zero);
          }

          private void SetDesktopWindowsVisible(bool visible)
          {
               // A fresh list on every call, so handles from a previous call never carry over.
               this.desktopWindows = new List<IntPtr>();
               this.RefreshWindowHandles();

               foreach (IntPtr hWnd in this.desktopWindows)
               {
                    // true shows every collected window, as SuspendApplication needs; false hides
                    // them, as RelaunchApplication needs.
                    if (visible)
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

          private void UserNotificationList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
          {
               // Only Add actions are persisted here; removals, replacements and resets do not
               // trigger a save. The Save result is ignored.
               if (e.Action == NotifyCollectionChangedAction.Add)
               {
                    bool notificationsSaved = this.NotificationService.Save(FrontFaceApp.Notifications);
               }
          }
     }
}
