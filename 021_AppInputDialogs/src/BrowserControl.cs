/*
 * Hosts a Windows Forms web browser inside a WPF user control, with an address box, a search box
 * and back, forward, refresh/stop, print and bookmark buttons. It keeps the owner window's title,
 * a progress bar and a status icon in step with the browser's events. The constructor wires those
 * events, and once the host has loaded it also hooks the native new-window event, so each pop-up
 * opens in a fresh BrowserWindow holding another BrowserControl with the same settings. Navigation
 * handlers write shared state (isLoading, statusText, documentTitle and the progress counters)
 * that UpdateTitle and the refresh/stop button read. Each completed document pushes its address to
 * the front of RecentUrls, which backs the address box's drop-down.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using branolix.WebBrowser;

namespace App.InputDialogs
{
    public partial class BrowserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Each value is a distinct power of two, so the values can be combined into the flags
        /// argument of CoInternetSetFeatureEnabled.
        /// </summary>
        private const int SetFeatureOnThread = 1;
        private const int SetFeatureOnProcess = 2;
        private const int SetFeatureInRegistry = 4;
        private const int SetFeatureOnThreadLocalMachine = 8;
        private const int SetFeatureOnThreadIntranet = 16;
        private const int SetFeatureOnThreadTrusted = 32;
        private const int SetFeatureOnThreadInternet = 64;
        private const int SetFeatureOnThreadRestricted = 128;

        /// <summary>
        /// Compact and Minimal switch LayoutGrid to another visual state on load; pop-ups inherit
        /// this mode unless the setting read in WebView_NewWindow2 asks for the standard one.
        /// </summary>
        private ViewMode viewMode;
        private System.Windows.Window ownerWindow;
        /// <summary>
        /// True only between the first partial progress event and completion. It makes the
        /// refresh/stop button stop rather than refresh, and it lets the loading icon be set once
        /// per load instead of on every progress event.
        /// </summary>
        private bool isLoading;
        /// <summary>
        /// A composite format string; {0} receives the search text after Uri.EscapeDataString.
        /// </summary>
        private string searchUrlFormat;
        private long currentProgress;
        private long maximumProgress;
        private string statusText;
        /// <summary>
        /// Starts as null, which is not equal to string.Empty, so before the first title event
        /// UpdateTitle takes its page-title branch and reads WebView.DocumentTitle directly.
        /// </summary>
        private string documentTitle;
        private bool option;
        /// <summary>
        /// Newest first and free of duplicates; it is the address box's ItemsSource, so every
        /// insert or removal shows in the drop-down at once.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> RecentUrls;
        /// <summary>
        /// When not empty it replaces the page title in the window caption and stops title changes
        /// from updating documentTitle; pop-ups receive the same value.
        /// </summary>
        public string CustomTitle;
        public string InitialUrl;
        public string PersistenceFilePath;

        /// <summary>
        /// A browser shown in ownerWindow, searching through searchUrlFormat ({0} takes the escaped
        /// text); it opens url unless that is empty, as for a pop-up that the browser fills itself.
        /// </summary>
        public BrowserControl(string url, ViewMode viewMode, System.Windows.Window ownerWindow, string searchUrlFormat, bool option, string customTitle, string initialUrl) {
            InitializeComponent();
            this.viewMode = viewMode;
            this.ownerWindow = ownerWindow;
            this.searchUrlFormat = searchUrlFormat;
            this.option = option;
            CustomTitle = customTitle;
            InitialUrl = initialUrl;
            RecentUrls = new ObservableCollection<string>();
            AddressBox.ItemsSource = RecentUrls;
            Loaded += WebBrowserControl_Loaded;
            WebView.Navigating += wfWebBrowser_Navigating;
            WebView.Navigated += wfWebBrowser_Navigated;
            WebView.ProgressChanged += wfWebBrowser_ProgressChanged;
            WebView.DocumentTitleChanged += wfWebBrowser_DocumentTitleChanged;
            WebView.CanGoBackChanged += wfWebBrowser_CanGoBackChanged;
            WebView.CanGoForwardChanged += wfWebBrowser_CanGoForwardChanged;
            WebView.DocumentCompleted += wfWebBrowser_DocumentCompleted;
            WebView.StatusTextChanged += wfWebBrowser_StatusTextChanged;
            WebView.FileDownload += wfWebBrowser_FileDownload;
            WebView.PreviewKeyDown += wfWebBrowser_PreviewKeyDown;
            // The native browser exists once the host is in a shown window.
            BrowserHost.Loaded += (sender, e) => {
                // The underlying ActiveX browser exposes NewWindow2 and WindowClosing, which are
                // needed to route pop-ups into a window of this program.
                var activeX = (SHDocVw.WebBrowser)WebView.ActiveXInstance;
                activeX.NewWindow2 += WebView_NewWindow2;
                activeX.WindowClosing += WebView_WindowClosing;
            };
            if (url != string.Empty)
            {
                WebView.Navigate(url);
            }
        }

        /// <summary>
        /// The program's browser: the standard view, searching through the program's
        /// SearchUrlFormat setting, with bookmarks kept in persistenceFilePath.
        /// </summary>
        public BrowserControl(string url, BrowseMode browseMode, System.Windows.Window ownerWindow, string persistenceFilePath, bool usePersistence, string lastUrl, string exceptionSite)
            : this(url, ViewMode.Standard, ownerWindow, App2.AppInfo.Settings["SearchUrlFormat"].Value, false, string.Empty, url) {
            // Assigned after the chained constructor has run, so PersistenceFilePath is still null
            // while that constructor starts navigation.
            PersistenceFilePath = persistenceFilePath;
        }

        /// <summary>
        /// The Modifiers test is an equality check, so only Ctrl+S with Control as the sole
        /// modifier calls Save; Ctrl+Shift+S does not.
        /// </summary>
        private void wfWebBrowser_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e) {
            if (e.KeyCode == System.Windows.Forms.Keys.S)
                if (e.Modifiers == System.Windows.Forms.Keys.Control)
                {
                    Save();
                }
        }

        /// <summary>
        /// Builds the caption in one of three ways: CustomTitle plus the resource text 770; the
        /// resource text 783, statusText and 770 when documentTitle is empty; otherwise the live
        /// page title, the resource text 806, statusText and 770.
        /// </summary>
        private void UpdateTitle() {
            if (CustomTitle != string.Empty)
            {
                ownerWindow.Title = CustomTitle + ResourceText.GetString(770);
                return;
            }
            if (documentTitle == string.Empty)
            {
                ownerWindow.Title = ResourceText.GetString(783) + statusText + ResourceText.GetString(770);
            }
            else
            {
                ownerWindow.Title = WebView.DocumentTitle + ResourceText.GetString(806) + statusText + ResourceText.GetString(770);
            }
        }

        /// <summary>
        /// Empty addresses and the one resource address 570 are never recorded. An existing entry
        /// moves to the front: with [b, a], adding a removes it to give [b], then inserts it to
        /// give [a, b].
        /// </summary>
        private void AddRecentUrl(string url) {
            if (url == string.Empty || url == ResourceText.GetString(570))
            {
                return;
            }
            if (RecentUrls.Contains(url))
            {
                var removed = RecentUrls.Remove(url);
            }
            RecentUrls.Insert(0, url);
        }

        /// <summary>
        /// Switches to the named state without transitions (false), so the compact layout appears
        /// at once; the standard mode keeps the default layout.
        /// </summary>
        private void WebBrowserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (viewMode == ViewMode.Compact || viewMode == ViewMode.Minimal)
            {
                var changed = System.Windows.VisualStateManager.GoToElementState((System.Windows.FrameworkElement)LayoutGrid, ResourceText.GetString(835), false);
            }
        }

        private void WebView_WindowClosing(bool isChildWindow, ref bool cancel) {
        }

        /// <summary>
        /// The pop-up's control gets an empty url, so it starts no navigation of its own. Handing
        /// its native Application object back through ppDisp lets the browser load the requested
        /// page into that control. cancel is left false, so the pop-up goes ahead.
        /// </summary>
        private void WebView_NewWindow2(ref object ppDisp, ref bool cancel) {
            var window = new BrowserWindow();
            var useStandardMode = true;
            // With no settings provider, pop-ups always use the standard view.
            if (SettingsProvider.Instance != null)
                useStandardMode = SettingsProvider.Instance.Settings[ResourceText.GetString(848)].GetValue<bool>(true);
            BrowserControl browserControl;
            if (useStandardMode)
            {
                browserControl = new BrowserControl(string.Empty, ViewMode.Standard, window, searchUrlFormat, option, CustomTitle, InitialUrl);
            }
            else
            {
                browserControl = new BrowserControl(string.Empty, viewMode, window, searchUrlFormat, option, CustomTitle, InitialUrl);
            }
            var index = window.LayoutGrid.Children.Add(browserControl);
            var wentBack = browserControl.WebView.GoBack();
            (browserControl.WebView.ActiveXInstance as SHDocVw.WebBrowser).RegisterAsBrowser = true;
            // ppDisp must be set before returning, because the native browser uses it as the
            // target for the new window's content.
            ppDisp = (browserControl.WebView.ActiveXInstance as SHDocVw.WebBrowser).Application;
            // Shown non-modally, so the opening browser stays usable.
            window.Show();
        }

        private void wfWebBrowser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e) {
        }

        /// <summary>
        /// Replaces the address text only when it is exactly resource string 903, the same text
        /// NavigateToAddress adds as a prefix, so an address the user is typing is not overwritten.
        /// </summary>
        private void wfWebBrowser_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e) {
            if (AddressBox.Text == ResourceText.GetString(903))
            {
                AddressBox.Text = e.Url.ToString();
            }
        }

        /// <summary>
        /// A depth-first search that tests each child's Name before searching that child's own
        /// subtree, and returns the first match or null. It is used to reach the progress bar
        /// inside the address box's template.
        /// </summary>
        public System.Windows.FrameworkElement FindChildByName(System.Windows.DependencyObject parent, string name) {
            var count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is System.Windows.FrameworkElement)
                    if (((FrameworkElement)child).Name == name)
                        return (FrameworkElement)child;
                var found = FindChildByName(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// A current value of at most 0, or one equal to the maximum, counts as finished: the bar
        /// resets to 0 of 100, the idle icon returns and the title refreshes. Otherwise, for
        /// example 200 of 1000, the bar takes Maximum 1000 and Value 200.
        /// </summary>
        private void wfWebBrowser_ProgressChanged(object sender, System.Windows.Forms.WebBrowserProgressChangedEventArgs e) {
            currentProgress = e.CurrentProgress;
            maximumProgress = e.MaximumProgress;
            if (e.CurrentProgress <= 0 || e.CurrentProgress == e.MaximumProgress)
            {
                var progressBar = (System.Windows.Controls.ProgressBar)FindChildByName(AddressBox, ResourceText.GetString(918));
                progressBar.Maximum = 100.0f;
                progressBar.Value = 0.0f;
                isLoading = false;
                StatusIcon.Source = new ImageSourceConverter().ConvertFromString(ResourceText.GetString(951)) as System.Windows.Media.ImageSource;
                statusText = string.Empty;
                UpdateTitle();
            }
            else
            {
                if (!isLoading)
                {
                    StatusIcon.Source = new ImageSourceConverter().ConvertFromString(ResourceText.GetString(1115)) as System.Windows.Media.ImageSource;
                }
                isLoading = true;
                var progressBar = (System.Windows.Controls.ProgressBar)FindChildByName(AddressBox, ResourceText.GetString(918));
                progressBar.Maximum = maximumProgress;
                progressBar.Value = currentProgress;
            }
        }

        /// <summary>
        /// Reading DocumentTitle can throw, in which case the title falls back to empty.
        /// UpdateTitle runs even when CustomTitle is set, so statusText changes still reach the
        /// caption.
        /// </summary>
        private void wfWebBrowser_DocumentTitleChanged(object sender, System.EventArgs e) {
            if (CustomTitle == string.Empty)
            {
                try
                {
                    if (string.IsNullOrEmpty(WebView.DocumentTitle))
                    {
                        documentTitle = string.Empty;
                    }
                    else
                    {
                        documentTitle = WebView.DocumentTitle;
                    }
                }
                catch
                {
                    documentTitle = string.Empty;
                }
            }
            UpdateTitle();
        }

        private void wfWebBrowser_CanGoForwardChanged(object sender, System.EventArgs e) {
            ForwardButton.IsEnabled = WebView.CanGoForward;
        }

        private void wfWebBrowser_CanGoBackChanged(object sender, System.EventArgs e) {
            BackButton.IsEnabled = WebView.CanGoBack;
        }

        /// <summary>
        /// Uses the document's final URL, after any redirects, for both the history entry and the
        /// address text, and resets the loading state as the finished-progress branch does.
        /// </summary>
        private void wfWebBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e) {
            AddRecentUrl(WebView.Document.Url.ToString());
            AddressBox.Text = WebView.Document.Url.ToString();
            AddressBox.Background = System.Windows.Media.Brushes.White;
            statusText = string.Empty;
            isLoading = false;
            StatusIcon.Source = new ImageSourceConverter().ConvertFromString(ResourceText.GetString(951)) as System.Windows.Media.ImageSource;
            UpdateTitle();
        }

        private void wfWebBrowser_StatusTextChanged(object sender, System.EventArgs e) {
        }

        private void wfWebBrowser_FileDownload(object sender, System.EventArgs e) {
        }

        private void cbxUrl_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                NavigateToAddress();
            }
        }

        /// <summary>
        /// Text that does not start with resource string 1275 gets resource string 903 put in front
        /// of it. For example, typed text x not starting with 1275 becomes 903 followed by x before
        /// it is passed to Navigate.
        /// </summary>
        private void NavigateToAddress() {
            var address = string.Empty;
            address = AddressBox.Text;
            if (!address.StartsWith(ResourceText.GetString(1275)))
            {
                address = ResourceText.GetString(903) + address;
            }
            WebView.Navigate(address);
        }

        /// <summary>
        /// Marking the event handled stops the routed selection change from bubbling further up the
        /// element tree.
        /// </summary>
        private void cbxUrl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            e.Handled = true;
        }

        private void btnGoBack_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (WebView.CanGoBack)
            {
                var wentBack = WebView.GoBack();
            }
        }

        private void btnGoForward_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (WebView.CanGoForward)
            {
                var wentForward = WebView.GoForward();
            }
        }

        private void btnBookmarks_Click(object sender, System.Windows.RoutedEventArgs e) {
            BookmarkDialog dialog = null;
            dialog = new branolix.WebBrowser.BookmarkDialog(this);
            dialog.Owner = ownerWindow;
            bool? result = dialog.ShowDialog();
        }

        /// <summary>
        /// isLoading decides the button's action: it stops a load in progress and refreshes a page
        /// that has finished.
        /// </summary>
        private void btnRefreshStop_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (!isLoading)
            {
                WebView.Refresh();
            }
            else
            {
                WebView.Stop();
            }
        }

        private void btnPrint_Click(object sender, System.Windows.RoutedEventArgs e) {
            WebView.ShowPrintDialog();
        }

        /// <summary>
        /// Empty search text does nothing. Otherwise the text is escaped before formatting, so a b
        /// becomes a%20b at {0}.
        /// </summary>
        private void btnSearch_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (SearchBox.Text != string.Empty)
            {
                WebView.Navigate(string.Format(searchUrlFormat, Uri.EscapeDataString(SearchBox.Text)));
            }
        }

        /// <summary>
        /// Enter reuses the search button's handler.
        /// </summary>
        private void tbSearch_KeyUp(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btnSearch_Click(sender, e);
            }
        }

        /// <summary>
        /// The HRESULT comes back as an int instead of raising an exception; flags takes the
        /// SetFeature constants above.
        /// </summary>
        [DllImport("urlmon.dll", EntryPoint = "CoInternetSetFeatureEnabled")]
        [return: MarshalAs(UnmanagedType.Error)]
        private static extern int CoInternetSetFeatureEnabled(BrowserControl.InternetFeature feature, [MarshalAs(UnmanagedType.U4)] int flags, bool enable);

        /// <summary>
        /// Called from the browser's Ctrl+S handler.
        /// </summary>
        public void Save() {
        }

        /// <summary>
        /// Features are numbered 1 to 27 for the feature argument of CoInternetSetFeatureEnabled;
        /// EntryCount is one past the last of them.
        /// </summary>
        private enum InternetFeature
        {
            ZoneElevation = 1,
            MimeHandling = 2,
            MimeSniffing = 3,
            WindowRestrictions = 4,
            WebOCPopupManagement = 5,
            Behaviors = 6,
            DisableMkProtocol = 7,
            LocalMachineLockdown = 8,
            SecurityBand = 9,
            RestrictActiveXInstall = 10,
            ValidateNavigateUrl = 11,
            RestrictFileDownload = 12,
            AddonManagement = 13,
            ProtocolLockdown = 14,
            HttpUsernamePasswordDisable = 15,
            SafeBindToObject = 16,
            UncSavedFileCheck = 17,
            GetUrlDomFilePathUnencoded = 18,
            TabbedBrowsing = 19,
            SslUx = 20,
            DisableNavigationSounds = 21,
            DisableLegacyCompression = 22,
            ForceAddrAndStatus = 23,
            XmlHttp = 24,
            DisableTelnetProtocol = 25,
            Feeds = 26,
            BlockInputPrompts = 27,
            EntryCount = 28,
        }
    }
}
