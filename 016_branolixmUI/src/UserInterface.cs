using System;
using System.Collections.Generic;
using System.Linq;
using branolix.m.Messages;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using branolix.m.UI;
using branolix.m.UI.Skins;
using branolix.m.Sdk;

namespace branolix.m.UI
{
    /// <summary>
    /// Base for kiosk screens. Created on the UI thread: the constructor captures that thread's
    /// dispatcher, and replies and setting changes are later posted back to it.
    /// </summary>
    public abstract class UserInterface
    {
        Dispatcher uiDispatcher;

        private string applicationTitle;
        private WindowMode windowMode;
        private ApplicationOptions applicationOptions;

        private bool isShell = false;
        private bool isShellPropertyLocked = false;




        public UserInterface()
        {
            LoadedSkins = new List<Skins.Skin>();
            // Must run on the screen's thread; every later BeginInvoke in OnResult,
            // OnMessageReceived and OnSettingChanged targets this dispatcher.
            uiDispatcher = Dispatcher.CurrentDispatcher;
            // Runs after LoadedSkins exists, so a preInitialize hook may already load skins.
            // Subclass constructor bodies have not run yet at this point.
            if (preInitialize != null) preInitialize(this);
        }


        internal static Action<UserInterface> preInitialize;


        public string ApplicationTitle
        {
            get { return applicationTitle; }
            set
            {
                // A repeated assignment of the same title raises no event.
                if (value != applicationTitle)
                {
                    applicationTitle = value;
                    OnApplicationTitleChanged();
                }
            }
        }

        /// <summary>
        /// "Haupt-User-Interfaces", also das "AusgangsUIElement" welches gerade in IsContent-Mode
        /// im MainWindow des Shell eingebettet ist. 
        /// Beispielsweise kann hier die Menüstruktur eines User-Interfaces hinterlegt werden.
        /// </summary>
        public UIElement MainUI { get; set; }

        /// <summary>
        /// ID des UserInterfaces besteht aus PackageName + "." + Class (GUID) UserInterface.InstanceID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Name from the assembly's UserInterfaceAttribute; set by UILoader.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Text der im InfoWindow ausgegeben wird  
        /// </summary>
        public string Info { get; set; }


        /// <summary>
        /// Text der im Info-Fenster unter "Version" ausgegeben wird.
        /// </summary>
        public string VersionInfo { get; set; }

        /// <summary>
        /// Text der im Info-Fenster unter "Copyright" ausgegeben wird.
        /// </summary>
        public string Copyright { get; set; }

        /// <summary>
        /// Version des UserInterfaces
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Haupt-Fenster (Eigentlich der Shell)
        /// </summary>
        public Window MainWindow { get; set; }

        /// <summary>
        /// Shu-First-Interface
        /// </summary>
        public Window ContentWindow { get; set; }




        /// <summary>
        /// Legt fest, ob das UI die Funktion "Reset" (aktuell nicht verwendet) und die Sprachauswahl eingeblendet werden sollen
        /// </summary>
        public bool MultiLanguageSupport { get; set; }

        /// <summary>
        /// Anzahl der Millisekunden, nach der der Benutzer ausgelogged wird, wenn die Station unbenutzt bleibt
        /// </summary>
        public int ResetTimer { get; set; }


        /// <summary>
        /// Legt fest, ob die mehrere physische Monitore von diesem User-Interface unterstützt wird
        /// </summary>
        public bool MultiScreenMode { get; set; }


        /// <summary>
        /// Legt fest, ob der ToolBar im Shell am oberen Fensterrand oder unter dem User-Interface angezeigt
        /// angezeigt werden soll.
        /// </summary>
        public bool ShowToolbarAtTop { get; set; }

        /// <summary>
        /// Legt die Standardsprache fest.
        /// </summary>
        public string DefaultLanguage { get; set; }

        /// <summary>
        /// Wurzelverzeichnis in das anhängige Dateien, wie Skin, Bilddateien und Datenbanken abgelegt werden
        /// </summary>
        public string RootPath { get; set; }

