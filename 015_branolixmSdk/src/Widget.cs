using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using branolix.m.Messages;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using branolix.m.Gui.Controls;
using branolix.m.Common;
using System.Diagnostics;

using branolix.m.Sdk.SdkHelper;
using System.Runtime.CompilerServices;
using System.ComponentModel;

/// <summary>
/// Stellt das SDK für die Entwicklung von Widgets mit FrontFace dar.
/// </summary>
namespace branolix.m.Sdk
{
    /// <summary>
    /// Diese Klasse stellt ein FrontFace-Widget dar.
    /// </summary>
	public class Widget
    {
		public delegate void BackgroundTask();
		public delegate void BackgroundTask2(object args);

        public enum SettingsDialogResultEnum
        {
            /// <summary>
            /// Passed to SettingsDialogResult subscribers through OnSettingsDialogResult.
            /// </summary>
            Apply,
            Cancel
        }

        public class SettingsDialogResultEventArgs : EventArgs
        {
            public SettingsDialogResultEventArgs()
            {

            }

            private SettingsDialogResultEnum result;
            public SettingsDialogResultEnum Result
            {
                get { return result; }
                set { result = value; }
            }
        }

        public class BackgroundTaskEventArgs : EventArgs
        {
            public BackgroundTaskEventArgs()
            {

            }

            private Action action;
            public Action Action
            {
                get { return action; }
                set { action = value; }
            }
        }

        public class BackgroundTask2EventArgs : EventArgs
        {
            public BackgroundTask2EventArgs()
            {

            }

            private Action<object> action;
            public Action<object> Action
            {
                get { return action; }
                set { action = value; }
            }

            private object args;
            public object Args
            {
                get { return args; }
                set { args = value; }
            }
        }

        public delegate void SettingsDialogResultEventHandler(object sender, SettingsDialogResultEventArgs e);
        public delegate void BackgroundTaskEventHandler(object sender, BackgroundTaskEventArgs e);
        public delegate void BackgroundTask2EventHandler(object sender, BackgroundTask2EventArgs e);

        /// <summary>
        /// Konstruktor für die Klasse Widget
        /// </summary>
        public Widget()
        {
            MessageTypes = new List<MessageType>();

            // Captures the dispatcher of the thread that constructs the widget; OnSettingChanged,
            // OnHandleUserNotification and OnResult marshal their events onto it, so the widget
            // should be created on its UI thread.
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public void Dispose()
        {
            //remove from WidgetManager-List
            if (this.GetPlatform() != null)
            {
                // Runs only if GetPlatform returns a value; nothing else is released here, so the
                // background timer is not stopped.
                this.GetPlatform().UnregisterWidget();
			}
        }

        /// <summary>
        /// Gibt alle Informationen über das Widget an.
        /// </summary>
        public WidgetInfo WidgetInfo
        {
            // Null until the first assignment.
            get { return myWidgetInfo; }
            set 
            {
                // Write-once: only the first assignment is kept and later ones are silently
                // ignored, so a second WidgetInfo never replaces the first.
                if (myWidgetInfo == null)
                {
                    myWidgetInfo = value;
                }
            }
        }

		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Stellt die Event-Definition für das SendMessage-Event dar.
        /// </summary>
        public event MessageEventHandler MessageSent;

        public event SettingsDialogResultEventHandler SettingsDialogResult;
        
        /// <summary>
        /// Gibt die ID dieses Widgets an.
        /// </summary>
        public string WidgetID { get; set; }

        public string WidgetInstance { get; set; }

        /// <summary>
        /// Gibt an, welche Message-Typen von diesem Widget unterstützt werden.
        /// </summary>
        public List<MessageType> MessageTypes { get; private set; }

		/// <summary>
		/// Der Timer für den Hintergrunddienst.
		/// </summary>
		public Timer BackgroundTimer { get; set; }
		public System.Threading.CancellationToken BackgroundServiceCancellationToken { get; set; }

		private int myBackgroundServicePeriod;
        /// <summary>
        /// Gibt an, jede wie viele Sekunden der Hintergrunddienst des Widgets ausgeführt werden soll. 0 = Inaktiv
        /// </summary>
        /// 
        /// <remarks>
        /// PropertyChanged wird ausgelöst, um im Widgetmanager den Timer zu starten / zu pausieren.
        /// </remarks>
        public int BackgroundServicePeriod
        {
			get { return myBackgroundServicePeriod; }
			set 
			{
				// No range check: any value is stored, and PropertyChanged is raised on every
				// assignment, even when the value does not change.
				myBackgroundServicePeriod = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("BackgroundServicePeriod"));
			}
        }

