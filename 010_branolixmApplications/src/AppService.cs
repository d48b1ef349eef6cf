using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;

using branolix.m.Sdk;
using branolix.m.AppLoader;
using branolix.m.Applications.NativeWindows;

namespace branolix.m.Applications
{
    /// <summary>
    /// Runs the apps, as WidgetService runs the widgets: their catalogue (an AppRepository over
    /// the apps folder), the opened apps and the current one. Apps are loaded through AppProxy,
    /// a Win32 app runs as a NativeAppProxy, whose window the WindowManager follows; the AppHost
    /// shows the others.
    /// </summary>
    public class AppService
    {
        public delegate void CurrentAppChangedEventHandler(object sender, AppEventArgs e);

        public delegate void CurrentAppTitleChangedEventHandler(object sender, AppTitleEventArgs e);

        private Thread guiThread;
        private AppProxy currentApp;

        #region Constructor

        public AppService(IntPtr hostWindowHandle, String repositoryPath, AppHost appHost, Thread guiThread = null,
            bool windowHooking = false, bool useCache = true, MessageService messageService = null)
        {
            this.HostWindowHandle = hostWindowHandle;
            this.AppHost = appHost;
            this.guiThread = guiThread;
            this.WindowHooking = windowHooking;
            this.MessageService = messageService;
            this.OpenedApps = new ObservableCollection<AppProxy>();
            this.BackgroundService = new BackgroundService(this.OpenedApps, guiThread);
            this.BackgroundService.StartService();
            this.WindowManager = new WindowManager(this);

            if (!String.IsNullOrEmpty(repositoryPath))
            {
                this.AppRepository = new AppRepository(repositoryPath, useCache);
                this.AppRepository.Refresh(true);
            }
        }

        #endregion Constructor

        #region Properties

        public AppRepository AppRepository { get; private set; }

        public ObservableCollection<AppProxy> OpenedApps { get; private set; }

        public BackgroundService BackgroundService { get; private set; }

        public MessageService MessageService { get; private set; }

        public AppHost AppHost { get; private set; }

        public WindowManager WindowManager { get; private set; }

        /// <summary>
        /// The shell's window, which the attached Win32 app window goes into while Hosted.
        /// </summary>
        public IntPtr HostWindowHandle { get; set; }

        public bool Hosted { get; set; }

        /// <summary>
        /// Whether StartWindowMonitoring hooks the windows of the Win32 apps.
        /// </summary>
        public bool WindowHooking { get; set; }

        public bool EnableIdleDetection { get; set; }

        public event CurrentAppChangedEventHandler CurrentAppChanged;

        public event CurrentAppTitleChangedEventHandler CurrentAppTitleChanged;