        /// <summary>
        /// Standardwurzelverzeichnis
        /// </summary>
        public string DefaultRootPath { get; set; }

        /// <summary>
        /// Verzeichnis in dem sich eine bestehende "Language.LNG"-Datei befindet
        /// </summary>
        public string LanguagePath { get; set; }

        /// <summary>
        /// Verzeichnis in dem sich der Kerndateien des Shells befinden (branolix.FrontFace.Core.shell, branolix.m.UI.Shell.dll)
        /// </summary>
        public string ApplicationCoreDir { get; set; }

        /// <summary>
        /// Die Aktuell ausgewählte Sprache
        /// z.B. "de-DE"
        /// </summary>
        public string CurrentLanguage { get; set; }

        public string VersionText
        {
            get
            {
                if (!string.IsNullOrEmpty(VersionInfo))
                    return "Version: " + Version.ToString(3) + ", " + VersionInfo;
                else
                    return Version.ToString(3);
            }
        }

        /// <summary>
        /// Legt fest, ob die Application lizenziert ist
        /// </summary>
        public bool IsLicensed { get; set; }

        /// <summary>
        /// Whether the interface offers its home app: the licence level the shell handed over.
        /// </summary>
        protected static bool IsHomeAppEnabled(UserInterface ui)
        {
            // Which level enables it is not written down: any licensed level (not 0) does.
            return ui.ApplicationInfo.LicenseLevel != 0;
        }

        /// <summary>
        /// Product and licence data the shell hands to the licence manager. The interface fills it
        /// in ApplyLicenseInfo, which UILoader calls right after creating it.
        /// </summary>
        public ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();

        /// <summary>
        /// Window of the Windows shell, handed over by the shell after its shell integration.
        /// </summary>
        public IntPtr ShellHandle { get; private set; }

        public void SetShellHandle(IntPtr handle)
        {
            ShellHandle = handle;
        }


        public string AssemblyPath { get; internal set; }

        public WindowMode WindowMode
        {
            get { return windowMode; }
            set
            {
                // Raises WindowModeChanged only on an actual change, passing both the old and the
                // new mode.
                if (value != windowMode)
                {
                    WindowMode oldWindowMode = windowMode;
                    windowMode = value;
                    OnWindowModeChanged(oldWindowMode, value);
                }
            }
        }
               
        public ApplicationOptions ApplicationOptions
        {
            get { return applicationOptions; }
            set
            {
                // The HandleNativeApps check only applies while the static initializing flag is
                // set. Outside that window the flag is accepted like any other option.
                if (initializing)
                    if ((value & ApplicationOptions.HandleNativeApps) == ApplicationOptions.HandleNativeApps)
                        throw new Exception("Not possible in this version: ApplicationOptions.HandleNativeApps");
                // Equal values raise no event, so handlers only see real transitions between old
                // and new options.
                if (value != applicationOptions)
                {
                    ApplicationOptions oldAppOptions = applicationOptions;
                    applicationOptions = value;
                    OnApplicationOptionsChanged(oldAppOptions, value);
                }
            }
        }
               
                       
        internal static bool initializing = false;


        public List<branolix.m.UI.Skins.Skin> LoadedSkins { get; set; }


        public ApplicationSetting Settings { get; set; }

        /// <summary>
        /// The status text the shell last reported.
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// The interface's texts (LocalizationHelper.Load); null when it has none.
        /// </summary>
        public System.Xml.Linq.XElement Localization { get; set; }

        /// <summary>
        /// Whether the interface keeps its auto-hide mode on at all times; the shell answers it to
        /// those who ask.
        /// </summary>
        public bool IsAutoHideModeAlwaysEnabled { get; set; }

        public event MessageEventHandler MessageSent;
        public event QueryEventHandler Result;
        public event MessageEventHandler MessageReceived;
        public event SettingChangedEventHandler SettingChanged;