        private bool myHasSettingsDialog;
        /// <summary>
        /// Zeigt ob im Controller des Widgets ein benutzerspezifischer Einstellungs-Dialog erstellt wird
        /// </summary>
        public bool HasSettingsDialog
        {
            get { return myHasSettingsDialog; }
            set { myHasSettingsDialog = value; }
        }

        public ApplicationSetting Settings { get; internal set; }
        
        public void Init()
        {
            // Guards against registering the message types and the widget instance twice when Init
            // is called more than once.
            if (initialized)
            {
                return; //mehrfache anmeldung verhindern
            }
            initialized = true;

            //Widget-Instanz beim WidgetManager registrieren (rufen); its id is the receiver of the
            //message types below
            this.GetPlatform().RegisterWidget(WidgetInfo.WidgetId);
            this.Settings = branolix.m.Sdk.Settings.Widgets[WidgetInfo.WidgetId];
            branolix.m.Sdk.Settings.ApplySettings(WidgetInfo);

            //Message-Typen für Widgets registrieren:
            this.RegisterMessageType("WidgetInterCom", WidgetInterComMessage);

            //Message-Typen für die Kommunikation zwischen WidgetManager und Widgets registrieren:
            this.RegisterMessageType("Common", CommonMessage);
            this.RegisterMessageType("ReturnMessage", ReturnMessage);
            this.RegisterMessageType("UpdateWidget", UpdateWidget);
            this.RegisterMessageType("QueryResult", QueryResultMessage);
            this.RegisterMessageType("SettingChanged", SettingChangedMessage);
            this.RegisterMessageType("HandleUserNotification", HandleUserNotificationMessage);
        }

        public virtual void Main(object args)
        {
            
        }

