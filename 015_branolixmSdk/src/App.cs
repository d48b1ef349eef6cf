/*
 * Base class for a hosted app that talks to a core process only through Message objects. Init
 * loads settings and autostart data from the folder given by AppInfo, sets the name and ID, and
 * registers handlers for incoming message types. All outgoing requests (show/hide/close, URLs,
 * queries, notifications) are built as messages and passed to SendMessage(Message), which adds
 * sender details and raises MessageSent on a thread-pool task. Incoming query results, setting
 * changes and user notifications become events raised on the dispatcher captured in the
 * constructor. Background work is not run here: it is handed through events to whichever
 * subscriber runs it. AppInfo must be assigned before Init, because Init reads its WorkingDir.
 */
using branolix.m.Common;
using branolix.m.Gui;
using branolix.m.Gui.Controls;
using branolix.m.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace branolix.m.Sdk
{
    public partial class App : IDisposable
    {

        // Background timer/service related
        private int _BackgroundServicePeriod;
        /// <summary>
        /// Raised by RunBackgroundTask. With no subscriber, the task is dropped without running.
        /// </summary>
        public event BackgroundTaskEventHandler BackgroundTaskEvent;
        public event BackgroundTask2EventHandler BackgroundTask2Event;
        /// <summary>
        /// Raised by StopBackgroundService, carrying the caller's callback to the subscriber.
        /// </summary>
        public event BackgroundServiceCancelEventHandler CancelBackgroundService;
        /// <summary>
        /// Registrations added by MessageType.Create through RegisterMessageType and exposed by
        /// MessageTypes.
        /// </summary>
        private List<MessageType> _messageTypes;
        private AppInfo _appInfo;
        private string _title;
        /// <summary>
        /// Makes Init run only once per instance.
        /// </summary>
        internal bool isInitialized;
        /// <summary>
        /// Every event raised through dispatcher.Invoke runs on the thread that constructed this
        /// App, so the object should be created on the UI thread.
        /// </summary>
        internal Dispatcher dispatcher;
        /// <summary>
        /// Ensures UserInterfaceShown fires at most once; set by OnUserInterfaceShown.
        /// </summary>
        internal bool isUserInterfaceShown;
        private string _AppName;
        private string _AppCompany;
        private string _AppID;
        private string _AppInstance;
        private ApplicationSetting _settings;
        private Autostart _autostart;
        private Window _waitWindow;

        /// <summary>
        /// Each new App gets its own GUID instance id, so two objects for the same application
        /// still differ in ApplicationInstance, which SendMessage stamps on every message.
        /// </summary>
        public App()
        {

            this.ApplicationInstance = Guid.NewGuid().ToString();

            _messageTypes = new List<MessageType>();

            // CurrentDispatcher returns the dispatcher of the calling thread, creating one if that
            // thread has none.
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Init()
        {

            if (this.isInitialized) return;

            // The flag is set before loading, so if a later step throws, further Init calls return
            // at once and do not retry.
            this.isInitialized = true;

            // Settings des Agent laden
            this.Settings = ApplicationSetting.GetApplicationSettingsFromXML(this._appInfo.WorkingDir);

            // Autostart laden
            this.Autostart = Autostart.LoadAutostart(this._appInfo.WorkingDir);

            this.ApplicationName = ApiInformation.GetApplicationName(this);

            // The ID from the settings file is passed to MessageType.Create for each registration
            // below.
            this.ApplicationID = this.Settings.AppID;

            // Message types registrieren (after the name, which is their receiver)
            this.RegisterMessageType("AppInterCom", AppInterComMessage);
            this.RegisterMessageType("Common", CommonMessage);
            this.RegisterMessageType("ReturnMessage", ReturnMessage);
            this.RegisterMessageType("WidgetNeedsUpdate", WidgetNeedsUpdate);
            // The three Receive* handlers turn the message into event arguments and raise the
            // matching public event on the dispatcher thread.
            this.RegisterMessageType("QueryResult", ReceiveQueryResult);
            this.RegisterMessageType("SettingChanged", ReceiveSettingChanged);
            this.RegisterMessageType("HandleUserNotification", ReceiveUserNotification);
        }

        public virtual void Main(object args)
        {

        }

        /// <summary>
        /// Only the wait window is closed here; the timer and cancellation token source are left
        /// alone.
        /// </summary>
        public void Dispose()
        {
            if (this._waitWindow != null)
            {
                this._waitWindow.Close();
            }
        }

        /// <summary>
        /// Write-once in practice: a value is stored only while the field is null. Later
        /// assignments are ignored silently, while assigning null first leaves the slot open for a
        /// later value.
        /// </summary>
        public AppInfo AppInfo {
            get { return this._appInfo; }
            set
            {
                if (this._appInfo == null)
                {
                    this._appInfo = value;
                }
            }
        }

        public Timer BackgroundTimer { get; set; }

        public CancellationToken BackgroundServiceCancellationToken { get; set; }

        public CancellationTokenSource BackgroundServiceCancellationTokenSource { get; set; }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change. StopBackgroundService sets it to 0.
        /// </summary>
        public int BackgroundServicePeriod {
            get { return this._BackgroundServicePeriod; }
            set {
                _BackgroundServicePeriod = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("BackgroundServicePeriod"));
                }
            }
        }

        /// <summary>
        /// The delegate is wrapped in an Action and given to the BackgroundTaskEvent subscriber,
        /// which decides where and when it runs. Nothing runs in this method.
        /// </summary>
        public void RunBackgroundTask(BackgroundTask task)
        {
            if (this.BackgroundTaskEvent != null)
            {
                App.BackgroundTaskEventHandler handler = this.BackgroundTaskEvent;
                BackgroundTaskEventArgs args = new BackgroundTaskEventArgs();
                args.Action = new Action(task.Invoke);
                handler(this, args);
            }
        }

        /// <summary>
        /// Like the overload above, but the argument travels separately in e.Args, so the
        /// subscriber must call Action(Args).
        /// </summary>
        public void RunBackgroundTask(BackgroundTask2 task, object args)
        {
            if (this.BackgroundTask2Event != null)
            {
                App.BackgroundTask2EventHandler handler = this.BackgroundTask2Event;
                BackgroundTask2EventArgs e = new BackgroundTask2EventArgs();
                e.Action = new Action<object>(task.Invoke);
                e.Args = args;
                handler(this, e);
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers who change it change the
        /// registrations.
        /// </summary>
        public List<MessageType> MessageTypes
        {
            get { return this._messageTypes; }
        }

        public string ApplicationName
        {
            get { return this._AppName; }
            set { this._AppName = value; }
        }

        public string CompanyName
        {
            get { return this._AppCompany; }
            set { this._AppCompany = value; }
        }

        public string ApplicationID
        {
            get { return this._AppID; }
            set { this._AppID = value; }
        }

        public string ApplicationInstance
        {
            get { return this._AppInstance; }
            set { this._AppInstance = value; }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Title"));
            }
        }

        /// <summary>
        /// Null until Init runs; only code in the same assembly can replace it.
        /// </summary>
        public ApplicationSetting Settings {
            get
            {
                return this._settings;
            }
            internal set
            {
                this._settings = value;
            }
        }

        public Autostart Autostart {
            get { return this._autostart; }
            internal set { this._autostart = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event MessageEventHandler MessageSent;

        public event QueryEventHandler Result;

        public event SettingChangedEventHandler SettingChanged;

        public event UserNotificationEventHandler HandleUserNotification;

        /// <summary>
        /// If DataContent is not a UserNotification, the event is still raised, with a null
        /// UserNotification.
        /// </summary>
        internal void ReceiveUserNotification(Message msg)
        {
            App app = this;
            UserNotificationEventArgs e = new UserNotificationEventArgs();
            e.UserNotification = msg.DataContent as UserNotification;
            app.OnHandleUserNotification(e);
        }

        /// <summary>
        /// Content carries the setting's name and DataContent its new value.
        /// </summary>
        internal void ReceiveSettingChanged(Message msg)
        {
            App app = this;
            SettingChangedEventArgs e = new SettingChangedEventArgs();
            e.Setting = msg.Content;
            e.Value = msg.DataContent;
            app.OnSettingChanged(e);
        }

        /// <summary>
        /// Invoke is synchronous: the calling thread waits until every handler has finished on the
        /// dispatcher thread. Background priority puts the call behind higher-priority dispatcher
        /// work such as input and rendering.
        /// </summary>
        public void OnHandleUserNotification(UserNotificationEventArgs e)
        {
            if (this.HandleUserNotification != null)
                this.dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() => {
                    this.HandleUserNotification(this, e);
                }));
        }

        /// <summary>
        /// Same synchronous, Background-priority marshalling as OnHandleUserNotification.
        /// </summary>
        public void OnSettingChanged(SettingChangedEventArgs e)
        {
            if (this.SettingChanged != null)
                this.dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() => {
                    this.SettingChanged(this, e);
                }));
        }

        /// <summary>
        /// Content carries the query text and DataContent the result.
        /// </summary>
        internal void ReceiveQueryResult(Message msg)
        {
            App app = this;
            QueryEventArgs e = new QueryEventArgs();
            e.Query = msg.Content;
            e.Result = msg.DataContent;
            app.OnResult(e);
        }

        /// <summary>
        /// Handlers run on the dispatcher thread while the caller waits.
        /// </summary>
        public void OnResult(QueryEventArgs e)
        {
            if (this.Result != null)
                this.dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() => {
                    this.Result(this, e);
                }));
        }

        /// <summary>
        /// The core identifies this app by its folder (AppInfo.WorkingDir), so AppInfo must have supplied
        /// it before Close, Hide or Show is called.
        /// </summary>
        public void Close()
        {
            Message msg = new Message();
            msg.Receiver = "branolix.FrontFace.Core";
            msg.Type = "CloseApp";
            msg.Content = this.AppInfo.WorkingDir;
            // SendMessage only starts a task, so Close returns before the core has received the
            // request.
            this.SendMessage(msg);
        }

        /// <summary>
        /// Same pattern as Close with the HideApp type; a null AppInfo throws here on the calling
        /// thread.
        /// </summary>
        public void Hide()
        {
            Message msg = new Message();
            msg.Receiver = "branolix.FrontFace.Core";
            msg.Type = "HideApp";
            msg.Content = this.AppInfo.WorkingDir;
            this.SendMessage(msg);
        }

        /// <summary>
        /// Fordert die  FrontFaceOne an, die Anwendung anzuzeigen.
        /// </summary>
        public void Show()
        {
            Message msg = new Message();
            msg.Receiver = "branolix.FrontFace.Core";
            msg.Type = "ShowApp";
            msg.Content = this.AppInfo.WorkingDir;
            this.SendMessage(msg);
        }

        /// <summary>
        /// Fordert das Öffnen einer URL an.
        /// </summary>
        public void OpenURL(string url, bool asWebApp = false)
        {
            Message m = new Message();
            m.Receiver = "branolix.FrontFace.Core";
            m.Type = "OpenURL";
            m.Content = url;
            // The DataContent tag is the only thing that tells the receiver whether to open the
            // URL as a web app or normally.
            if (asWebApp)
                m.DataContent = "WebApp";
            else
                m.DataContent = "Normal";
            this.SendMessage(m);
        }

        /// <summary>
        /// Working directory choice: an explicit workingDir wins; otherwise the folder part of file
        /// is used, and the Windows folder when file has none. For example, "C:\Tools\run.exe"
        /// gives "C:\Tools", while "notepad.exe" gives the Windows folder.
        /// </summary>
        public void StartProcess(string file, string arguments = "", string workingDir = "", bool useShellExecute = false, bool throwException = false)
        {

            ProcessStartInfo p = new ProcessStartInfo(Environment.ExpandEnvironmentVariables(file), arguments);

            string windowsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);
            // The folder comes from the unexpanded path, so "%ProgramFiles%\x\y.exe" gives
            // "%ProgramFiles%\x", which is expanded further down. For a root path GetDirectoryName
            // returns null, which IsNullOrEmpty also catches.
            string workingDirectory = System.IO.Path.GetDirectoryName(file);

            if (String.IsNullOrEmpty(workingDir))
            {
                if (String.IsNullOrEmpty(workingDirectory))
                    workingDirectory = windowsPath;
            } else
            {
                workingDirectory = workingDir;
            }

            p.WorkingDirectory = Environment.ExpandEnvironmentVariables(workingDirectory);
            p.WindowStyle = ProcessWindowStyle.Maximized;
            p.UseShellExecute = useShellExecute;

            // Failures go to debug output and are swallowed unless throwException is true. The
            // started Process object is not kept, so the caller cannot track the process.
            try
            {
                Process result = Process.Start(p);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("App.StartProcess: " + ex.ToString());
                if (throwException)
                    throw (ex);
            }

        }

        /// <summary>
        /// A WPF element can have only one logical parent, so content still held by an earlier
        /// ChildWindow is detached first. Without this, reusing the same content in a second dialog
        /// would fail when it is assigned. Other kinds of parent are not handled.
        /// </summary>
        public DialogResult ShowDialog( string title, Object content)
        {

            ChildWindow childWindow = new ChildWindow();

            childWindow.Title = title;

            if (content is FrameworkElement)
                if ((content as FrameworkElement).Parent is ChildWindow)
                    ((content as FrameworkElement).Parent as ChildWindow).Content = null;

            childWindow.Content = content;

            return childWindow.ShowDialog();
        }

        /// <summary>
        /// Same detach-and-show steps as above, with the buttons passed to ChildWindow.
        /// </summary>
        public DialogResult ShowDialog(string title, Object content, DialogButtons buttons)
        {
            ChildWindow childWindow = new ChildWindow();

            childWindow.Title = title;

            if (content is FrameworkElement)
                if ((content as FrameworkElement).Parent is ChildWindow)
                    ((content as FrameworkElement).Parent as ChildWindow).Content = null;

            childWindow.Content = content;

            return childWindow.ShowDialog(buttons);
        }

        /// <summary>
        /// Same as above, with an extra label passed for a custom button.
        /// </summary>
        public DialogResult ShowDialog(string title, Object content, DialogButtons buttons, string customButton)
        {
            ChildWindow childWindow = new ChildWindow();

            childWindow.Title = title;

            if (content is FrameworkElement)
                if ((content as FrameworkElement).Parent is ChildWindow)
                    ((content as FrameworkElement).Parent as ChildWindow).Content = null;

            childWindow.Content = content;

            return childWindow.ShowDialog(buttons, customButton);
        }

        /// <summary>
        /// No-op by default; derived apps override it.
        /// </summary>
        public virtual void BackgroundService()
        {

        }

        /// <summary>
        /// The period is set to 0 first, raising PropertyChanged, and then the cancel event is
        /// raised. With no subscriber, the callback is never passed on and this method never calls
        /// it.
        /// </summary>
        public void StopBackgroundService(BackgroundServiceCancelDelegate callback)
        {
            this.BackgroundServicePeriod = 0;
            if (this.CancelBackgroundService != null)
            {
                CancelBackgroundService(this, new BackgroundServiceCancelEventArgs { Delegate = callback });
            }
        }


        // INTERNE EVENTS
        #region EVENTS

        public event EventHandler ClosingUserInterface;

        public event ClosingAppEventHandler ClosingApp;

        public event EventHandler UserInterfaceShown;

        public event UIVisibilityChangedEventHandler UIVisibilityChanged;

        #region Klassen


        /// <summary>
        /// Carries the work item that a BackgroundTaskEvent subscriber is expected to run.
        /// </summary>
        public class BackgroundTaskEventArgs : EventArgs
        {
            private Action _Action;

            public BackgroundTaskEventArgs()
            {

            }

            public Action Action
            {
                get
                {
                    return this._Action;
                }
                set
                {
                    this._Action = value;
                }
            }
        }

        /// <summary>
        /// Pairs the work item with the argument it must be called with.
        /// </summary>
        public class BackgroundTask2EventArgs : EventArgs
        {
            private Action<object> _Action;
            private object _args;

            public BackgroundTask2EventArgs()
            {

            }

            public Action<object> Action
            {
                get
                {
                    return this._Action;
                }
                set
                {
                    this._Action = value;
                }
            }

            public object Args
            {
                get
                {
                    return this._args;
                }
                set
                {
                    this._args = value;
                }
            }
        }

        public delegate void BackgroundServiceCancelDelegate();

        /// <summary>
        /// Carries the callback from StopBackgroundService to the cancellation subscriber.
        /// </summary>
        public class BackgroundServiceCancelEventArgs : EventArgs
        {
            private BackgroundServiceCancelDelegate _Delegate;

            public BackgroundServiceCancelEventArgs()
            {

            }

            public BackgroundServiceCancelDelegate Delegate
            {
                get
                {
                    return this._Delegate;
                }
                set
                {
                    this._Delegate = value;
                }
            }
        }


        /// <summary>
        /// Old and new visibility for UIVisibilityChanged; it is raised even when the two values
        /// are equal.
        /// </summary>
        public class UIVisbilityEventArgs : EventArgs
        {
            private Visibility _oldValue;
            private Visibility _newValue;

            public UIVisbilityEventArgs()
            {

            }

            public Visibility oldValue
            {
                get
                {
                    return this._oldValue;
                }
                set
                {
                    this._oldValue = value;
                }
            }

            public Visibility newValue
            {
                get
                {
                    return this._newValue;
                }
                set
                {
                    this._newValue = value;
                }
            }
        }

        /// <summary>
        /// Cancel starts false, so the app may close unless a handler sets it.
        /// </summary>
        public class ClosingAppEventArgs : EventArgs
        {

            private bool _cancel = false;

            public ClosingAppEventArgs()
            {

            }

            public bool Cancel
            {
                get
                {
                    return _cancel;
                }
                set
                {
                    _cancel = value;
                }
            }
        }

        #endregion

        #region Delegaten

        public delegate void BackgroundTaskEventHandler(object sender, BackgroundTaskEventArgs e);

        public delegate void BackgroundTask2EventHandler(object sender, BackgroundTask2EventArgs e);

        public delegate void BackgroundTask();

        public delegate void BackgroundTask2(object args);

        public delegate void BackgroundServiceCancelEventHandler(object sender, BackgroundServiceCancelEventArgs e);

        public delegate void ClosingAppEventHandler(object sender, ClosingAppEventArgs e);

        /// <summary>
        /// Unlike the other handlers here, this one receives no sender.
        /// </summary>
        public delegate void UIVisibilityChangedEventHandler(UIVisbilityEventArgs e);

        #endregion

        #region EVENTSTRIGGER

        /// <summary>
        /// Raised synchronously on the calling thread, not through the dispatcher.
        /// </summary>
        public void OnClosingInterface()
        {
            if (this.ClosingUserInterface != null)
                this.ClosingUserInterface(this, new EventArgs());
        }

        // Fordert zum beenden auf
        public bool OnClosingApp()
        {
            if (this.ClosingApp != null)
            {
                ClosingAppEventArgs ee = new ClosingAppEventArgs();
                this.ClosingApp(this, ee);
                // All handlers share one args object, so the value left after the last handler
                // runs decides. A handler can set Cancel to true and a later one can reset it.
                return !ee.Cancel;
            }
            // With no subscriber, closing is always allowed.
            return true;
        }

        // löst aus das die AppUI angezeigt wird
        public void OnUserInterfaceShown()
        {
            // The flag is set even when nobody is subscribed, so a handler attached after the
            // first call never receives the event.
            if (this.UserInterfaceShown != null)
            {
                if (!isUserInterfaceShown)
                    this.UserInterfaceShown(this, new EventArgs());
            }

            isUserInterfaceShown = true;
        }

        // löst aus das Sichtbarkeit des UserInterfaces verändert wurde
        public void OnUIVisibiltyChanged(Visibility oldValue, Visibility newValue)
        {
            if (this.UIVisibilityChanged != null)
            {
                App.UIVisibilityChangedEventHandler handler = this.UIVisibilityChanged;
                UIVisbilityEventArgs e = new UIVisbilityEventArgs();
                e.oldValue = oldValue;
                e.newValue = newValue;
                handler(e);
            }
        }


        #endregion

        #endregion

        #region Messages

        /// <summary>
        /// Work is pushed to a thread-pool task and this method returns at once. The MessageSent
        /// check and the sender fields are applied on that task, so a message sent with no
        /// subscriber is dropped. The Message object is changed after the call returns and should
        /// not be reused by the caller. Exceptions thrown by handlers stay inside the task.
        /// </summary>
        public void SendMessage(Message message)
        {
            Task t = new Task(new Action(() => {

                if (this.MessageSent != null)
                {
                    message.SenderType = "App";
                    message.Sender = this.ApplicationName;
                    message.SenderInstance = this.ApplicationInstance;

                    MessageEventArgs e = new MessageEventArgs();
                    e.Message = message;
                    e.Sender = this.ApplicationName;
                    this.MessageSent(e);
                }
            }));

            t.Start();
            
        }

        /// <summary>
        /// Eine Nachricht an ein Modul senden
        /// </summary>
        /// <param name="receiver">Zieladresse der Nachricht ohne *.ffp</param>
        /// <param name="type">Nachrichten-Typ</param>
        public void SendMessage(MessageTypes type, string receiver = "branolix.FrontFace.Core", string content = "", object dataContent = null, bool isAsync = true, string receiverInstance = null)
        {
            Message m = new Message();
            // The enum member's name becomes the Type string, so this matches the string overload
            // with the same name.
            m.Type = type.ToString();
            m.Content = content;
            m.DataContent = dataContent;
            m.IsAsync = isAsync;
            m.Receiver = receiver;
            m.ReceiverInstance = receiverInstance;
            this.SendMessage(m);
        }

        /// <summary>
        /// Eine Nachricht an ein Modul senden
        /// </summary>
        /// <param name="receiver">Zieladresse der Nachricht ohne *.ffp</param>
        /// <param name="type">Nachrichten-Typ</param>
        public void SendMessage(string type, string receiver = "branolix.FrontFace.Core", string content = "", object dataContent = null, bool isAsync = true, string receiverInstance = null)
        {
            // The defaults target the core receiver with an empty content; a null receiverInstance
            // is passed through as it is.
            Message m = new Message();
            m.Type = type;
            m.Content = content;
            m.DataContent = dataContent;
            m.IsAsync = isAsync;
            m.Receiver = receiver;
            m.ReceiverInstance = receiverInstance;
            this.SendMessage(m);
        }

        /// <summary>
        /// Eine Anfrage senden
        /// </summary>
        public void SendQuery(string query, bool isAsync = true)
        {
            // The query text is used as both Content and Type.
            Message m = new Message();
            m.Content = query;
            m.Type = query;
            m.Receiver = "branolix.FrontFace.Core";
            m.IsAsync = isAsync;
            this.SendMessage(m);
        }

        /// <summary>
        /// Eine Anfrage vom Typ branolix.m.Messages.Queries senden
        /// </summary>
        public void SendQuery(Queries query, bool isAsync = true)
        {
            // Sends the enum member's name as the query text.
            this.SendQuery(query.ToString(), isAsync);
        }

        public void SendUserNotification(UserNotification notification)
        {
            Message m = new Message();
            m.DataContent = notification;
            m.Receiver = "branolix.FrontFace.Core";
            m.Type = "UserNotification";
            // Changes the caller's notification object on the calling thread before queuing it; a
            // null notification throws here.
            notification.Sender = this.ApplicationName;
            this.SendMessage(m);
        }



        /// <summary>
        /// MessageType.Create receives the registration list itself.
        /// PropertyChanged("MessageTypes") is raised only when it returns true.
        /// </summary>
        public void RegisterMessageType(string messageTypeName, MessageWorker messageWorker)
        {
            if (MessageType.Create(messageTypeName, this.ApplicationName, messageWorker, this.ApplicationID, this.ApplicationInstance, this._messageTypes))
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs("MessageTypes"));
        }

        /// <summary>
        /// Registered by Init for "AppInterCom"; it does nothing until overridden.
        /// </summary>
        public virtual void AppInterComMessage(Message message)
        {

        }

        /// <summary>
        /// Registered for "Common"; a no-op hook.
        /// </summary>
        public virtual void CommonMessage(Message message)
        {

        }

        /// <summary>
        /// Registered for "ReturnMessage"; a no-op hook.
        /// </summary>
        public virtual void ReturnMessage(Message message)
        {

        }

        /// <summary>
        /// Registered for "WidgetNeedsUpdate"; a no-op hook.
        /// </summary>
        public virtual void WidgetNeedsUpdate(Message message)
        {

        }

        #endregion

        #region UI

        /// <summary>
        /// Returns null unless a derived app supplies its own user interface.
        /// </summary>
        public virtual FrameworkElement GetUserInterface()
        {
            return null;
        }

        #endregion

    }
}