        public event WindowModeChangedEventHandler WindowModeChanged;
        public event ApplicationOptionsChangedEventHandler ApplicationOptionsChanged;

        public event UserInterfaceEventHandler ApplicationTitleChanged;
        public event EventHandler Loaded;
        public event EventHandler LicenseLoaded;
        public event EventHandler Closed;
        public event EventHandler Shown;
        public event EventHandler NCDOpen;

        public void QueryResultWorker(branolix.m.Sdk.Message msg)
        {
            // The query type and the result are both read from the same incoming message.
            QueryEventArgs queryEventArgs = new branolix.m.Messages.QueryEventArgs();
            queryEventArgs.Query = msg.Content;
            queryEventArgs.Result = msg.DataContent;

            OnResult(queryEventArgs);
        }

        public void SettingChangedWorker(branolix.m.Sdk.Message msg)
        {
            SettingChangedEventArgs settingChangedEvenArgs = new branolix.m.Sdk.SettingChangedEventArgs();
            settingChangedEvenArgs.Setting = msg.Content;
            // A setting's new value is read with the same reader used for query results.
            settingChangedEvenArgs.Value = msg.DataContent;

            OnSettingChanged(settingChangedEvenArgs);
        }

        public void MessageReceivedWorker(branolix.m.Sdk.Message msg)
        {
            MessageEventArgs messageEventArgs = new MessageEventArgs();
            messageEventArgs.Message = msg;

            OnMessageReceived(messageEventArgs);
        }


        private void OnApplicationTitleChanged()
        {
            if (ApplicationTitleChanged != null)
            {
                ApplicationTitleChanged(this, new UserInterfaceEventArgs() { UserInterface = this });
            }
        }

        private void OnMessageSent(Message msg)
        {
            if (MessageSent != null)
            {
                MessageEventArgs e = new MessageEventArgs();
                e.Message = msg;

                // The sender ID is stamped here as well as in SendMessage, so the event args
                // always carry the current ID.
                e.Sender = ID;
                MessageSent(e);
            }
        }

        private void OnWindowModeChanged(WindowMode oldWindowMode, WindowMode newWindowMode)
        {
            if (WindowModeChanged != null)
            {
                WindowModeChangedEventArgs e = new WindowModeChangedEventArgs();
                e.UserInterface = this;
                e.NewWindowMode = newWindowMode;
                e.OldWindowMode = oldWindowMode;
                WindowModeChanged(this, e);
            }
        }

        private void OnApplicationOptionsChanged(ApplicationOptions oldAppOptions, ApplicationOptions newAppOptions)
        {
            if (ApplicationOptionsChanged != null)
            {
                ApplicationOptionsChangedEventArgs e = new ApplicationOptionsChangedEventArgs();
                e.UserInterface = this;
                e.OldApplicationOptions = oldAppOptions;
                e.NewApplicationOptions = newAppOptions;
                ApplicationOptionsChanged(this, e);
            }
        }

        internal void OnLoaded()
        {
            if (Loaded != null) Loaded(this, new EventArgs());
        }

        internal void OnClosed()
        {
            if (Closed != null) Closed(this, new EventArgs());
        }

        internal void OnLicenseLoaded()
        {
            if (LicenseLoaded != null) LicenseLoaded(this, new EventArgs());
        }

        /// <summary>
        /// Builds the interface through LoadUI. Like construction in UILoader.Load, this runs with
        /// initializing set, so HandleNativeApps is refused here too.
        /// </summary>
        public void Initialize()
        {
            initializing = true;
            try
            {
                LoadUI();
            }
            finally
            {
                initializing = false;
            }
        }

        /// <summary>
        /// The queries the interface registered while it loaded; Activate sends them.
        /// </summary>
        internal List<Queries> RegisteredQueries { get; } = new List<Queries>();

        /// <summary>
        /// Called by the shell once the interface's workers are subscribed: the registered queries
        /// are sent, so that their answers reach the interface, and the interface is loaded.
        /// </summary>
        public void Activate()
        {
            foreach (Queries query in RegisteredQueries)
                SendQuery(query);
            OnLoaded();
        }

