/*
 * Loads an app assembly from a path relative to the host's own assembly and creates the type its
 * AppTypeAttribute names, but only when that type derives directly from branolix.m.Sdk.App; the
 * proxy then stands in for that instance. Callers use Load, which builds the proxy and runs
 * TryLoad. Every forwarding member dereferences the app field, so they work only on a proxy that
 * Load returned. Property changes and the three background events are caught from the app and
 * raised again with the proxy as sender, while MessageSent handlers are attached to the app
 * directly. The user interface is built on the given GUI thread through its Dispatcher.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Media;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Runtime;
using System.Threading;
using branolix.m.Sdk;
using AssemblyMetadata;
using System.Collections.Generic;


namespace branolix.m.AppLoader
{
    public class AppProxy : Proxy
    {

        #region private Variables

        /// <summary>
        /// Only stored and returned by the AppDomain property; TryLoad does not use it.
        /// </summary>
        private AppDomain _appDomain;

        /// <summary>
        /// Relative to the directory of the executing assembly; an absolute path also works,
        /// because Path.Combine returns the second argument when it is rooted.
        /// </summary>
        private string _appPath;

        /// <summary>
        /// Null until TryLoad succeeds; every forwarding member reads it.
        /// </summary>
        private App _app;

        /// <summary>
        /// When null, GetUserInterface returns null instead of building a user interface.
        /// </summary>
        private Thread _guiThread;

        /// <summary>
        /// Kept in step by OnUIVisibiltyChanged; the setter can also overwrite it directly.
        /// </summary>
        private bool _isShown;

        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors, so subscribers are held by
        /// the proxy rather than by the app.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        #endregion private Variables

        #region Dependencies

        public static DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(AppProxy), new PropertyMetadata());

        #endregion

        #region Constructors

        public AppProxy ()
        {
            // Keyed by the Id of the domain this code runs in, not by the appDomain argument,
            // which the chained constructor stores only after this call.
            MyFusionHandler.AddAppDomain(this, AppDomain.CurrentDomain.Id.ToString());
        }

        /// <summary>
        /// Only stores the arguments; nothing is loaded until TryLoad runs.
        /// </summary>
        public AppProxy(AppDomain appDomain, string appPath, Thread guiThread) : this()
        {
            _guiThread = guiThread;

             _appDomain = appDomain;

             _appPath = appPath;
         
        }
        #endregion


        #region Load

        /// <summary>
        /// load the desired app
        /// </summary>
        /// <param name="appDomain">The AppDomain of the app</param>
        /// <param name="appPath">the path to the assembly</param>
        /// <param name="guiThread">the thread, the app gui shoud have affinity to</param>
        /// <returns>the loaded app, null if an error occured</returns>

        public static AppProxy Load(AppDomain appDomain, string appPath, Thread guiThread)
        {
            AppProxy appProxy = new AppProxy(appDomain, appPath, guiThread);
            // Any failure, including an exception that TryLoad catches and shows in a message box,
            // yields null rather than a half-initialised proxy.
            if( appProxy.TryLoad() == true )
                return appProxy;
            return null;
           
        }

        #endregion

        #region updates the AppInfo. 

        /// <summary>
        /// Re-raises the app's change notification with the proxy as sender, so listeners bound to
        /// the proxy see it; the null check skips the call when nobody has subscribed.
        /// </summary>
        void app_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_propertyChanged != null) _propertyChanged(this, e);
        }
        #endregion

        #region properties

        public AppDomain AppDomain { get { return _appDomain; } }

        public string AppPath { get { return _appPath; } }

        /// <summary>
        /// shows if the app gui ist shown. 
        /// </summary>

        public bool IsShown { get { return _isShown; } set { _isShown = value; } }

        public branolix.m.Sdk.AppInfo AppInfo { get { return _app.AppInfo; } set { _app.AppInfo = value; } }

        public ImageSource Icon { get { return (ImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        /// <summary>
        /// Overrides Proxy's field-backed version, so on an AppProxy the value lives on the app and
        /// the inherited field is not read.
        /// </summary>
        public override int BackgroundServicePeriod { get { return (_app.BackgroundServicePeriod); } set { _app.BackgroundServicePeriod = value; } }

        public override Timer BackgroundTimer { get { return (_app.BackgroundTimer); } set { _app.BackgroundTimer = value; } }

        public override CancellationToken BackgroundServiceCancellationToken { get { return (_app.BackgroundServiceCancellationToken); } set { _app.BackgroundServiceCancellationToken = value; } }

        public override CancellationTokenSource BackgroundServiceCancellationTokenSource { get { return (_app.BackgroundServiceCancellationTokenSource); } set { _app.BackgroundServiceCancellationTokenSource = value; } }

        public List<MessageType> MessageTypes { get { return (_app.MessageTypes); } }

        public virtual string ApplicationName { get { return (_app.ApplicationName); } set { _app.ApplicationName = value; } }

        public string CompanyName { get { return (_app.CompanyName); } set { _app.CompanyName = value; } }

        public string Title { get { return _app.Title; } set { _app.Title = value; } }

        public string ApplicationInstance { get { return _app.ApplicationInstance; } set { _app.ApplicationInstance = value; } }

        public virtual string ApplicationID { get { return _app.ApplicationID; } set { _app.ApplicationID = value; } }


        #endregion

        #region events

        /// <summary>
        /// Combine and Remove build a new delegate each time; app_PropertyChanged invokes whatever
        /// delegate is current.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { _propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); } remove { _propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); } }

        /// <summary>
        /// Unlike the other events, handlers go straight onto the app, so they receive the app's
        /// own sender, and the app must already be loaded when subscribing.
        /// </summary>
        public event MessageEventHandler MessageSent { add { _app.MessageSent += value; } remove { _app.MessageSent -= value; } }

        public event App.BackgroundTaskEventHandler BackgroundTaskEvent;

        public event App.BackgroundTask2EventHandler BackgroundTask2Event;

        public event App.BackgroundServiceCancelEventHandler CancelBackgroundService;



        #endregion


        #region public methods

        public void Init()
        {
            _app.Init();
        }

        public void Main(Object args)
        {
            _app.Main(args);
        }

        public void Dispose()
        {
            _app.Dispose();
        }

        /// <summary>
        /// Methode die im Hintergrund wenn BackgroundServicePeriod != 0 ausgeführt wird
        /// </summary>

        public override void BackgroundService()
        {
            _app.BackgroundService();
        }


        /// <returns>The App-GUI or null if the GUI is unavailable</returns>


        public FrameworkElement GetUserInterface()
        {
            FrameworkElement frameworkElement = null;
            if( _guiThread != null)
            {
                Dispatcher dispatcher = Dispatcher.FromThread(_guiThread);
                // Invoke is synchronous, so frameworkElement is assigned before the return below,
                // and the element is created on the GUI thread and has affinity to it. The GUI
                // thread must already own a Dispatcher, because FromThread returns null otherwise.
                dispatcher.Invoke(new Action(delegate() { frameworkElement = _app.GetUserInterface(); }));
            }
            return frameworkElement;
        }

        public void Close()
        {
            // Uses the same app call as OnClosingApp but drops its bool result.
            _app.OnClosingApp();
        }


        public void OpenURL(String url)
        {
            // The app's second argument is always passed as false from here.
            _app.OpenURL(url, false);
        }

        public void SendMessage(Message message)
        {
            _app.SendMessage(message);
        }

        public void SendMessage(branolix.m.Messages.MessageTypes type, string receiver = "branolix.FrontFace.Core", string content = "", object dataContent = null, bool isAsync = true)
        {
            _app.SendMessage(type, receiver, content, dataContent, isAsync);
        }

        public void SendUserNotification(branolix.m.Messages.UserNotification notification)
        {
            _app.SendUserNotification(notification);
        }

        public void RegisterMessageType(string messageTypeName, MessageWorker messageWorker)
        {
            _app.RegisterMessageType(messageTypeName, messageWorker);
        }

        public void OnClosingUserInterface()
        {
            _app.OnClosingInterface();
        }

        public bool OnClosingApp()
        {
            return _app.OnClosingApp();
        }

        public void OnUserInterfaceShown()
        {
            _app.OnUserInterfaceShown();
        }

        public void OnUIVisibiltyChanged(Visibility oldValue, Visibility newValue)
        {
            // Only Visible counts as shown, so Hidden and Collapsed both set it to false.
            _isShown = newValue == Visibility.Visible;
            _app.OnUIVisibiltyChanged(oldValue, newValue);
        }

        public void SetDependencyProperties()
        {
            // A null icon is still stored, which clears Icon.
            ImageSource icon = _app.AppInfo.Icon;
            if (icon != null)
            {
                // A frozen Freezable can be read from threads other than the one that created it;
                // an icon that cannot be frozen is stored as it is.
                if (icon.CanFreeze)
                    icon.Freeze();
            }
            // SetValue needs access to the thread that created this DependencyObject, so this
            // method must run on that thread.
            this.Icon = icon;
        }
   
        #endregion

        #region private methods

        private bool TryLoad()
        {
            try
            {
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                //fügt den ursprünglichen Pfad zur AssemblyDll hinzu
                string assemblyPath = Path.Combine(directory, _appPath);
                // Normalises the combined path, e.g. directory Host and appPath "..\Apps\Foo.dll"
                // become the absolute path of Apps\Foo.dll beside Host.
                assemblyPath = Path.GetFullPath(assemblyPath);

                //jetzt laden wir das eigentliche Assembly
                Assembly asmSelected = Assembly.LoadFrom(assemblyPath);

                //und wollen uns jetzt die AssemblyAppInfo des Assemblys geben lassen
                AppTypeAttribute appType = (AppTypeAttribute)asmSelected.GetCustomAttributes(typeof(AppTypeAttribute), false)[0];
                Type type = null;

                // The type is looked up as assembly simple name, dot, TypeName, e.g. assembly Foo
                // with TypeName MainApp gives Foo.MainApp. If the assembly has no
                // AppTypeAttribute, the indexing above throws and the catch turns that into false.
                type = asmSelected.GetType(string.Concat(asmSelected.GetName().Name, ".", appType.TypeName));

                // GetType returns null for an unknown name, which falls through to return false
                // without any message.
                if (type != null)
                {
                    if (type.IsClass)
                    {
                        if (type.BaseType != null)
                        {
                            if (type.BaseType.FullName != null)
                            {
                                // Compares the immediate base type only, so a class that derives
                                // from App through an intermediate class is rejected.
                                if (type.BaseType.FullName == "branolix.m.Sdk.App")
                                {
                                    //hier ein Instanz erzeugen
                                    object app = Activator.CreateInstance(type);
                                    if (app is branolix.m.Sdk.App)
                                    {
                                        _app = app as App;

                                        // These subscriptions are what let the relay handlers
                                        // below raise the proxy's events.
                                        _app.PropertyChanged += app_PropertyChanged;

                                        _app.BackgroundTaskEvent += app_BackgroundTaskEvent;

                                        _app.BackgroundTask2Event += app_BackgroundTask2Event;

                                        _app.CancelBackgroundService += app_CancelBackgroundService;

                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Shows the full exception text, including the stack trace, in a modal box before
                // reporting failure.
                MessageBoxResult result = System.Windows.MessageBox.Show(exception.ToString());
                return false;
            }
            // Reached when any type check fails; no message is shown in that case.
            return false;
           
        }

        void app_CancelBackgroundService(object sender, App.BackgroundServiceCancelEventArgs e)
        {
            // Raises the event again with the proxy as sender, and does nothing when there are no
            // subscribers.
            if (CancelBackgroundService !=null) CancelBackgroundService(this, e);
        }

        void app_BackgroundTask2Event(object sender, branolix.m.Sdk.App.BackgroundTask2EventArgs e)
        {
            if (BackgroundTask2Event != null) BackgroundTask2Event(this, e);
        }

        void app_BackgroundTaskEvent(object sender, App.BackgroundTaskEventArgs e)
        {
            if (BackgroundTaskEvent != null) BackgroundTaskEvent(this, e);
        }

        #endregion

    }
}
