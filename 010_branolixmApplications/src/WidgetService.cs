/*
 * Loads widgets from their files and keeps each one in an observable collection. That collection
 * is shared with a background service, which the constructor creates and starts. LoadWidget
 * connects each proxy's property, message and background-task events to handlers that forward them
 * to the background service or to the optional message service, then initializes and starts the
 * proxy. A widget repository is built and refreshed only when a non-empty path is given. After
 * loading, property changes named BackgroundServicePeriod or MessageTypes are passed on to the
 * matching service.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;

using branolix.m.Sdk;
using branolix.m.AppLoader;
using branolix.m.Gui;

namespace branolix.m.Applications
{
    public class WidgetService
    {
        /// <summary>
        /// Passed to WidgetProxy.Load for every widget this service loads; it is null when the
        /// caller gives none.
        /// </summary>
        private Thread guiThread;
        private ObservableCollection<WidgetProxy> loadedWidgets;
        private BackgroundService backgroundService;
        private MessageService messageService;
        private WidgetRepository widgetRepository;

        /// <summary>
        /// Holds the constructor argument; the repository receives that argument directly rather
        /// than reading this field.
        /// </summary>
        private bool useCache = true;

        #region Constructor

        public WidgetService(String repositoryPath = "", Thread guiThread = null,
            bool useCache = true, MessageService messageService = null)
        {
            this.LoadedWidgets = new ObservableCollection<WidgetProxy>();
            // The background service gets this same collection instance, so widgets added later by
            // LoadWidget appear in the collection it holds.
            this.BackgroundService = new BackgroundService(this.LoadedWidgets, null);
            this.BackgroundService.StartService();
            this.MessageService = messageService;


            // With the default empty path, or with null, no repository is created and
            // WidgetRepository stays null.
            if (repositoryPath != null && !repositoryPath.Equals(""))
            {
                this.WidgetRepository = new WidgetRepository(repositoryPath, useCache);
                // Refresh(true) runs during construction, so constructing the service also
                // performs the repository's refresh.
                this.WidgetRepository.Refresh(true);
            }


            this.guiThread = guiThread;
            this.useCache = useCache;

        }
        #endregion Constructor

        #region Properties

        public ObservableCollection<WidgetProxy> LoadedWidgets
        {
            get { return this.loadedWidgets; }
            set { this.loadedWidgets = value; }
        }

        public BackgroundService BackgroundService
        {
            get { return this.backgroundService; }
            set { this.backgroundService = value; }
        }

        public MessageService MessageService
        {
            get { return this.messageService; }
            set { this.messageService = value; }
        }

        public WidgetRepository WidgetRepository
        {
            get { return this.widgetRepository; }
            set { this.widgetRepository = value; }
        }
        #endregion Properties


        #region Public Methods

        /// <summary>
        /// Loads a Widget.
        /// Calls the widgets Start() method after loading.
        /// Adds a <see cref="WidgetProxy"/> to the service's <see cref="LoadedWidgets">list of loaded widgets</see> afterwards.
        /// </summary>
        public WidgetProxy LoadWidget(WidgetInfo widgetInfo, String widgetInstance = null)
        {


            if (widgetInfo == null)
            {
                return null;
            }

            WidgetProxy widgetProxy = null;

            // A null result means the widget could not be loaded, and the method returns null
            // without adding or subscribing anything.
            widgetProxy = WidgetProxy.Load(widgetInfo.FilePath, guiThread);

            // succesfull Loaded Widget
            if (widgetProxy != null)
            {
                widgetProxy.WidgetInfo = widgetInfo;
                widgetProxy.SetIconPath(widgetInfo.IconPath);
                // A null or empty instance name leaves the proxy's existing WidgetInstance value
                // unchanged.
                if (!String.IsNullOrEmpty(widgetInstance))
                {
                    widgetProxy.WidgetInstance = widgetInstance;
                }

                widgetInfo.IsRunning = false;         // false as long is not really Started w/ cmd Start()
                // The subscriptions are made before the proxy is added, initialized and started,
                // so events it raises during Init or Start already reach these handlers.
                widgetProxy.PropertyChanged += new PropertyChangedEventHandler(widgetProxy_PropertyChanged);
                widgetProxy.OnMessageReceived += new MessageEventHandler(widgetProxy_OnMessageReceived);
                widgetProxy.OnBackgroundTask += new branolix.m.Sdk.Widget.BackgroundTaskEventHandler(widgetProxy_OnBackgroundTask);
                widgetProxy.OnBackgroundTask2 += new branolix.m.Sdk.Widget.BackgroundTask2EventHandler(widgetProxy_OnBackgroundTask2);


                // The proxy is added before Init runs, so the shared collection already holds it
                // while it initializes.
                this.LoadedWidgets.Add(widgetProxy);
                
                widgetProxy.Init();

                if (this.MessageService != null)
                {
                    // Message types are registered once after Init; later changes arrive through
                    // the MessageTypes property notification.
                    this.MessageService.AddMessageTypes(widgetProxy.Widget.MessageTypes);
                }

                widgetProxy.Start(null);

                return widgetProxy;
            }
            else
            {
                // something wrong
                return null;
            }

        }



        #endregion Public Methods


        #region Eventhandlers

        void widgetProxy_OnBackgroundTask2(object sender, branolix.m.Sdk.Widget.BackgroundTask2EventArgs e)
        {
            if (this.BackgroundService != null)
            {
                // The sender is expected to be a WidgetProxy; any other sender makes the cast null
                // and the GUID lookup throws.
                this.BackgroundService.RunBackgroundTask(e.Action, e.Args, (sender as WidgetProxy).GUID);
            }
        }

        /// <summary>
        /// Forwards the action with the proxy's GUID, its cancellation token and the proxy itself;
        /// if there is no background service, the request is dropped.
        /// </summary>
        void widgetProxy_OnBackgroundTask(object sender, branolix.m.Sdk.Widget.BackgroundTaskEventArgs e)
        {
            if (this.BackgroundService != null)
            {
                this.BackgroundService.RunBackgroundTask(e.Action, (sender as WidgetProxy).GUID, (sender as WidgetProxy).BackgroundServiceCancellationToken, sender as WidgetProxy);
            }
        }
        void widgetProxy_OnMessageReceived(MessageEventArgs e)
        {
            if (this.MessageService == null)
            {
                return;
            }

            // Stamps the message with the event's sender before it is sent on with false as the
            // second argument; without a message service the message is discarded.
            e.Message.Sender = e.Sender;
            this.MessageService.SendMessage(e.Message, false);
        }


        void widgetProxy_PropertyChanged(Object sender, PropertyChangedEventArgs ea)
        {
            if (!(sender is WidgetProxy))
            {
                return;
            }

            WidgetProxy widgetProxy = sender as WidgetProxy;

            // Only these two property names are acted on; any other property change is ignored.
            switch (ea.PropertyName)
            {
                case "BackgroundServicePeriod":
                    if (this.BackgroundService != null)
                    {
                        // A period change hands the whole proxy to UpdateService rather than just
                        // the new value.
                        this.BackgroundService.UpdateService(widgetProxy);
                    }
                    break;
                case "MessageTypes":
                    if (this.MessageService != null)
                    {
                        this.MessageService.AddMessageTypes(widgetProxy.Widget.MessageTypes);
                    }
                    break;
            }
        }

        #endregion Eventhandlers
    }
}
