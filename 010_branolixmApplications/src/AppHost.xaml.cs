/*
 * Hosts one application UI at a time inside appContainer and tracks which AppProxy is current.
 * Showing, hiding and closing each notify the proxy of visibility changes and update CurrentApp,
 * which raises CurrentAppChanged. The actual child swap in appContainer is queued on its
 * dispatcher, so it runs after these notifications rather than before them. Hide, close and kill
 * do nothing unless the proxy reports IsShown.
 */
namespace branolix.m.Applications
{

    using branolix.m.AppLoader;
    using branolix.m.Gui.Transitionals;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;


    /// <summary>
    /// Interaction logic for AppHost.xaml
    /// </summary>
    public partial class AppHost : UserControl
    {
        /// <summary>
        /// Backing field, changed only through the CurrentApp setter so that the change event is
        /// raised.
        /// </summary>
        private AppProxy _currentApp;
        public Transition Transition { get; set; }
        public AppHost()
        {
            InitializeComponent();
        }


        #region SENDER ZU MANAGER

        /// <summary>
        /// Informiert jedesmal wenn gewechselt wird. Auf null prüfen!
        /// </summary>
        public event EventHandler CurrentAppChanged;
        public AppProxy CurrentApp
        {
            get { return _currentApp; }
            set
            {
                // Assigning the same proxy again, or null twice, raises no event.
                if (_currentApp != value)
                {
                    _currentApp = value;

                    if (CurrentAppChanged != null)
                    {
                        CurrentAppChanged(this,EventArgs.Empty);
                    }
                   
                    
                }
            }
        }

        /// <summary>
        /// einblenden UI
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public Boolean ShowAppUI(AppProxy app, Boolean useTransition = false)
        {
			// hole ui
            FrameworkElement mainContent = app.GetUserInterface();
            // A proxy without a UI is rejected: CurrentApp stays unchanged, no callbacks run and
            // false is returned.
            if (mainContent != null)
            {
                CurrentApp = app;
                app.OnUserInterfaceShown();

				// add ui
                appContainer.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    // Queued via BeginInvoke, so this clear-and-add runs after the visibility
                    // callback below has already fired; the container keeps only the new UI as its
                    // single child.
                    appContainer.Children.Clear();
                    int newIndex = appContainer.Children.Add(mainContent);

                });
                app.OnUIVisibiltyChanged(Visibility.Hidden, Visibility.Visible);
            }
            return (mainContent != null);
        }


        /// <summary>
        /// ausblenden UI
        /// </summary>
        /// <param name="app"></param>
        public void HideAppUI(AppProxy app, Boolean useTransition = false)
        {
            // Only a shown proxy is hidden; otherwise CurrentApp is also left as it was.
            if (!app.IsShown) return;

            appContainer.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate()
            {
                appContainer.Children.Clear();
            });

			// unterdrücke sichtbarkeit
			app.OnUIVisibiltyChanged(System.Windows.Visibility.Visible, System.Windows.Visibility.Hidden);
            
            // informiere über sender ueber zugewiesene app
			this.CurrentApp = null;
        }
		#endregion

        #region TEST MENU

        /// <summary>
        /// app schliessen
        /// </summary>
        /// <param name="app"></param>
        public void CloseAppUI(AppProxy app)
        {
            if (!app.IsShown) return;
            // The proxy is closed before its UI is removed and before the closing callback fires.
            app.Close();

            appContainer.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate()
            {
                appContainer.Children.Clear();
            });

            app.OnUIVisibiltyChanged(Visibility.Visible, Visibility.Hidden);
            app.OnClosingUserInterface();
            
            // informiere über sender ueber zugewiesene app
			this.CurrentApp = null;
        }

        /// <summary>
        /// beendet die app sofort
        /// </summary>
        /// <param name="app"></param>
        public void KillAppUI(AppProxy app)
        {
            // Unlike CloseAppUI, this only raises the closing callback: the container is not
            // cleared, no visibility change is reported and CurrentApp stays set.
            if (!app.IsShown) return;

            app.OnClosingUserInterface();
        }

        #endregion

	}
}