        public void RegisterMessageType(String messageTypeName, MessageWorker messageWorker)
        {
            // PropertyChanged is raised only when CreateType reports that a type was actually
            // registered.
            if (MessageType.CreateType(messageTypeName, this.WidgetID, messageWorker, this.GetWidgetInstance(), this.GetStarter()))
            {
                //wenn der message-Typ registriert wurde, muss die Info geändert werden:
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("MessageTypes"));
                }
            }
        }

        /// <summary>
        /// Wird für die Widgetinterne Kommunikation verwendet
        /// </summary>
        public virtual void WidgetInterComMessage(Message message)
        {
			
        }

        /// <summary>
        /// Hier werden alle weiteren Messages bearbeitet
        /// </summary>
        public virtual void CommonMessage(Message message)
        {

        }

        /// <summary>
        /// Wird bei ReturnMessage aufgerufen
        /// </summary>
        public virtual void ReturnMessage(Message message)
        {

        }

        /// <summary>
        /// Wird bei UpdateWidget aufgerufen
        /// </summary>
        public virtual void UpdateWidget(Message message)
        {

        }

        /// <summary>
        /// Öffnet eine angegebene URL im im Standard-Browser
        /// </summary>
        /// <param name="url">Die URL, die geöffnet werden soll</param>
        public void OpenURL(string url)
        {
            Message msg = new Message();
            msg.Receiver = "branolix.FrontFace.Core";
            msg.Type = "OpenURL";
            msg.Content = url;
            
            SendMessage(msg);
        }

        /// <summary>
        /// Startet einen neuen Prozess
        /// </summary>
        /// <param name="file">Der Pfad zur Anwendung, die zu starten ist.</param>
        /// <param name="arguments">Die Argument, die der Anwendung mitgegeben werden.</param>
        /// <param name="workingDir">Das Arbeitsverzeichnis, in welchem der Prozess laufen soll</param>
        /// <param name="useShellExecute">Gibt an, ob die Applikaiton im Shell gestartet wird</param>
        /// <param name="throwException">Gibt an, ob eine Exception geworfen werden soll falls der Start scheitert</param>
        public void StartProcess(string file, string arguments = "", string workingDir = "", bool useShellExecute = false, bool throwException = false)
        {
            // The file path is resolved before it is handed to the process start info.
            ProcessStartInfo start = new ProcessStartInfo(Application.GetPathFromFilename(file), arguments);
            string windowsDir = Application.GetSpecialFolder(Environment.SpecialFolder.Windows);
            string targetDir = Application.GetDirectoryFromFilename(file);

            // Working directory priority: an explicit workingDir wins, otherwise the directory of
            // the file, and the Windows folder only when the file has no directory part.
            if (workingDir.IsNullOrEmpty())
            {
                if (targetDir.IsNullOrEmpty())
                {
                    targetDir = windowsDir;
                }
            }
            else
            {
                targetDir = workingDir;
            }

            start.WorkingDirectory = Application.GetPathFromFilename(targetDir);
            start.WindowStyle = ProcessWindowStyle.Maximized;
            start.UseShellExecute = useShellExecute;
            try
            {
                // Process.Start can throw, for example when the file does not exist; the error is
                // always logged, and rethrown only on request.
                Process p = Process.Start(start);
            }
            catch (Exception ex)
            {

                Logger.Log("Widget.StartProcess: " + ex.ToString());
                if (throwException)
                {
                    // "throw ex" resets the stack trace to this line; the original trace is only
                    // kept in the logged text above.
                    throw ex;
                }
            }

        }

        public DialogResult ShowDialog(string title, object content)
        {
			var childWindow = new ChildWindow();
            childWindow.Title = title;
            if (content is FrameworkElement)
            {
				// A WPF element can have only one logical parent, so content still hosted by an
				// earlier ChildWindow is detached first; otherwise assigning it to the new window
				// throws.
				if ((content as FrameworkElement).Parent is ChildWindow)
					((content as FrameworkElement).Parent as ChildWindow).Content = null;
            }
            childWindow.Content = content;

            return childWindow.Show();
        }

        public DialogResult ShowDialog(string title, object content, DialogButtons buttons)
        {
			var childWindow = new ChildWindow();
            childWindow.Title = title;
            if (content is FrameworkElement)
            {
				// Detaches content still hosted in an earlier ChildWindow, since an element can
				// have only one logical parent.
				if ((content as FrameworkElement).Parent is ChildWindow)
					((content as FrameworkElement).Parent as ChildWindow).Content = null;
            }
            childWindow.Content = content;

            return childWindow.Show(buttons);
        }

        public DialogResult ShowDialog(string title, object content, DialogButtons buttons, string customButton)
        {
			var childWindow = new ChildWindow();
            childWindow.Title = title;
            if (content is FrameworkElement)
            {
				// Detaches content still hosted in an earlier ChildWindow, since an element can
				// have only one logical parent.
				if ((content as FrameworkElement).Parent is ChildWindow)
					((content as FrameworkElement).Parent as ChildWindow).Content = null;
            }
            childWindow.Content = content;

            return childWindow.Show(buttons, customButton);
        }

        public virtual void BackgroundService()
        {

        }

		/// <summary>
		/// Gibt die Benutzeroberfläche eines Widget zurück.
		/// </summary>
		public virtual FrameworkElement GetUserInterface()
		{
			// The default widget has no user interface; subclasses override this.
			return null;
		}

        public virtual FrameworkElement GetSettingsInterface()
        {
            // Null by default, meaning no settings UI; subclasses override this.
            return null;
        }

        /// <summary>
        /// Behandelt das Senden einer Nachricht
        /// </summary>
		/// 
		/// <param name="message">Die zu sendende Nachricht.</param>
        public void SendMessage(Message message)
        {
			// With no MessageSent subscriber the message is dropped without any error and its
			// sender fields are left unchanged.
			if (MessageSent != null)
            {
				// Sender fields are overwritten here, so values set by the caller before sending
				// are always replaced by this widget's ID and instance.
				message.SenderType = "Widget";
				message.Sender = this.WidgetID;
                message.SenderInstance = WidgetInstance;

                // Copies the handler into a local so that an unsubscribe between the null check
                // and the call does not leave a null delegate.
                MessageEventHandler eventHandler = MessageSent;
                MessageEventArgs eArgs = new MessageEventArgs();
                eArgs.Message = message;
                eArgs.Sender = this.WidgetID;
                eventHandler(eArgs);
            }
        }

        /// <summary>
        /// receiverInstance is copied onto the message to address one specific widget instance.
        /// </summary>
        public void SendMessage(string Type, String Content, String Receiver, string receiverInstance = null)
        {
            Message message = new Message();
            message.Type = Type;
            message.Content = Content;
            message.Receiver = Receiver;
            message.ReceiverInstance = receiverInstance;

            this.SendMessage(message);
        }

        public void SendMessage(string Type, String Content, object DataContent, String Receiver, string receiverInstance = null)
        {
            Message message = new Message();
            message.Type = Type;
            message.Content = Content;
            message.DataContent = DataContent;
            message.Receiver = Receiver;
            message.ReceiverInstance = receiverInstance;

            this.SendMessage(message);
        }

        public void SendMessage(string Type, String Content, object DataContent, Message ReferencedMessage, String Receiver, string receiverInstance = null)
        {
            Message message = new Message();
            message.Type = Type;
            message.Content = Content;
            message.DataContent = DataContent;
            message.ReferencedMessage = ReferencedMessage;
            message.Receiver = Receiver;
            message.ReceiverInstance = receiverInstance;

            this.SendMessage(message);
        }

        public void SendQuery(string query, bool isAsync = true)
        {
            Message msg = new Message();
            msg.Content = query;
            // The query text is used both as content and as type, so the core receives the query
            // name in both fields.
            msg.Type = query;
            msg.Receiver = "branolix.FrontFace.Core";
            msg.IsAsync = isAsync;

            this.SendMessage(msg);
        }

        public void SendQuery(Queries query, bool isAsync = true)
        {
            // The enum member name, not its numeric value, becomes the query text.
            this.SendQuery((query).ToString(), isAsync);
        }

        public void SendUserNotification(UserNotification notification)
        {
            Message msg = new Message();
            msg.DataContent = notification;
            msg.Receiver = "branolix.FrontFace.Core";
            msg.Type = "UserNotification";
            msg.Sender = this.WidgetID;
            // Stamps the sender on the notification object itself as well as on the message; the
            // notification passed in is modified.
            notification.Sender = this.WidgetID;

            this.SendMessage(msg);
        }

        /// <summary>
        /// Gibt an, wenn eine Aktion im Einstellungs-Dialog des Widgets durchgeführt wird.
        /// </summary>
        /// <param name="result">Aktion, die im Einstellungs-Dialog ausgeführt wird.</param>
        public void OnSettingsDialogResult(SettingsDialogResultEnum result)
        {
            if (SettingsDialogResult != null)
            {
                SettingsDialogResultEventArgs args = new SettingsDialogResultEventArgs();
                args.Result = result;

                // Raised on the calling thread, unlike the setting, notification and query events.
                SettingsDialogResult(this, args);
            }
        }

        public event BackgroundTaskEventHandler BackgroundTaskEvent;

        public void RunBackgroundTask(BackgroundTask task)
        {
            if (BackgroundTaskEvent != null)
            {
                BackgroundTaskEventArgs args = new BackgroundTaskEventArgs();
                // Wraps the delegate so the handler receives a plain Action; without a
                // BackgroundTaskEvent subscriber the task never runs.
                args.Action = new Action(task.Invoke);

                BackgroundTaskEvent(this, args);
            }
        }

        public event BackgroundTask2EventHandler BackgroundTask2Event;

        public void RunBackgroundTask(BackgroundTask2 task, object args)
        {
            if (BackgroundTask2Event != null)
            {
                BackgroundTask2EventArgs _args = new BackgroundTask2EventArgs();
                // Without a BackgroundTask2Event subscriber neither the task nor its argument is
                // passed on.
                _args.Action = new Action<object>(task.Invoke);
                _args.Args = args;

                BackgroundTask2Event(this, _args);
            }
        }



        public event SettingChangedEventHandler SettingChanged;
        internal void SettingChangedMessage(Message m)
        {
			OnSettingChanged(new SettingChangedEventArgs(m.Content, m.DataContent));
        }

        public void OnSettingChanged(SettingChangedEventArgs e)
        {
			if (SettingChanged != null)
			{
				// Invoke is synchronous: the message thread blocks until the handler has run on
				// the widget's dispatcher at Background priority. If called on that dispatcher's
				// own thread, the handler runs directly.
				dispatcher.Invoke(
					DispatcherPriority.Background, 
					new ThreadStart(() => 
					{
						SettingChanged(this, e);
					})
				);
	            
			}
        }

        public event UserNotificationEventHandler HandleUserNotification;
		internal void HandleUserNotificationMessage(Message m)
		{
			UserNotificationEventArgs e = new UserNotificationEventArgs();
			// If DataContent is not a UserNotification, handlers receive a null UserNotification.
			e.UserNotification = m.DataContent as UserNotification;

			OnHandleUserNotification(e);
		}

		public void OnHandleUserNotification(UserNotificationEventArgs e)
        {
			if (HandleUserNotification != null)
			{
				// Runs the handlers synchronously on the widget's dispatcher, so they may touch UI
				// elements.
				dispatcher.Invoke(
					DispatcherPriority.Background,
					new ThreadStart(() =>
					{
						//invoke method
						HandleUserNotification(this, e);
					})
				);

			}
        }

		public event QueryEventHandler Result;
        internal void QueryResultMessage(Message m)
        {
            // The echoed query arrives in Content and the result in DataContent, so handlers can
            // tell which query this result belongs to.
            OnResult(new QueryEventArgs { Result = m.DataContent, Query = m.Content });
        }

        public void OnResult(QueryEventArgs e)
        {
            if (Result != null)
            {
				dispatcher.Invoke(
					DispatcherPriority.Background, 
					new ThreadStart(() => 
					{
						// The event is checked again on the dispatcher thread, because handlers
						// may unsubscribe while the call is queued.
						if (Result != null)
							Result(this, e);
					})
				);
	            
            }
        }

		#region Members
		private WidgetInfo myWidgetInfo;
		internal bool initialized = false;
		internal Dispatcher dispatcher;

		#endregion
	}
}