        /// <summary>
        /// Called by the shell once its window is loaded.
        /// </summary>
        public void Show()
        {
            if (Shown != null) Shown(this, new EventArgs());
        }

        public void Close()
        {
            OnClosed();
        }

        /// <summary>
        /// Hands the current options to the shell again, as if all were newly set.
        /// </summary>
        public void UpdateApplicationOptions()
        {
            OnApplicationOptionsChanged(ApplicationOptions.None, applicationOptions);
        }


        /// <summary>
        /// Posted at Background priority, so Result handlers run after pending input and rendering
        /// work, not inside the caller's stack. A handler added after this check but before
        /// dispatch is not called for this reply.
        /// </summary>
        public void OnResult(QueryEventArgs e)
        {
            if (Result != null)
                uiDispatcher.BeginInvoke(DispatcherPriority.Background,
                     (ThreadStart)delegate { Result(this, e); });
        }


        /// <summary>
        /// Same marshalling as OnResult. MessageReceived handlers always run on the thread that
        /// constructed this object.
        /// </summary>
        public void OnMessageReceived(MessageEventArgs e)
        {
            if (MessageReceived != null)
                uiDispatcher.BeginInvoke(DispatcherPriority.Background,
                                                (ThreadStart)delegate { MessageReceived(e); });
        }

        public void OnSettingChanged(SettingChangedEventArgs e)
        {
            if (SettingChanged != null)
                uiDispatcher.BeginInvoke(DispatcherPriority.Background,
                                                (ThreadStart)delegate { SettingChanged(this, e); });
        }


        /// <summary>
        /// Looks for the layout next to the assembly, named after it. For example, Foo.dll gives
        /// Foo.MainUI.xaml in the same directory.
        /// </summary>
        public virtual void LoadUI()
        {
            string location = GetType().Assembly.Location;
            string assemblyName = Path.GetFileNameWithoutExtension(location);
            string xamlFile = Path.Combine(Path.GetDirectoryName(location), assemblyName + ".MainUI.xaml");

            LoadUI(xamlFile);
        }

        public void LoadUI(string xaml)
        {
            // FileMode.Open throws if the file is missing. A root element that is not a UIElement
            // sets MainUI to null instead of throwing.
            using (FileStream fs = new FileStream(xaml, FileMode.Open, FileAccess.Read))
            {
                MainUI = System.Windows.Markup.XamlReader.Load(fs) as UIElement;

                Message msg = new Message();
                msg.Type = "acceptuixaml";
                msg.Receiver = "branolix.FrontFace.Core";
                // Sent synchronously, so the host is notified that the layout was accepted before
                // LoadUI returns, and while the file stream is still open.
                msg.IsAsync = false;
                SendMessage(msg);
            }
        }

        public void LoadUI(UIElement ui)
        {
            MainUI = ui;

            // Requires MainWindow to be set and to contain a Border named MainUIRoot. Otherwise
            // this throws a null-reference or cast exception.
            Border mainUIRoot = (Border)MainWindow.FindName("MainUIRoot");
            mainUIRoot.Child = MainUI;
        }

        public void LoadSkin(string xamlFile)
        {
            LoadSkin(new branolix.m.UI.Skins.LooseXamlSkin(xamlFile));
        }

        public void LoadSkin(Skin skin)
        {
            // Skips null and skins already in the list, so a skin is loaded at most once per list
            // entry. The non-short-circuit '|' evaluates IndexOf even when skin is null;
            // IndexOf(null) just returns -1, so this does not throw.
            if (!(LoadedSkins.IndexOf(skin) != -1 | skin == null))
            {
                LoadedSkins.Add(skin);
                skin.Load();
            }
        }

