/*
 * Provides a settings app that builds a SettingsDialog on first request and fills it from the
 * replies to four queries. GetUserInterface creates the dialog once and sends the Texture,
 * SettingsRequest, RestrictionSetsList and AppRepository queries. The Result handler matches each
 * reply by its query name and stores it, pushing it into the dialog when one exists. Application
 * settings are shown through a filtered collection view whose predicate reads the IncludeAll and
 * IncludeShared flags.
 */
using System;
using System.Linq;
using System.Windows;
using branolix.m.Applications;
using branolix.m.Sdk;
using branolix.m.Messages;
using branolix.m.Gui;
using System.Windows.Data;


namespace branolix.Settings
{
    /// <summary>
    /// Serves a settings UI to modify application settings
    /// </summary>
    public class SettingsApplication : branolix.m.Sdk.App
    {
        private SettingsDialog _dialog = null;
        public ApplicationsList applicationSettings;
        private static AppRepository _appRepository = null;
        private ApplicationsList _allAppSettings;
        /// <summary>
        /// Read by FilterSettings; changing this or IncludeAll does not re-run the view filter
        /// until the view is refreshed or its Filter is set again.
        /// </summary>
        internal bool IncludeShared;
        internal bool IncludeAll;



        public SettingsApplication()
        {
            // Static, so the most recently constructed instance wins.
            SettingsApplication.Instance = this;
            this.Result += new QueryEventHandler(SettingsApplication_Result);
        }

        /// <summary>
        /// Represent all applications
        /// </summary>
        public static AppRepository AppRepository
        {
            get { return _appRepository; }
            set { _appRepository = value; }
        }

        /// <summary>
        /// Current application instance
        /// </summary>
        public static SettingsApplication Instance { get; set; }

        #region EVENTHANDLER
        /// <summary>
        /// The eventhandler will be called each time the application sends or recives a query  
        /// </summary> 
        void SettingsApplication_Result(object sender, QueryEventArgs args)
        {
            // Replies are matched by comparing the query string with the enum name that
            // GetUserInterface sent.
            if (args.Query == Queries.SettingsRequest.ToString())
            {
                // The `as` cast leaves this null when the reply is not an ApplicationsList.
                applicationSettings = args.Result as ApplicationsList;
                if (this._dialog != null)
                {
                    ListCollectionView view = (ListCollectionView)CollectionViewSource.GetDefaultView(applicationSettings);
                    // The filter is set on the default view for this collection, so other bindings
                    // to the same list see the same filtering.
                    view.Filter = new Predicate<object>(FilterSettings);
                    this._dialog.applicationsList.ItemsSource = view;
                }
            }
            else if (args.Query == Queries.RestrictionSetsList.ToString())
            {
                this._allAppSettings = args.Result as ApplicationsList;
            }
            else if (args.Query == Queries.AppRepository.ToString())
            {
                AppRepository = args.Result as AppRepository;
                if (this._dialog != null)
                {
                    // Both lists are redrawn after the static repository changes; nothing happens
                    // if the dialog does not exist yet.
                    this._dialog.applicationsList.Items.Refresh();
                    this._dialog.settingsList.Items.Refresh();
                }
            }
            else if (args.Query == Queries.Texture.ToString())
            {
                if (this._dialog != null)
                {
                    this._dialog.TexturesDir = args.Result as String;
                }
            }
        }
        #endregion
        #region PUBLIC METHODS

        /// <summary>
        /// Does nothing: the UI and its data load only when GetUserInterface is first called.
        /// </summary>
        public override void Main(Object args)
        {
        }

        /// <summary>
        /// Returns a complete UI of the settings app
        /// </summary> 
        public override FrameworkElement GetUserInterface()
        {
            if (this._dialog == null)
            {
                // The dialog is created before the queries are sent, so replies handled in
                // SettingsApplication_Result can find it and bind their results.
                this._dialog = new SettingsDialog(this);

                // Init settings
                this.SendQuery(Queries.Texture.ToString(), true);
                this.SendQuery(Queries.SettingsRequest.ToString(), true);
                this.SendQuery(Queries.RestrictionSetsList.ToString(), true);
                this.SendQuery(Queries.AppRepository.ToString(), true);
            }

            return this._dialog;
        }

        [STAThread()]
        public override void ReturnMessage(Message message)
        {
        }


        #endregion


        #region HELMETHODS
        private bool FilterSettings(Object app)
        {
            ApplicationSetting setting = app as ApplicationSetting;
            if (setting != null)
            {
                SettingsList settings = setting.UserSettings;
                // Example: two Admin settings and no User settings give true with IncludeAll and
                // false otherwise.
                int g = settings.Where(c => c.Scope == SettingScope.Admin).Count();
                int u = settings.Where(c => c.Scope == SettingScope.User).Count();
                int p = settings.Where(c => c.Scope == SettingScope.User).Count();
                // IncludeAll is checked first and takes precedence over IncludeShared.
                if (this.IncludeAll)
                {
                    return g + u + p > 0;
                }
                if (this.IncludeShared)
                {
                    return u + p > 0;
                }
                return p > 0;
            }
            // Items that are not ApplicationSetting are always hidden.
            return false;
        }
        #endregion
    }
}
