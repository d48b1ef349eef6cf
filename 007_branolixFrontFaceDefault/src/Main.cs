/*
 * Acts as the shell's front-face user interface. The constructor hooks the message, query, setting
 * and lifecycle handlers. LoadUI then sets the window options, builds the MainUserInterface view,
 * registers the queries it wants answered and applies the theme, bar position and localization.
 * After that, OnQRecieveEvent stores query results (current app, running apps, notifications,
 * repository) in properties the view binds to, while OnSettingsHandler and OnMessageReceived
 * reapply the matching part of the layout or theme. The Apply methods read _MainUI, so they only
 * work once LoadUI has created it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

using branolix.m.UI ;
using branolix.m.Sdk;
using branolix.m.Messages;
using branolix.m.Applications;
using branolix.m.Common;
using branolix.m.AppLoader ;

using App;


namespace branolix.FrontFace.Default
{
	public class Main : branolix.m.UI.UserInterface, INotifyPropertyChanged
	{
		#region fields
		/// <summary>
		/// Typed reference to the view LoadUI creates; it is the same object as the base MainUI,
		/// and it stays null until LoadUI runs.
		/// </summary>
		private MainUserInterface _MainUI;
		private AppProxy _CurrentApp;
		/// <summary>
		/// Created on demand by ShowACMWindow and dropped by HideACMWindow; the access query
		/// handlers only touch it while it is non-null.
		/// </summary>
		private ACMWindow _AuthView;
		private ACMManager _ACMManager;
		private ObservableCollection<AppProxy> _RunningApps;
		private ObservableCollectionMt<UserNotification> _UserNotifications;
		private bool _RestoreShell;
		string _PermissionPolicy = "Default" ;
		private string _CurrentAppTitle = string.Empty;
		/// <summary>
		/// Starts as a string-table default; LoadUI replaces it with the configured home app's name
		/// when the home app is enabled and the parameter holds an AppID.
		/// </summary>
		private string _HomeApp = StringTable.ReadString(3106);
		#endregion // fields


		#region c'tor
		/// <summary>
		/// Only wires up handlers and the assembly path; the view and queries are set up later, in
		/// LoadUI.
		/// </summary>
		public Main ()
			: base()
		{
			Messenger.registerMessageReceiveHandler ( this , new QueryEventHandler ( OnQRecieveEvent ) ) ;
			UserInterfaceHelper.OnLoadUICompletedEvent ( this , new EventHandler ( OnLoaduiCompleted ) ) ;
			NCDHelper.OnNCDOpenEvent ( this , new EventHandler ( OnNCDOpen ) ) ;
			SettingsHelper.registerOnSettingChangedHandler ( this , new SettingChangedEventHandler ( OnSettingsHandler ) ) ;
			UserInterfaceHelper.OnShownEvent ( this , new EventHandler ( OnShown ) ) ;
			MessageHelper.RegisterMessageDestination ( this , new MessageEventHandler ( OnMessageReceived ) ) ;
			// FullAssemblyPath is static, so each construction overwrites the value for every
			// instance.
			FullAssemblyPath = SettingsHelper.getAssemblyPath(this) ;
		}
		#endregion // c'tor
		#region properties

		public static AppRepository AppRepository = null;
		public string HomeApp
		{
			get
			{
				return _HomeApp;
			}
		}

		public ACMManager ACMManager
		{
			get
			{
				return _ACMManager;
			}
			set
			{
				_ACMManager = value;
			}
		}

		public string CurrentAppTitle
		{
			get
			{
				return _CurrentAppTitle;
			}
			set
			{
				// Assigning the same title again raises nothing, so bindings only refresh on a
				// real change.
				if (value != _CurrentAppTitle)
				{
					_CurrentAppTitle = value;
					// The TitleText binding made in LoadUI listens for this name, so the string
					// must match the property name exactly.
					this.OnPropertyChanged("CurrentAppTitle");
				}
			}
		}
		public event EventHandler CurrentAppChanged;

		public AppProxy CurrentApp
		{
			get
			{
				return _CurrentApp;
			}
			set
			{
				// Compares references, so CurrentAppChanged fires only when a different proxy (or
				// null) is assigned.
				if (_CurrentApp != value)
				{
					_CurrentApp = value;
					// raise  event
					if (CurrentAppChanged != null)
					{
						CurrentAppChanged(this, new EventArgs());
					}
				}
			}
		}

		public ObservableCollection<AppProxy> RunningApps
        {
            get
            {
                return _RunningApps;
            }
            set
            {
                _RunningApps = value;
            }
        }

		public ObservableCollectionMt<UserNotification> UserNotifications
		{
			get
			{
				return _UserNotifications;
			}
			set
			{
				_UserNotifications = value;
			}
		}

		/// <summary>
		/// Kiosk mode: the system keys are disabled (LoadUI sets it).
		/// </summary>
		public bool IsKioskMode
		{
			get { return (ApplicationOptions & ApplicationOptions.DisableSystemKeys) != 0; }
		}

		/// <summary>
		/// The shell stands in for the Windows shell, so leaving it restores that shell.
		/// </summary>
		public bool ReplacesWindowsShell
		{
			get { return (ApplicationOptions & ApplicationOptions.ShutdownWindowsShell) != 0; }
		}

		/// <summary>
		/// The shortcuts of the current app's ACM entry; null while there is none.
		/// </summary>
		public ICollectionView CurrentAppShortcuts
		{
			get { return _ACMManager != null && _ACMManager.CurrentApplication != null ? _ACMManager.CurrentApplication.ShortcutsFiltered : null; }
		}

		public bool RestoreShell
		{
			get
			{
				return _RestoreShell;
			}
			set
			{
				_RestoreShell = value;
			}
		}

		#endregion
		/// <summary>
		/// Fills ApplicationInfo from the string table and the assembly; ProductLevel and
		/// IsUserInterface are fixed values.
		/// </summary>
		public override void ApplyLicenseInfo ( )
		{
			ApplicationInfo.ProductId = StringTable.ReadString ( 1350 ) ;
			ApplicationInfo.ProductName = StringTable.ReadString ( 1359 ) ;
			ApplicationInfo.Description = StringTable.ReadString ( 1456 ) ;
			ApplicationInfo.ProductLevel = 3 ;
			ApplicationInfo.IsUserInterface = true ;
			Version version = GetType ( ).Assembly.GetName ( ).Version ;
			// Keeps only Major.Minor.Build of the assembly version and drops the Revision part.
			ApplicationInfo.Version = new Version ( version.Major , version.Minor , version.Build ) ;
			ApplicationInfo.ReleaseDate = ReleaseInfo.GetReleaseDate ( ) ;
			ApplicationInfo.ProductKey = ReleaseInfo.GetProductKey ( ) ;
		}
		
		public static string FullAssemblyPath ;
		
		#region eventHandler
		/// <summary>
		/// Dispatches on the message type. The first two types add or remove e.Message.Content in
		/// the stored AppList, and the third re-sends the work area.
		/// </summary>
		private void OnMessageReceived ( MessageEventArgs e )
		{
			if ( String.Equals ( e.Message.Type , StringTable.ReadString ( 1551 ) ) )
			{
				// A missing or non-AppList value yields null, and then the message is ignored.
				AppList apps = Configuration.Settings [ StringTable.ReadString ( 1580 ) ].ConvertedValue as AppList ;
				if ( apps != null )
				{
					// Adding is skipped when the entry is already present, so the list never gets
					// a duplicate.
					if ( !apps.Contains ( e.Message.Content ) )
					{
						apps.Add ( e.Message.Content ) ;
						// Writes the edited list back to the setting's ConvertedValue, so the
						// setting is given the changed list rather than only having the object in
						// hand mutated.
						Configuration.Settings [ StringTable.ReadString ( 1580 ) ].ConvertedValue = apps ;
						return ;
					}
				}
			}
			else if ( String.Equals ( e.Message.Type , StringTable.ReadString ( 1595 ) ) )
			{
				AppList apps = Configuration.Settings [ StringTable.ReadString ( 1580 ) ].ConvertedValue as AppList ;
				if ( apps != null )
				{
					// Removing an entry that is not in the list does nothing.
					if ( apps.Contains ( e.Message.Content ) )
					{
						apps.Remove ( e.Message.Content ) ;
						Configuration.Settings [ StringTable.ReadString ( 1580 ) ].ConvertedValue = apps ;
						return ;
					}
				}
			}
			else if ( String.Equals ( e.Message.Type , StringTable.ReadString ( 1634 ) ) )
			{
				// Restores the work area first and then recomputes it beside the side bar;
				// ApplyBarPosition needs _MainUI, so this branch only works after LoadUI.
				restoreWorkArea ( ) ;
				ApplyBarPosition ( ) ;
			}
		}

		/// <summary>
		/// Reuses one window across calls, refreshes its pin state each time and forces it to the
		/// top.
		/// </summary>
		public void ShowACMWindow ()
        {
            if (_AuthView == null)
            {
                _AuthView = new ACMWindow(this);
            }
            _AuthView.SetPinState();
            _AuthView.Show();
            _AuthView.Activate();
            _AuthView.Topmost = true;
        }

        public void HideACMWindow()
        {
            if (_AuthView != null)
            {
                // A closed WPF window cannot be shown again, so the field is cleared and the next
                // ShowACMWindow builds a new one.
                _AuthView.Close();
                _AuthView = null;
            }
        }
		
		void OnShown ( object sender , System.EventArgs e )
        {
        }

        /// <summary>
        /// Builds the screen rectangle that apps may use beside the side bar and sends it to the
        /// shell as a SetWorkArea message.
        /// </summary>
        private void sendWorkAreaBesideSideBar(bool sideBarOnRight=true)
        {
            Rect wa;
            if (sideBarOnRight)
            {
                double dLeft = 0, dTop = 0;
                System.Drawing.Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
                double screenWidth = screen.Width;
                // ActualWidth is in device-independent units, and the next line converts it to
                // pixels: a bar 200 units wide at 144 DPI gives 200*144/96 = 300 px.
                double sideBarWidth = (MainUI as MainUserInterface).SideBar.ActualWidth;
                System.Windows.Point dpi = branolix.m.Gui.WindowService.GetDPI();
                double width = screenWidth - sideBarWidth * dpi.X / 96;
                System.Drawing.Rectangle screenForHeight = System.Windows.Forms.SystemInformation.VirtualScreen;
                // With the bar on the right, the area starts at 0,0 and is 300 px narrower than
                // the virtual screen; on a 1920 px screen that leaves a width of 1620 and the full
                // screen height.
                wa = new Rect(dLeft, dTop, width, screenForHeight.Height);
            }
            else
            {
                double sideBarWidth = (MainUI as MainUserInterface).SideBar.ActualWidth;
                System.Windows.Point dpi = branolix.m.Gui.WindowService.GetDPI();
                // With the bar on the left, the work area starts after the bar in pixels (300 px
                // in the same example), but its width stays the full virtual screen width: the
                // shell's SetWorkArea reads the rect's Width and Height as its right and bottom edges.
                double dLeft = sideBarWidth * dpi.X / 96;
                double dTop = 0;
                System.Drawing.Rectangle screen = System.Windows.Forms.SystemInformation.VirtualScreen;
                double width = screen.Width;
                System.Drawing.Rectangle screenForHeight = System.Windows.Forms.SystemInformation.VirtualScreen;
                wa = new Rect(dLeft, dTop, width, screenForHeight.Height);
            }
            Message message = MessageHelper.getMessage();
            message.DataContent = wa;
            message.Receiver = Receivers.FrontFace;
            message.Type = MessageTypes.SetWorkArea.ToString();
            MessageHelper.SendMessage(this, message);
        }

		/// <summary>
		/// Asks the shell to restore the work area; the message carries no rectangle.
		/// </summary>
		public void restoreWorkArea()
        {
			Message message = MessageHelper.getMessage();
			message.Receiver = Receivers.FrontFace;
			message.Type = MessageTypes.RestoreWorkArea.ToString();
			MessageHelper.SendMessage ( this , message ) ;
        }

        /// <summary>
        /// Uses XOR, so each call flips the flag rather than setting it: as a shell it flips
        /// AllowTaskSwitch, and otherwise it flips HideTaskbar, which LoadUI has already set, so
        /// the first call clears it and the second sets it again.
        /// </summary>
        void OnNCDOpen(object sender, System.EventArgs e)
        {
            if (IsShell)
            {
                Commands.SetApplicationOptions(this, Commands.GetApplicationOptions(this) ^ ApplicationOptions.AllowTaskSwitch);
            }
            else
            {
                Commands.SetApplicationOptions(this, Commands.GetApplicationOptions(this) ^ ApplicationOptions.HideTaskbar);
            }
            // Pushes the changed option flags to the shell.
            UpdateApplicationOptions();
        }

        /// <summary>
        /// Adds HideMouseCursor to the options LoadUI set; the OR keeps every flag that is already
        /// there.
        /// </summary>
        void OnLoaduiCompleted(object sender, EventArgs e)
        {
            Commands.SetApplicationOptions(this, Commands.GetApplicationOptions(this) | ApplicationOptions.HideMouseCursor);
        }

		/// <summary>
		/// Handles the answers to the queries registered in LoadUI, matching e.Query against each
		/// Queries name in turn.
		/// </summary>
		private void OnQRecieveEvent(object sender, QueryEventArgs e)
        {
			if (String.Equals(e.Query, Queries.UserNotifications.ToString()))
			{
				UserNotifications = e.Result as ObservableCollectionMt<UserNotification>;
				// The handler is attached to whatever collection arrives, and the notification
				// area is rebound to it as its DataContext.
				UserNotifications.CollectionChanged += new NotifyCollectionChangedEventHandler(OnUserNotificationsChanged);
				(MainUI as MainUserInterface).NotificationArea.DataContext = UserNotifications;
			}
			else if (String.Equals(e.Query, Queries.CurrentApplicationTitle.ToString()))
			{
				CurrentAppTitle = e.Result as string;
			}
			else if (String.Equals(e.Query, Queries.CurrentApplication.ToString()))
            {
				// A result that is not an AppProxy becomes null, and so does a missing result.
				CurrentApp = e.Result as AppProxy;
				if (CurrentApp is NativeAppProxy)
				{
					CurrentAppTitle = (CurrentApp as NativeAppProxy).Title;
				}
				// In one running-apps mode, switching to any app other than one named app unchecks
				// the running-apps button.
				if (String.Equals((MainUI as MainUserInterface).RunningAppsMode, StringTable.ReadString(1679)) && CurrentApp != null)
				{
					if (CurrentApp.ApplicationName != StringTable.ReadString(1698))
					{
						(MainUI as MainUserInterface).RunningAppsButton.IsChecked = false;
					}
				}
				(MainUI as MainUserInterface).Refresh();
				// The home button is shown only when the current app is native, the home-button
				// parameter is true, the home app is enabled and the app is not the home app. A
				// null or non-native current app collapses it, and if the parameter is false its
				// visibility is left as it was.
				if (CurrentApp is NativeAppProxy)
				{
					bool showHomeButton = Configuration.Parameters[StringTable.ReadString(1739)].GetValue<bool>(false);
					if (showHomeButton)
					{
						if (IsHomeAppEnabled(this))
						{
							bool isHomeApp = String.Equals((CurrentApp as NativeAppProxy).ApplicationID, StringTable.ReadString(1766));
							if (_MainUI != null)
							{
								if (isHomeApp)
								{
									_MainUI.HomeButton.Visibility = Visibility.Collapsed;
								}
								else
								{
									_MainUI.HomeButton.Visibility = Visibility.Visible;
								}
							}
						}
					}
				}
				else if (_MainUI != null)
				{
					_MainUI.HomeButton.Visibility = Visibility.Collapsed;
				}
			}
			else if (String.Equals(e.Query, Queries.RunningAppsList.ToString()))
            {
				RunningApps = e.Result as ObservableCollection<AppProxy>;
            }
			else if (String.Equals(e.Query, Queries.StatusMessage.ToString()))
			{
				StatusMessage = e.Result as string;
			}
			else if (String.Equals(e.Query, Queries.OverlayElement.ToString()))
			{
				((MainUI as UserControl).FindName(StringTable.ReadString(1805)) as Grid).Children.Add(e.Result as UIElement);
				// Sent only after the overlay element has been added to the named grid, and
				// asynchronously, carrying the home app name as its content.
				Message message = MessageHelper.getMessage();
				message.Type = StringTable.ReadString(1846);
				message.Receiver = Receivers.FrontFace;
				message.IsAsync = true;
				message.Content = _HomeApp;
				message.DataContent = StringTable.ReadString(1859);
				MessageHelper.SendMessage(this, message);
			}
			else if (String.Equals(e.Query, Queries.AppRepository.ToString()))
			{
				// AppRepository must be stored before the two updates below, because
				// UpdateAppButtons looks apps up in it.
				AppRepository = e.Result as AppRepository;
				UpdateRunningAppsList();
				UpdateAppButtons();
			}
			else if (String.Equals(e.Query, Queries.AccessRequested.ToString()))
			{
				// Access events only change the window when ShowACMWindow has already created it;
				// the window is hidden rather than closed, so it can be shown again.
				if (_AuthView != null)
				{
					_AuthView.ShowACMButton(e.Result as NativeAppProxy);
				}
			}
			else if (String.Equals(e.Query, Queries.AccessDenied.ToString()) || String.Equals(e.Query, Queries.AccessGranted.ToString()))
			{
				if (_AuthView != null)
				{
					_AuthView.Hide();
				}
			}
		}
		#endregion

		#region methods
		/// <summary>
		/// For each of two named buttons, binds the app ID as its DataContext when the repository
		/// has that app, and otherwise collapses it. A collapsed button is never made visible again
		/// here.
		/// </summary>
		private void UpdateAppButtons()
		{
			Button button = FindChild<Button>(MainUI, StringTable.ReadString(1866));
			if (button != null)
			{
				// Needs AppRepository to be set, which the AppRepository query handler does before
				// calling this.
				if (AppRepository.FindAppByApplicationID(StringTable.ReadString(1901)) != null)
				{
					button.DataContext = StringTable.ReadString(1901);
				}
				else
				{
					button.Visibility = Visibility.Collapsed;
				}
			}
			button = FindChild<Button>(MainUI, StringTable.ReadString(1936));
			if (button != null)
			{
				if (AppRepository.FindAppByApplicationID(StringTable.ReadString(1967)) != null)
				{
					button.DataContext = StringTable.ReadString(1967);
					return;
				}
				button.Visibility = Visibility.Collapsed;
			}
		}

		private void UpdateRunningAppsList()
		{
			ListBox listBox = FindChild<ListBox>(MainUI, StringTable.ReadString(2022));
			if (listBox != null)
			{
				// A missing setting gives null, which leaves the list box with no items.
				listBox.ItemsSource = Configuration.Settings[StringTable.ReadString(2067)].GetValue<AppList>(null);
			}
		}

		/// <summary>
		/// Searches the visual tree depth-first and returns the first element of type T whose Name
		/// equals childName. When childName is null or empty, any T matches. A null parent, or no
		/// match, gives null.
		/// </summary>
		public static T FindChild<T>( DependencyObject parent , string childName ) where T : DependencyObject
		{
			if ( parent == null )
				return null;

			T foundChild = null;

			int childrenCount = VisualTreeHelper.GetChildrenCount( parent ) ;
			for ( int i = 0 ; i < childrenCount ; i++ )
			{
				DependencyObject child = VisualTreeHelper.GetChild ( parent , i ) ;
				T childType = child as T ;   
				// Only elements that are not of type T are searched further down; a T whose name
				// differs is passed over without searching its descendants.
				if ( childType == null )
				{
					// traverse tree further
					foundChild = FindChild<T> ( child , childName ) ;
					// Continue searching.
					if ( foundChild == null )
						continue ;
					// Stops at the first match found deeper in the tree, so earlier siblings win
					// over later ones.
					break ;
				}

				if ( !string.IsNullOrEmpty ( childName ) )
				{
					FrameworkElement frameworkElement = child as FrameworkElement ;
					if( frameworkElement == null ) continue ;
					// If the child's name is set for search
					if ( !String.Equals ( frameworkElement.Name , childName ) )
						continue ;
					foundChild = (T) child ;
					break ;
				}
				foundChild = (T) child ;
				break ;
			}
			return foundChild ;
		}


		/// <summary>
		/// Maps each changed setting key to the update that reapplies it; keys that are not listed
		/// are ignored.
		/// </summary>
		void OnSettingsHandler(object sender, SettingChangedEventArgs e)
        {
            if (String.Equals(e.Setting, StringTable.ReadString(2098)))
            {
                ApplyBarPosition();
            }
            else if (String.Equals(e.Setting, StringTable.ReadString(2067)))
            {
                UpdateRunningAppsList();
            }
            else if (String.Equals(e.Setting, StringTable.ReadString(2129)))
            {
                ApplyStatusPanelVisibility();
            }
            else if (String.Equals(e.Setting, StringTable.ReadString(1045)))
            {
                ApplyMainUITitleStyle();
            }
            else if (String.Equals(e.Setting, StringTable.ReadString(2148)))
            {
                (MainUI as MainUserInterface).ResetTheme();
                // Clearing removes every merged dictionary, not just the previous theme, before
                // the newly chosen one is loaded.
                Application.Current.Resources.MergedDictionaries.Clear();
                // The setting's value (or its string-table default) is put into a string-table URI
                // format to locate the theme resource dictionary.
                string themeSource = string.Format(StringTable.ReadString(2157), Configuration.Settings[StringTable.ReadString(2148)].GetValue<string>(StringTable.ReadString(2317)));
                ResourceDictionary themeDictionary = new ResourceDictionary();
                themeDictionary.Source = new Uri(themeSource);
                Application.Current.Resources.MergedDictionaries.Add(themeDictionary);
            }
            else if (String.Equals(e.Setting, StringTable.ReadString(2332))
                || String.Equals(e.Setting, StringTable.ReadString(2355))
                || String.Equals(e.Setting, StringTable.ReadString(2400))
                || String.Equals(e.Setting, StringTable.ReadString(2437))
                || String.Equals(e.Setting, StringTable.ReadString(2476))
                || String.Equals(e.Setting, StringTable.ReadString(2495)))
            {
                // Six different settings all lead to a full ApplyTheme, which rereads all of them.
                ApplyTheme();
            }
            else if (String.Equals(e.Setting, StringTable.ReadString(2530)))
            {
                (MainUI as MainUserInterface).ApplySettings();
            }
        }

		/// <summary>
		/// One configured value docks the bar on the left; every other value, including the
		/// default, docks it on the right. In both cases the work area is then re-sent to match.
		/// </summary>
		private void ApplyBarPosition()
		{
			EnumValue position = Configuration.Settings[StringTable.ReadString(2098)].GetValue<EnumValue>(StringTable.ReadString(2575));
			if (String.Equals(position.Value, StringTable.ReadString(2586)))
			{
				_MainUI.SideBar.SetValue(DockPanel.DockProperty, Dock.Left);
				_MainUI.SideBarPanel.HorizontalAlignment = HorizontalAlignment.Left;
				sendWorkAreaBesideSideBar(false);
				return;
			}
			_MainUI.SideBar.SetValue(DockPanel.DockProperty, Dock.Right);
			_MainUI.SideBarPanel.HorizontalAlignment = HorizontalAlignment.Right;
			sendWorkAreaBesideSideBar(true);
		}

		private void ApplyStatusPanelVisibility()
		{
			// Defaults to visible when the setting is missing.
			bool visible = Configuration.Settings[StringTable.ReadString(2129)].GetValue<bool>(true);
			if (visible)
			{
				_MainUI.StatusPanel.Visibility = Visibility.Visible;
				return;
			}
			_MainUI.StatusPanel.Visibility = Visibility.Collapsed;
		}

		#endregion
		#region Theme

		/// <summary>
		/// Paints the side bar border, title bar border and home button with the same configured
		/// brush.
		/// </summary>
		private void ApplyMainUITitleStyle()
		{
			Brush colour = Configuration.Settings[StringTable.ReadString(1045)].GetValue<Brush>();
			(MainUI as MainUserInterface).SideBarBorder.Background = colour;
			(MainUI as MainUserInterface).TitleBarBorder.Background = colour;
			(MainUI as MainUserInterface).HomeButton.Background = colour;
		}

		/// <summary>
		/// Copies the configured colours into application resources, so anything using those
		/// resource keys picks up the new colours. Foreground and highlight are stored both as a
		/// Color and as a brush under separate keys.
		/// </summary>
		private void ApplyTheme()
		{
			// The as-cast gives null for brushes that are not solid colours, and the matching
			// resource is then left unchanged.
			SolidColorBrush backgroundColour = Configuration.Settings[StringTable.ReadString(2332)].GetValue<Brush>(Brushes.Black) as SolidColorBrush;
			SolidColorBrush foregroundColour = Configuration.Settings[StringTable.ReadString(2355)].GetValue<Brush>(Brushes.White) as SolidColorBrush;
			SolidColorBrush highlightColour = Configuration.Settings[StringTable.ReadString(2437)].GetValue<Brush>(Brushes.White) as SolidColorBrush;
			SolidColorBrush accentColour = Configuration.Settings[StringTable.ReadString(2400)].GetValue<Brush>(Brushes.Gray) as SolidColorBrush;
			if (foregroundColour != null)
			{
				Application.Current.Resources[StringTable.ReadString(2595)] = foregroundColour.Color;
				Application.Current.Resources[StringTable.ReadString(2656)] = foregroundColour;
			}
			if (highlightColour != null)
			{
				Application.Current.Resources[StringTable.ReadString(2717)] = highlightColour.Color;
				Application.Current.Resources[StringTable.ReadString(2768)] = highlightColour;
			}
			if (accentColour != null)
			{
				// The accent brush is stored under the same string-table key that names its
				// setting.
				Application.Current.Resources[StringTable.ReadString(2400)] = accentColour;
			}
			if (backgroundColour != null)
			{
				Application.Current.Resources[StringTable.ReadString(2819)] = backgroundColour;
			}
			// Forces the notification area's content binding to reread its source, so it shows the
			// new resources.
			_MainUI.NotificationArea.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
			EnumValue background = Configuration.Settings[StringTable.ReadString(2476)].GetValue<EnumValue>(null);
			if (background != null)
			{
				EnumValue backgroundMode = Configuration.Settings[StringTable.ReadString(2495)].GetValue<EnumValue>(StringTable.ReadString(2317));
				// The background path is the assembly's directory combined with a string-table
				// format, which the chosen background's value then fills in.
				string backgroundFormat = Path.Combine(Path.GetDirectoryName(SettingsHelper.getAssemblyPath(this)), StringTable.ReadString(2854));
				MessageHelper.SendCommand(this, StringTable.ReadString(2893), Receivers.FrontFace, string.Format(backgroundFormat, background.Value), backgroundMode.Value, false);
			}
		}

		#endregion // Theme

		/// <summary>
		/// Runs once to build the interface. The order matters: options first, then the view, the
		/// query registration and the theme, with localization last.
		/// </summary>
		public override void LoadUI()
		{
			Commands.set_main_window_mode(this, WindowMode.Normal);
			// Each call reads the current options and ORs in one flag, so TopMost,
			// DisableSystemKeys and HideTaskbar all end up set.
			Commands.SetApplicationOptions(this, Commands.GetApplicationOptions(this) | ApplicationOptions.TopMost);
			Commands.SetApplicationOptions(this, Commands.GetApplicationOptions(this) | ApplicationOptions.DisableSystemKeys);
			Commands.SetApplicationOptions(this, Commands.GetApplicationOptions(this) | ApplicationOptions.HideTaskbar);

			AppList apps = Configuration.Settings[StringTable.ReadString(1580)].GetValue<AppList>(null);
			if (apps != null)
			{
				// Sends one message to the shell for each app stored in the list setting.
				foreach (string app in apps)
				{
					Message msg = MessageHelper.getMessage();
					msg.Type = StringTable.ReadString(2918);
					msg.Content = app;
					msg.Receiver = Receivers.FrontFace;
					MessageHelper.SendMessage(this, msg);
				}
			}

			if (IsHomeAppEnabled(this))
			{
				AppID homeAppId = Configuration.Parameters[StringTable.ReadString(2933)].GetValue<AppID>(null);
				if (homeAppId != null)
				{
					_HomeApp = homeAppId.Name;
				}
			}

			// MainUI must be set before the Apply calls below, which read _MainUI and MainUI.
			_MainUI = new MainUserInterface(this);
			MainUI = _MainUI;
			// The shell attaches the view to its window when it gets this message.
			SendMessage("acceptuixaml", isAsync: false);
			// Registers every query that OnQRecieveEvent handles, plus several window and change
			// notifications.
			Messenger.registerQuery(this, Queries.OverlayElement);
			Messenger.registerQuery(this, Queries.OnApplicationWindowDestroyed);
			Messenger.registerQuery(this, Queries.OnApplicationWindowActivated);
			Messenger.registerQuery(this, Queries.OnApplicationWindowStateChanged);
			Messenger.registerQuery(this, Queries.AccessRequested);
			Messenger.registerQuery(this, Queries.AccessDenied);
			Messenger.registerQuery(this, Queries.AccessGranted);
			Messenger.registerQuery(this, Queries.RunningAppsList);
			Messenger.registerQuery(this, Queries.UserNotifications);
			Messenger.registerQuery(this, Queries.CurrentApplicationTitle);
			Messenger.registerQuery(this, Queries.CurrentApplication);
			Messenger.registerQuery(this, Queries.OnCurrentApplicationTitleChanged);
			Messenger.registerQuery(this, Queries.OnCurrentApplicationChanged);
			Messenger.registerQuery(this, Queries.AppRepository);

			// Unlike the settings handler, this adds the theme dictionary without first clearing
			// the existing merged dictionaries.
			string themeSource = string.Format(StringTable.ReadString(2157), Configuration.Settings[StringTable.ReadString(2148)].GetValue<string>(StringTable.ReadString(2317)));
			ResourceDictionary themeDictionary = new ResourceDictionary();
			themeDictionary.Source = new Uri(themeSource);
			Application.Current.Resources.MergedDictionaries.Add(themeDictionary);

			// These calls all dereference _MainUI, so they must stay after the view is created
			// above.
			ApplyMainUITitleStyle();
			ApplyStatusPanelVisibility();
			ApplyTheme();

			// The binding's Source is this object, so TitleText follows CurrentAppTitle through
			// the PropertyChanged event.
			Binding MyBinding = new Binding("CurrentAppTitle");
			MyBinding.Source = this;
			_MainUI.TitleText.SetBinding(TextBlock.TextProperty, MyBinding);

			// Placed after the view is set up, since it reads the side bar's ActualWidth to size
			// the work area.
			ApplyBarPosition();

			// The localization file path is the assembly directory with a string-table suffix
			// appended by plain concatenation, not Path.Combine.
			string localizationPath = string.Concat(Path.GetDirectoryName(SettingsHelper.getAssemblyPath(this)), StringTable.ReadString(2964));
			Localization = LocalizationHelper.Load(localizationPath, this);
		}
		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged for the given property name; nothing happens when no handler is
		/// attached.
		/// </summary>
		public void OnPropertyChanged(string property)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(property));
			}
		}
		/// <summary>
		/// Only additions refresh the notification area's content binding; removals and resets
		/// leave it as it is.
		/// </summary>
		private void OnUserNotificationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                (MainUI as MainUserInterface).NotificationArea.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
            }
        }
	}

}