        public void UnloadSkin(branolix.m.UI.Skins.Skin skin)
        {
            if (skin != null)
            {
                // Unload runs even if the skin was never added. Remove then returns false and the
                // list is unchanged.
                skin.Unload();
                bool gotRemoved = LoadedSkins.Remove(skin);
            }
        }

        public void UnloadSkins()
        {
            // Copies the list first because UnloadSkin removes from LoadedSkins, and removing
            // while enumerating the list itself would throw.
            Skin[] skins = LoadedSkins.ToArray();
            foreach (Skin skin in skins)
            {
                UnloadSkin(skin);
            }
        }

        public void OpenURL(string url, bool asWebApp = false)
        {
            Message msg = new Message();
            msg.Receiver = "branolix.FrontFace.Core";
            msg.Type = MessageTypes.OpenURL.ToString();
            msg.Content = url;
            // The host tells the two modes apart by this text: "webapp" when asWebApp is true,
            // "browser" otherwise.
            if (asWebApp) msg.DataContent = "webapp"; else msg.DataContent = "browser";

            SendMessage(msg);
        }

        public void SendMessage(Message msg)
        {
            // Overwrites any sender already on the message. Every outgoing message carries this
            // screen's ID.
            msg.Sender = ID;
            // If no MessageSent handler is attached, the message is dropped without error.
            OnMessageSent(msg);
        }

        public void SendMessage(MessageTypes type, string receiver = "branolix.FrontFace.Core", string content = "", object dataContent = null, bool isAsync = true)
        {
            Message msg = new Message();
            msg.Type = type.ToString();
            msg.Content = content;
            msg.DataContent = dataContent;
            msg.IsAsync = isAsync;
            msg.Receiver = receiver;

            SendMessage(msg);
        }

        public void SendMessage(string type, string receiver = "branolix.FrontFace.Core", string content = "", object dataContent = null, bool isAsync = true)
        {
            Message msg = new Message();
            msg.Type = type;
            msg.Content = content;
            msg.DataContent = dataContent;
            msg.IsAsync = isAsync;
            msg.Receiver = receiver;

            SendMessage(msg);
        }

        public void SendQuery(string query)
        {
            Task task;

            Message msg = new Message();
            msg.Content = query;
            msg.Type = query;
            msg.Receiver = "branolix.FrontFace.Core";

            // The query is handed to the host on a pool thread, so MessageSent handlers for
            // queries run off the UI thread. The reply comes back through QueryResultWorker and
            // OnResult, which marshal it to the screen's thread.
            task = new Task(() =>
            {
                SendMessage(msg);
            });
            task.Start();
        }

        public void SendQuery(Queries query)
        {
            SendQuery(query.ToString());
        }



        /// <summary>
        /// Hook for subclasses; the base does nothing.
        /// </summary>
        public virtual void ApplyLicenseInfo()
        {
        }

        /// <summary>
        /// Asked by the shell before a licence is activated through an external handler
        /// (e is the licence manager's ExternalLicenseActivationEventArgs). Default: denied, like
        /// ActivateLicenseOffline below.
        /// </summary>
        public virtual bool IsExternalLicenseActivationDenied(EventArgs e)
        {
            return true;
        }

        /// <summary>
        /// Default for subclasses that support no offline activation: it always returns a fixed
        /// notice and ignores the argument.
        /// </summary>
        public virtual string ActivateLicenseOffline(object e)
        {
            return "Offline-Activation of this License is not possible. Please go to https://license.example and follow the instructions.";
        }


        /// <summary>
        /// Das UserInterface ist eine Shell
        /// Die Eigenschaft IsShell kann nur gesetzt werden, wenn IsShellPropertyLocked auf false gesetzt ist,
        /// danach darf sich die Eigenschaft nicht mehr ändern.
        /// </summary>
        public bool IsShell
        {
            get { return isShell; }
            set
            {
                // The first assignment locks the value, even if it equals the default false. Every
                // later set is silently ignored.
                if (!isShellPropertyLocked)
                {
                    isShellPropertyLocked = true;
                    isShell = value;
                }

            }
        }
    }
}
