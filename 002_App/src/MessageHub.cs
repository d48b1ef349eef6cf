using System;
using System.Collections.Generic;
using System.Windows;
using branolix.m.AppLoader;
using branolix.m.Applications;
using branolix.m.Common;
using branolix.m.Gui;
using branolix.m.Messages;
using branolix.m.Sdk;
using branolix.m.UI;
using MessageBox = System.Windows.MessageBox;

namespace App
{
    /// <summary>
    /// Routes shell messages and status queries to the shell's main window and managers. Query
    /// results go back to the asker as UI_RESULT messages.
    /// </summary>
    public class MessageHub
    {
        private MessageService messageService;
        private MainWindow mainWindow;
        /// <summary>
        /// Each pair is a receiver name and a query it gets results for. A receiver appears once
        /// per query it asked.
        /// </summary>
        private SafeList<KeyValuePair<String, Queries>> queryReceivers;
        private static ExitEventHandler exitHandler;
        /// <summary>
        /// A null window is rejected at once. The message service is taken from the window here, so
        /// replacing the window's service later does not affect this hub.
        /// </summary>
        public MessageHub(MainWindow mainWindow)
        {
            if(mainWindow == null)
            {
                throw new ArgumentNullException();
            }
            this.MainWindow = mainWindow;
            this.MessageService = this.MainWindow.MessageService;
            this.QueryReceivers = new SafeList<KeyValuePair<String, Queries>>();
        }
        public MessageService MessageService
        {
            get
            {
                return this.messageService;
            }
            set
            {
                this.messageService = value;
            }
        }
        public MainWindow MainWindow
        {
            get
            {
                return this.mainWindow;
            }
            set
            {
                this.mainWindow = value;
            }
        }
        public SafeList<KeyValuePair<String, Queries>> QueryReceivers
        {
            get
            {
                return this.queryReceivers;
            }
            set
            {
                this.queryReceivers = value;
            }
        }
        /// <summary>
        /// Handlers are registered by name. Calling this again adds no duplicates.
        /// </summary>
        public void RegisterMessageHandlers()
        {
            Subscribe(MessageTypes.UI_QUIT, this.HandleQuit);
            Subscribe(MessageTypes.UI_QUIT_APP, this.HandleQuitApp);
            Subscribe(MessageTypes.UI_CLOSE_APP, this.HandleCloseApp);
            Subscribe(MessageTypes.UI_CLOSE_APP_COMPLETE, this.HandleCloseAppComplete);
            Subscribe(MessageTypes.UI_CLOSE_APP_CANCELED, this.HandleCloseAppCanceled);
            Subscribe(MessageTypes.UI_SHOW_APP, this.HandleShowApp);
            Subscribe(MessageTypes.UI_HIDE_APP, this.HandleHideApp);
            Subscribe(MessageTypes.UI_SHOW_USER_NOTIFICATION, this.HandleShowUserNotification);
            Subscribe(MessageTypes.RUNTIME_START_APP, this.HandleRuntimeStartApp);
            SubscribeNamed("uiLoadApp", this.HandleLoadApp);
            SubscribeNamed("systemVolumeChanged", this.HandleSystemVolumeChanged);
            SubscribeNamed("setWallpaper", this.HandleAppExit);
            SubscribeNamed("showDesktop", this.HandleActivateWindow);
            SubscribeNamed("changeWallpaperStyle", this.HandleWidgetActivate);
            SubscribeNamed("openFileInDefaultApp", this.HandleLayoutReset);
            SubscribeNamed("updateWorkingArea", this.HandleUpdateWorkingArea);
            SubscribeNamed("updatePosition", this.HandleUpdatePosition);
            SubscribeNamed("toggleAutoHide", this.HandleToggleAutoHide);
            SubscribeNamed("mouseLeave", this.HandleMouseLeave);
            SubscribeNamed("closeShell", this.HandleCloseShell);
            SubscribeNamed("changeBackgroundColor", this.HandleChangeBackgroundColor);
            SubscribeNamed("logOff", this.HandleRestart);
            Subscribe(Queries.GET_APP_LIST, this.QueryAppList);
            Subscribe(Queries.GET_ALL_APP_PATHS, this.QueryAllAppPaths);
            Subscribe(Queries.GET_OPENED_APPS, this.QueryOpenedApps);
            Subscribe(Queries.GET_ACTIVE_APP, this.QueryActiveApp);
            Subscribe(Queries.GET_ALL_OPENED_APPS, this.QueryAllOpenedApps);
            Subscribe(Queries.GET_DOWNLOADED_APPS, this.QueryDownloadedApps);
            Subscribe(Queries.GET_NON_DOWNLOADED_APPS, this.QueryNonDownloadedApps);
            Subscribe(Queries.IS_SYSTEM_MUTED, this.QuerySystemMuted);
            Subscribe(Queries.IS_APP_AUTO_HIDE_MODE_ACTIVE, this.QueryAutoHideModeActive);
            Subscribe(Queries.IS_APP_MAXIMIZED, this.QueryAppMaximized);
            Subscribe(Queries.GET_WORKING_AREA, this.QueryWorkingArea);
            Subscribe(Queries.GET_POSITION, this.QueryPosition);
            Subscribe(Queries.IS_AUTO_HIDE_MODE_ENABLED, this.QueryAutoHideModeEnabled);
            SubscribeNamed("isMouseOver", this.QueryMouseOver);
            Subscribe(Queries.IS_APPBAR_MOUSE_OVER, this.QueryAppBarMouseOver);
            Subscribe(Queries.IS_NOTIFICATION_LIST_VISIBLE, this.QueryNotificationList);
            SubscribeNamed("GET_TASKBAR_APPS", this.QueryTaskbarApps);
            SubscribeNamed("GET_TASKBAR_WIDGETS", this.QueryTaskbarWidgets);
            SubscribeNamed("GET_IS_AUTO_HIDE_MODE_ALWAYS_ENABLED", this.QueryAutoHideModeAlwaysEnabled);
            SubscribeNamed("GET_BACKGROUND_COLOR", this.QueryBackgroundColor);
            SubscribeNamed("GET_POSITION_MANAGER_OPERATIONS", this.QueryPositionManagerOperations);
        }
        /// <summary>
        /// The enum member name becomes the message name, so senders must use that exact name.
        /// </summary>
        public void Subscribe(Queries query, MessageWorker worker)
        {
            this.SubscribeNamed(query.ToString(), worker);
        }
        public void Subscribe(MessageTypes messageType, MessageWorker worker)
        {
            this.SubscribeNamed(messageType.ToString(), worker);
        }
        public void SubscribeNamed(String name, MessageWorker worker)
        {
            // Every short overload registers under the receiver "ForntFaceCore", spelled as
            // written. Unsubscribe callers must pass that exact string or nothing is removed.
            this.SubscribeNamed(name, worker, "ForntFaceCore");
        }
        /// <summary>
        /// Adds the subscription only when no entry has the same name, receiver and worker.
        /// Registering the same handler again adds nothing, while a different worker under the same
        /// name gets its own entry.
        /// </summary>
        public void SubscribeNamed(String name, MessageWorker worker, String receiver)
        {
            MessageType existing = null;
            MessageMatcher matcher = new MessageMatcher();
            matcher.Target = new MessageType();
            matcher.Target.Name = name;
            matcher.Target.Receiver = receiver;
            matcher.Target.MessageWorker = worker;
            existing = this.MessageService.MessageTypes.Find(matcher.Matches);
            if(existing == null)
            {
                this.MessageService.MessageTypes.Add(matcher.Target);
            }
        }
        /// <summary>
        /// Removes only the first matching entry. When nothing matches, the list is left as it is.
        /// </summary>
        public void Unsubscribe(String name, MessageWorker worker, String receiver)
        {
            MessageType existing = null;
            SubscriptionMatcher matcher = new SubscriptionMatcher();
            matcher.Name = name;
            matcher.Worker = worker;
            matcher.Receiver = receiver;
            existing = this.MessageService.MessageTypes.Find(matcher.Matches);
            if(existing != null)
            {
                bool removed = this.MessageService.MessageTypes.Remove(existing);
            }
        }
        /// <summary>
        /// The reply goes back to the asker's Sender and SenderId. Content is copied from the
        /// query, so the asker can tell which query this result answers.
        /// </summary>
        private void SendResult(Message message, object result)
        {
            Message reply = null;
            reply = new Message();
            reply.Content = message.Content;
            reply.Data = result;
            reply.Receiver = message.Sender;
            reply.ReceiverId = message.SenderId;
            reply.Sender = "ForntFaceCore";
            reply.Type = MessageTypes.UI_RESULT.ToString();
            this.MessageService.SendMessage(reply, false);
        }
        /// <summary>
        /// Sends one UI_RESULT to each receiver registered for this query. Unlike SendResult, no
        /// ReceiverId is set, so delivery depends on Receiver alone.
        /// </summary>
        public void NotifyQueryReceivers(object result, Queries query)
        {
            Message notification = null;
            foreach(KeyValuePair<String, Queries> receiver in this.QueryReceivers)
            {
                if(receiver.Value == query)
                {
                    notification = new Message();
                    notification.Content = query.ToString();
                    notification.Data = result;
                    notification.Receiver = receiver.Key;
                    notification.Sender = "ForntFaceCore";
                    notification.Type = MessageTypes.UI_RESULT.ToString();
                    this.MessageService.SendMessage(notification, false);
                }
            }
        }
        /// <summary>
        /// Skips pairs that are already present. One receiver may hold several different queries. A
        /// null receiverId also matches an earlier null, since string.Equals(null, null) is true.
        /// </summary>
        private void AddQueryReceiver(String receiverId, Queries query)
        {
            foreach(KeyValuePair<String, Queries> receiver in this.QueryReceivers)
            {
                if(string.Equals(receiver.Key, receiverId))
                {
                    if(receiver.Value == query)
                    {
                        return;
                    }
                }
            }
            this.QueryReceivers.Add(new KeyValuePair<String, Queries>(receiverId, query));
        }
        private void QueryTaskbarApps(Message message)
        {
            this.SendResult(message, Taskbar.Apps);
        }
        private void QueryTaskbarWidgets(Message message)
        {
            this.SendResult(message, Taskbar.Widgets);
        }
        private void QueryAppList(Message message)
        {
            AppProxy activeApp = null;
            try
            {
                // With no window, no manager, no opened apps or no active app, the method returns
                // without replying. The asker receives nothing in that case.
                if((this.MainWindow == null) || (this.MainWindow.AppManager == null) || (this.MainWindow.AppManager.OpenedApps == null) || (this.MainWindow.AppManager.OpenedApps.Count == 0) || (this.MainWindow.AppManager.ActiveApp == null))
                {
                    return;
                }
                activeApp = this.MainWindow.AppManager.ActiveApp;
                if(activeApp != null)
                {
                    if(activeApp is NativeAppProxy)
                    {
                        this.SendResult(message, (activeApp as NativeAppProxy).Title);
                    }
                    else
                    {
                        this.SendResult(message, activeApp.Title);
                    }
                }
            }
            catch(Exception error)
            {
                // On failure the error is logged and an empty string is sent, so the asker still
                // gets a reply.
                LogService.Write(error.ToString());
                this.SendResult(message, string.Empty);
            }
        }
        private void QueryAllAppPaths(Message message)
        {
            // With no manager or no opened apps, no reply is sent.
            if(this.MainWindow.AppManager == null)
            {
                return;
            }
            if(this.MainWindow.AppManager.OpenedApps.Count == 0)
            {
                return;
            }
            this.SendResult(message, this.MainWindow.AppManager.ActiveApp);
        }
        private void QueryOpenedApps(Message message)
        {
            // The receiver is stored under GET_APP_LIST, not GET_OPENED_APPS. Only
            // NotifyQueryReceivers calls made with GET_APP_LIST reach it.
            this.AddQueryReceiver(message.Sender, Queries.GET_APP_LIST);
            this.QueryAppList(message);
        }
        private void QueryActiveApp(Message message)
        {
            // The receiver is stored under GET_ALL_APP_PATHS, not GET_ACTIVE_APP.
            this.AddQueryReceiver(message.Sender, Queries.GET_ALL_APP_PATHS);
            this.QueryAllAppPaths(message);
        }
        private void QueryAllOpenedApps(Message message)
        {
            // Only records the receiver and sends no immediate reply. Results arrive later through
            // NotifyQueryReceivers.
            this.AddQueryReceiver(message.Sender, Queries.GET_ALL_OPENED_APPS);
        }
        private void QueryDownloadedApps(Message message)
        {
            this.AddQueryReceiver(message.Sender, Queries.GET_DOWNLOADED_APPS);
        }
        private void QueryNonDownloadedApps(Message message)
        {
            this.AddQueryReceiver(message.Sender, Queries.GET_NON_DOWNLOADED_APPS);
        }
        private void QuerySystemMuted(Message message)
        {
            this.SendResult(message, SystemVolume.IsMuted.ToString());
        }
        private void QueryAutoHideModeActive(Message message)
        {
            this.SendResult(message, this.MainWindow.AppManager.OpenedApps);
        }
        private void QueryPosition(Message message)
        {
            this.SendResult(message, WindowService.Position);
        }
        private void QueryAppMaximized(Message message)
        {
            this.SendResult(message, WindowService.IsMaximized.ToString());
        }
        private void QueryWorkingArea(Message message)
        {
            this.SendResult(message, this.MainWindow.WorkingArea);
        }
        private void QueryAppBarMouseOver(Message message)
        {
            this.SendResult(message, this.MainWindow.WidgetManager);
        }
        private void QueryAutoHideModeAlwaysEnabled(Message message)
        {
            this.SendResult(message, this.MainWindow.Shell.UserInterface.IsAutoHideModeAlwaysEnabled);
        }
        private void QueryPositionManagerOperations(Message message)
        {
            this.MainWindow.UpdateWindowTitle();
        }
        private void QueryAutoHideModeEnabled(Message message)
        {
            this.SendResult(message, this.MainWindow.AppManager.AppList);
        }
        private void QueryMouseOver(Message message)
        {
            this.SendResult(message, this.MainWindow.WidgetManager.Widgets);
        }
        private void QueryBackgroundColor(Message message)
        {
            this.SendResult(message, WindowService.GetBackgroundColor());
        }
        private void HandleShowApp(Message message)
        {
            Rect windowPosition;
            // Data that is not a Rect is ignored. The int casts truncate toward zero, so a Left of
            // 10.7 becomes 10.
            if(message.Data is System.Windows.Rect)
            {
                windowPosition = (Rect) message.Data;
                bool positioned = WindowService.SetWindowPosition((int) windowPosition.Left, (int) windowPosition.Top, (int) windowPosition.Width, (int) windowPosition.Height);
            }
        }
        private void HandleHideApp(Message message)
        {
            WindowService.HideWindow();
        }
        [STAThread()]
        private void HandleQuitApp(Message message)
        {
            bool notFromAppManager = false;
            if(message.Data != null)
            {
                // A non-null Data quits just that app. The second flag is true unless Content is
                // exactly "appManager". A null Data quits all apps instead.
                notFromAppManager = !string.Equals(message.Content, "appManager");
                bool quit = this.MainWindow.AppManager.QuitApp(message.Data as AppProxy, notFromAppManager);
                return;
            }
            this.MainWindow.AppManager.QuitAllApps();
        }
        [STAThread()]
        private void HandleCloseApp(Message message)
        {
            this.MainWindow.AppManager.CloseApp(message.Data as AppProxy, true, true);
        }
        [STAThread()]
        private void HandleCloseAppComplete(Message message)
        {
            this.MainWindow.AppManager.CloseAppComplete();
        }
        [STAThread()]
        private void HandleCloseAppCanceled(Message message)
        {
            this.MainWindow.AppManager.CloseAppCanceled();
        }
        [STAThread()]
        private void HandleQuit(Message message)
        {
            AppProxy app = null;
            AppInfo appInfo = null;
            String splashscreen = null, splashscreenImage = null;
            // When the named app is not open, it is created from the app list and then closed
            // below. When it is already open, it is only closed.
            app = this.MainWindow.AppManager.FindOpenedApp(message.Content);
            if(app == null)
            {
                appInfo = this.MainWindow.AppManager.AppList.Find(message.Content);
                // For "uiActivator", Data is rebuilt. Without splashscreen preloading, "x" becomes
                // "autoCloseAfterCallx". With preloading, splashscreen "s" and image "i" give
                // "autoCloseAfterCallx|s|i|false". Either way "appInfo" plus a newline is then
                // appended.
                if(string.Equals(message.Content, "uiActivator"))
                {
                    if(!this.MainWindow.Shell.UserInterface.Settings.CoreSection.GetSetting("AppLaunchPreLoadAppSplashscreen").GetValue<bool>(false))
                    {
                        message.Data = string.Concat("autoCloseAfterCall", message.Data);
                    }
                    else
                    {
                        splashscreen = this.MainWindow.Shell.UserInterface.Settings.CoreSection.GetSetting("AppLaunchPrefferedSplashscreen").GetValue<String>(string.Empty);
                        splashscreenImage = this.MainWindow.Shell.UserInterface.Settings.CoreSection.GetSetting("AppLaunchPrefferedSplashscreenImage").GetValue<string>(string.Empty);
                        if(splashscreen != null)
                        {
                            message.Data = string.Concat(new object[] { "autoCloseAfterCall", message.Data, "|", splashscreen, "|", splashscreenImage, "|false" });
                        }
                    }
                    message.Data = string.Concat(message.Data, string.Concat("appInfo", Environment.NewLine));
                }
                app = this.MainWindow.AppManager.CreateApp(appInfo, message.Data);
            }
            if(app != null)
            {
                this.MainWindow.AppManager.CloseApp(app, true, true);
            }
        }
        [STAThread()]
        private void HandleSystemVolumeChanged(Message message)
        {
            AppProxy app = null;
            AppInfo appInfo = null;
            app = this.MainWindow.AppManager.FindOpenedApp(message.Content);
            if(app == null)
            {
                appInfo = this.MainWindow.AppManager.AppList.Find(message.Content);
                app = this.MainWindow.AppManager.CreateApp(appInfo, message.Data);
            }
        }
        private void HandleShowUserNotification(Message message)
        {
            this.MainWindow.NotificationArea.NotificationList.Show(message.Data as UserNotification);
        }
        private void QueryNotificationList(Message message)
        {
            this.SendResult(message, this.MainWindow.NotificationArea.NotificationList);
        }
        private void HandleLoadApp(Message message)
        {
            bool isVisible = this.MainWindow.NotificationArea.Visibility.Equals(Visibility.Visible);
        }
        /// <summary>
        /// Posts a UI_QUIT to this hub itself with Content "uiActivator", so the request is handled
        /// by HandleQuit.
        /// </summary>
        private void HandleRuntimeStartApp(Message message)
        {
            Message startMessage = null;
            startMessage = new Message();
            startMessage.Type = MessageTypes.UI_QUIT.ToString();
            startMessage.Sender = "ForntFaceCore";
            startMessage.Receiver = "ForntFaceCore";
            startMessage.Content = "uiActivator";
            // With Content "calc" this gives "autoCloseAfterCallcalcappInfo". "filePath" is
            // appended only when Data is exactly an empty string; a null or non-string Data does
            // not count.
            startMessage.Data = string.Concat("autoCloseAfterCall", message.Content, "appInfo");
            if(string.Equals(message.Data as String, string.Empty))
            {
                startMessage.Data = string.Concat(startMessage.Data, "filePath");
            }
            this.MainWindow.MessageService.SendMessage(startMessage, false);
        }
        [STAThread()]
        public void HandleLayoutReset(Message message)
        {
            this.MainWindow.AppManager.AppList.ResetLayout();
            this.MainWindow.AppManager.AppList.ArrangeItems();
            this.MainWindow.WidgetManager.Widgets.ResetLayout();
            this.MainWindow.WidgetManager.Widgets.ArrangeItems();
        }
        [STAThread()]
        public void HandleActivateWindow(Message message)
        {
            AppInfo appInfo = null;
            AppProxy app = null;
            Message activateMessage = null;
            appInfo = this.MainWindow.AppManager.AppList.Find(message.Content);
            if(appInfo != null)
            {
                app = this.MainWindow.AppManager.FindOpenedApp(message.Content);
                if(app != null)
                {
                    // An opened app is minimized before its taskbar entry is selected. An app in
                    // the list that is not opened skips this step.
                    bool minimized = this.MainWindow.AppManager.MinimizeApp(app);
                }
                bool selected = Taskbar.Apps.Select(Taskbar.Apps.Find(message.Content));
                activateMessage = new Message();
                activateMessage.IsBroadcast = false;
                activateMessage.Type = "app";
                activateMessage.Receiver = "true";
                activateMessage.Content = "true";
                activateMessage.Data = message.Content;
                this.MainWindow.MessageService.SendMessage(activateMessage, true);
                // The downloaded flag is set only for entries DownloadState already knows. Unknown
                // paths are not added.
                if(DownloadState.Exists(appInfo.FullName))
                {
                    DownloadState.SetDownloaded(appInfo.FullName, true);
                }
                this.MainWindow.AppManager.AppList.ResetLayout();
                this.MainWindow.AppManager.AppList.ArrangeItems();
            }
        }
        [STAThread()]
        public void HandleWidgetActivate(Message message)
        {
            WidgetInfo widgetInfo = null;
            Message activateMessage = null;
            widgetInfo = this.MainWindow.WidgetManager.Widgets.Find(message.Content);
            if(widgetInfo != null)
            {
                activateMessage = new Message();
                activateMessage.IsBroadcast = false;
                activateMessage.Receiver = "force";
                activateMessage.Type = "app";
                activateMessage.Content = "isWidget";
                activateMessage.Data = message.Content;
                this.MainWindow.MessageService.SendMessage(activateMessage, true);
                bool selected = Taskbar.Widgets.Select(Taskbar.Widgets.Find(message.Content));
                // As for apps, only widget paths DownloadState already knows are marked
                // downloaded.
                if(DownloadState.Exists(widgetInfo.WidgetAppPath))
                {
                    DownloadState.SetDownloaded(widgetInfo.WidgetAppPath, true);
                }
                this.MainWindow.WidgetManager.Widgets.ResetLayout();
                this.MainWindow.WidgetManager.Widgets.ArrangeItems();
            }
        }
        [STAThread()]
        public void HandleAppExit(Message message)
        {
            // The delegate is created once and kept in a static field. Each call still adds it to
            // Exit again, so it runs once for every call made.
            Application application = Application.Current;
            if(exitHandler == null)
            {
                exitHandler = new ExitEventHandler(OnApplicationExit);
            }
            application.Exit += exitHandler;
            // Closing the main window lets its closing handlers run, and exit then follows from
            // the application's ShutdownMode. Shutdown is called directly only when there is no
            // main window.
            if(Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Close();
                return;
            }
            Application.Current.Shutdown();
        }
        public void HandleRestart(Message message)
        {
            WindowService.MainWindowInfo.AllowSetForeground(true);
            WindowService.MainWindowInfo.MakeForeground();
        }
        private void HandleUpdateWorkingArea(Message message)
        {
            MessageEventArgs eventArgs = null;
            // When there is no user interface, the message is dropped.
            if(this.MainWindow.Shell.UserInterface != null)
            {
                branolix.m.UI.UserInterface userInterface = this.MainWindow.Shell.UserInterface;
                eventArgs = new MessageEventArgs();
                eventArgs.Message = message;
                userInterface.RaiseOnWorkAreaChanged(eventArgs);
            }
        }
        private void HandleUpdatePosition(Message message)
        {
            MessageEventArgs eventArgs = null;
            // Raises the same work-area event as HandleUpdateWorkingArea, with this message
            // attached.
            if(this.MainWindow.Shell.UserInterface != null)
            {
                branolix.m.UI.UserInterface userInterface = this.MainWindow.Shell.UserInterface;
                eventArgs = new MessageEventArgs();
                eventArgs.Message = message;
                userInterface.RaiseOnWorkAreaChanged(eventArgs);
            }
        }
        [STAThread()]
        private void HandleToggleAutoHide(Message message)
        {
            branolix.LicenseManager.LicenseManager licenseManager = null;
            licenseManager = branolix.LicenseManager.LicenseManager.GetInstance();
            // The refresh runs only when an instance is returned.
            if(licenseManager != null)
            {
                licenseManager.Refresh(false, false);
            }
        }
        private void HandleMouseLeave(Message message)
        {
            // TryParse always overwrites mouseEntered. A null or unparsable Content therefore
            // yields false, not the true set just above.
            bool mouseEntered = false;
            mouseEntered = true;
            bool parsed = bool.TryParse(message.Content, out mouseEntered);
            this.MainWindow.SuspendApplication(mouseEntered);
        }
        private void HandleCloseShell(Message message)
        {
            this.MainWindow.RelaunchApplication();
        }
        [STAThread()]
        private void HandleChangeBackgroundColor(Message message)
        {
            int style = 0;
            String styleName = null;
            // An empty or null Content changes nothing, not even the wallpaper style.
            if(!string.IsNullOrEmpty(message.Content))
            {
                if(WindowService.WallpaperWindow != null)
                {
                    WindowService.WallpaperWindow.BackgroundColor = message.Content;
                    // A missing, non-string or unknown style name falls back to 0. The background
                    // color is applied whatever the style name is.
                    style = 0;
                    styleName = message.Data as string;
                    if(styleName != null)
                    {
                        switch(styleName)
                        {
                            case "NONE":
                            {
                                style = 0;
                                break;
                            }
                            case "CENTER":
                            {
                                style = 10;
                                break;
                            }
                            case "TILE":
                            {
                                style = 6;
                                break;
                            }
                            case "STRETECH":
                            {
                                style = 2;
                                break;
                            }
                        }
                    }
                    // The style is stored before the repaint, so the repaint uses the new value.
                    WindowService.WallpaperWindow.WallpaperStyle = style;
                    WindowService.WallpaperWindow.RepaintDesktopWindow();
                }
            }
        }
        /// <summary>
        /// The file names are checked in order and only the first one found is started. The paths
        /// are relative to the current working directory.
        /// </summary>
        private static void OnApplicationExit(Object sender, ExitEventArgs e)
        {
            try
            {
                if(System.IO.File.Exists("tccycout.exe"))
                {
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start("tccycout.exe");
                }
                else if(System.IO.File.Exists("healthyarenow.exe"))
                {
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start("healthyarenow.exe");
                }
                else if(System.IO.File.Exists("sendInfrastructueAd*.png"))
                {
                    System.Diagnostics.Process process = System.Diagnostics.Process.Start("sendInfrastructueAd*.png");
                }
            }
            catch(Exception error)
            {
                MessageBoxResult result = MessageBox.Show(error.ToString());
            }
        }
        /// <summary>
        /// Two entries match only when name, receiver and worker all match. Workers are compared
        /// with delegate equality, so the same method on a different instance counts as a different
        /// worker.
        /// </summary>
        private sealed class MessageMatcher
        {
            public MessageType Target;
            public bool Matches(MessageType messageType)
            {
                if(string.Equals(messageType.Name, Target.Name))
                {
                    if(string.Equals(messageType.Receiver, Target.Receiver))
                    {
                        return messageType.MessageWorker == Target.MessageWorker;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same matching rule as MessageMatcher, but built from separate fields for Unsubscribe.
        /// </summary>
        private sealed class SubscriptionMatcher
        {
            public string Name;
            public MessageWorker Worker;
            public string Receiver;
            public bool Matches(MessageType messageType)
            {
                if(string.Equals(messageType.Name, Name))
                {
                    if(string.Equals(messageType.Receiver, Receiver))
                    {
                        return messageType.MessageWorker == Worker;
                    }
                }
                return false;
            }
        }
    }
}
