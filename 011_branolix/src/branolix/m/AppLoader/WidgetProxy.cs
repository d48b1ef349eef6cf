using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using branolix.m.Common;
using branolix.m.Sdk;

namespace branolix.m.AppLoader
{
    /// <summary>
    /// Wraps one loaded Widget instance and forwards its members, as AppProxy does for an App;
    /// its events are raised with the proxy as sender, except OnMessageReceived.
    /// </summary>
    public class WidgetProxy : Proxy
    {
        private Widget _widget;

        private Thread _guiThread;

        public static DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(WidgetProxy), new PropertyMetadata());

        /// <summary>
        /// Loads the widget assembly and makes its widget: the class named by the assembly's
        /// AppTypeAttribute, in the namespace of the assembly's name. Call it on the GUI thread,
        /// whose dispatcher the widget keeps.
        /// </summary>
        /// <returns>the loaded widget, null if an error occured</returns>
        public static WidgetProxy Load(string widgetPath, Thread guiThread)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(widgetPath));
                AppTypeAttribute widgetType = (AppTypeAttribute)assembly.GetCustomAttributes(typeof(AppTypeAttribute), false)[0];
                Type type = assembly.GetType(string.Concat(assembly.GetName().Name, ".", widgetType.TypeName));
                if (type != null && type.IsSubclassOf(typeof(Widget)))
                {
                    WidgetProxy widgetProxy = new WidgetProxy { _widget = (Widget)Activator.CreateInstance(type), _guiThread = guiThread };
                    widgetProxy._widget.PropertyChanged += widgetProxy.widget_PropertyChanged;
                    widgetProxy._widget.BackgroundTaskEvent += widgetProxy.widget_BackgroundTaskEvent;
                    widgetProxy._widget.BackgroundTask2Event += widgetProxy.widget_BackgroundTask2Event;
                    return widgetProxy;
                }
            }
            catch (Exception exception)
            {
                Logger.Log(exception.ToString());
            }
            return null;
        }

        public Widget Widget { get { return _widget; } }

        public WidgetInfo WidgetInfo { get { return _widget.WidgetInfo; } set { _widget.WidgetInfo = value; } }

        public string WidgetID { get { return _widget.WidgetID; } }

        public string WidgetInstance { get { return _widget.WidgetInstance; } set { _widget.WidgetInstance = value; } }

        public bool HasSettingsDialog { get { return _widget.HasSettingsDialog; } }

        public ImageSource Icon { get { return (ImageSource)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }

        public override int BackgroundServicePeriod { get { return _widget.BackgroundServicePeriod; } set { _widget.BackgroundServicePeriod = value; } }

        public override Timer BackgroundTimer { get { return _widget.BackgroundTimer; } set { _widget.BackgroundTimer = value; } }

        public override CancellationToken BackgroundServiceCancellationToken { get { return _widget.BackgroundServiceCancellationToken; } set { _widget.BackgroundServiceCancellationToken = value; } }

        public event PropertyChangedEventHandler PropertyChanged;

        public event MessageEventHandler OnMessageReceived { add { _widget.MessageSent += value; } remove { _widget.MessageSent -= value; } }

        public event Widget.BackgroundTaskEventHandler OnBackgroundTask;

        public event Widget.BackgroundTask2EventHandler OnBackgroundTask2;

        /// <summary>
        /// Shows the widget's icon, which its WidgetInfo loads from that path.
        /// </summary>
        public void SetIconPath(string iconPath)
        {
            WidgetInfo.IconPath = iconPath;
            Icon = WidgetInfo.Icon;
        }

        public void Init()
        {
            _widget.Init();
        }

        /// <summary>
        /// Runs the widget's Main; from then on its WidgetInfo counts it as running.
        /// </summary>
        public void Start(object args)
        {
            _widget.Main(args);
            WidgetInfo.IsRunning = true;
        }

        public override void BackgroundService()
        {
            _widget.BackgroundService();
        }

        /// <returns>The widget's GUI, built on the GUI thread; null without one</returns>
        public FrameworkElement GetUserInterface()
        {
            FrameworkElement frameworkElement = null;
            if (_guiThread != null)
                Dispatcher.FromThread(_guiThread).Invoke(new Action(delegate () { frameworkElement = _widget.GetUserInterface(); }));
            return frameworkElement;
        }

        public FrameworkElement GetSettingsInterface()
        {
            return _widget.GetSettingsInterface();
        }

        public void OnSettingsDialogResult(Widget.SettingsDialogResultEnum result)
        {
            _widget.OnSettingsDialogResult(result);
        }

        void widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null) PropertyChanged(this, e);
        }

        void widget_BackgroundTaskEvent(object sender, Widget.BackgroundTaskEventArgs e)
        {
            if (OnBackgroundTask != null) OnBackgroundTask(this, e);
        }

        void widget_BackgroundTask2Event(object sender, Widget.BackgroundTask2EventArgs e)
        {
            if (OnBackgroundTask2 != null) OnBackgroundTask2(this, e);
        }
    }
}