        /// <summary>
        /// The app last shown; a change raises CurrentAppChanged and CurrentAppTitleChanged.
        /// </summary>
        public AppProxy CurrentApp
        {
            get { return this.currentApp; }
            private set
            {
                if (this.currentApp == value)
                    return;
                this.currentApp = value;
                if (this.CurrentAppChanged != null)
                    this.CurrentAppChanged(this, new AppEventArgs { App = value });
                this.OnCurrentAppTitleChanged();
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Starts an app of the catalogue: a Win32 app as its process with args as its arguments,
        /// any other through AppProxy.Load (on the GUI thread), linked to the message and
        /// background services, with args for its Main. Null when it cannot be started.
        /// </summary>
        public AppProxy CreateApp(AppInfo appInfo, object args = null)
        {
            if (appInfo == null)
                return null;

            if (appInfo.Type == AppType.Win32)
            {
                NativeAppProxy nativeApp = NativeAppProxy.Start(appInfo, args as string);
                if (nativeApp != null)
                    this.OpenedApps.Add(nativeApp);
                return nativeApp;
            }

            AppProxy app = AppProxy.Load(AppDomain.CurrentDomain, appInfo.FilePath, this.guiThread);
            if (app == null)
                return null;

            // App.Init reads the app's folder from its AppInfo.
            app.AppInfo = appInfo;
            app.SetDependencyProperties();
            app.BackgroundServiceCancellationTokenSource = new CancellationTokenSource();
            app.BackgroundServiceCancellationToken = app.BackgroundServiceCancellationTokenSource.Token;
            app.PropertyChanged += app_PropertyChanged;
            app.MessageSent += app_MessageSent;
            app.BackgroundTaskEvent += app_BackgroundTaskEvent;
            app.BackgroundTask2Event += app_BackgroundTask2Event;
            app.CancelBackgroundService += app_CancelBackgroundService;

            // Listed before Init, so that the background service finds it when Init sets a period.
            this.OpenedApps.Add(app);
            this.StartApplicationStartUpMethods(app, true, true, args);
            return app;
        }

        /// <summary>
        /// Runs an app's start-up methods: Init (which does its work once) and Main. A Win32 app
        /// has none.
        /// </summary>
        public void StartApplicationStartUpMethods(AppProxy app, bool init, bool main, object args = null)
        {
            if (app == null || app is NativeAppProxy)
                return;
            if (init)
                app.Init();
            if (main)
                app.Main(args);
        }

        public AppProxy FindOpenedApp(string applicationId)
        {
            this.DropEndedApps();
            return this.OpenedApps.FirstOrDefault(app => app.ApplicationID == applicationId);
        }

        /// <summary>
        /// Makes the app current; a Win32 app's window is brought to the front, the UI of any
        /// other replaces the current one's in the AppHost. False when the app has no UI.
        /// </summary>
        public bool ShowApp(AppProxy app, bool useTransition = false)
        {
            if (app == null)
                return false;
            if (app is NativeAppProxy)
                this.WindowManager.Attach((app as NativeAppProxy).WindowHandle);
            else
            {
                AppProxy previous = this.AppHost.CurrentApp;
                if (!this.AppHost.ShowAppUI(app, useTransition))
                    return false;
                // Its UI took the place of the one shown before.
                if (previous != null && previous != app)
                    previous.OnUIVisibiltyChanged(Visibility.Visible, Visibility.Hidden);
            }
            this.CurrentApp = app;
            return true;
        }

        public void HideApp(AppProxy app)
        {
            if (app != null && !(app is NativeAppProxy))
                this.AppHost.HideAppUI(app);
            if (app == this.CurrentApp)
                this.CurrentApp = null;
        }

        /// <summary>
        /// Ends an opened app: a Win32 app is asked to close its window; any other is told that it
        /// closes, leaves the AppHost and is disposed.
        /// </summary>
        public void CloseApp(AppProxy app)
        {
            if (app == null || !this.OpenedApps.Contains(app))
                return;
            NativeAppProxy nativeApp = app as NativeAppProxy;
            if (nativeApp != null)
            {
                nativeApp.Close();
            }
            else
            {
                if (app.IsShown)
                    this.AppHost.CloseAppUI(app);
                else
                    app.Close();
                app.Dispose();
            }
            if (app.BackgroundTimer != null)
                app.BackgroundTimer.Dispose();
            this.OpenedApps.Remove(app);
            if (app == this.CurrentApp)
                this.CurrentApp = null;
        }

        public void CloseAllApps()
        {
            foreach (AppProxy app in this.OpenedApps.ToList())
                this.CloseApp(app);
        }

        /// <summary>
        /// Makes the current app, or else the last opened one, current and shown again (when the
        /// shell is suspended or relaunched); null when no app runs.
        /// </summary>
        public AppProxy ActivateApp()
        {
            AppProxy app = this.CurrentApp ?? this.OpenedApps.LastOrDefault();
            if (app != null && !app.IsShown)
                this.ShowApp(app);
            return app;
        }

        /// <summary>
        /// Closes the Win32 apps whose process has ended, so that a lookup (which comes before each
        /// start) no longer finds them and they are started anew.
        /// </summary>
        private void DropEndedApps()
        {
            foreach (NativeAppProxy app in this.OpenedApps.OfType<NativeAppProxy>().Where(app => app.HasExited).ToList())
                this.CloseApp(app);
        }

        public void StartWindowMonitoring()
        {
            if (this.WindowHooking)
                this.WindowManager.StartMonitoring();
        }

        #endregion Public Methods

        #region Eventhandlers

        private void OnCurrentAppTitleChanged()
        {
            if (this.CurrentAppTitleChanged == null)
                return;
            NativeAppProxy nativeApp = this.currentApp as NativeAppProxy;
            string title = nativeApp != null ? nativeApp.Title : this.currentApp != null ? this.currentApp.Title : null;
            this.CurrentAppTitleChanged(this, new AppTitleEventArgs { Title = title });
        }

        void app_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            AppProxy app = sender as AppProxy;
            switch (e.PropertyName)
            {
                // Each period change re-registers the app with the background service.
                case "BackgroundServicePeriod":
                    this.BackgroundService.UpdateService(app);
                    break;
                case "MessageTypes":
                    if (this.MessageService != null)
                        this.MessageService.AddMessageTypes(app.MessageTypes);
                    break;
                case "Title":
                    if (app == this.CurrentApp)
                        this.OnCurrentAppTitleChanged();
                    break;
            }
        }

        void app_MessageSent(MessageEventArgs e)
        {
            if (this.MessageService != null)
                this.MessageService.SendMessage(e.Message, false);
        }

        void app_BackgroundTaskEvent(object sender, App.BackgroundTaskEventArgs e)
        {
            AppProxy app = sender as AppProxy;
            this.BackgroundService.RunBackgroundTask(e.Action, app.GUID, app.BackgroundServiceCancellationToken, app);
        }

        void app_BackgroundTask2Event(object sender, App.BackgroundTask2EventArgs e)
        {
            this.BackgroundService.RunBackgroundTask(e.Action, e.Args, (sender as AppProxy).GUID);
        }

        /// <summary>
        /// The app stops its background service: its running task is cancelled and, when it ends,
        /// calls the app's delegate.
        /// </summary>
        void app_CancelBackgroundService(object sender, App.BackgroundServiceCancelEventArgs e)
        {
            AppProxy app = sender as AppProxy;
            app.BackgroundServiceCancelDelegate = e.Delegate;
            app.BackgroundServiceCancellationTokenSource.Cancel();
        }

        #endregion Eventhandlers
    }
}
