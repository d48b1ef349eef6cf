#pragma warning disable 1591

using Bootstrap;

namespace branolix.Settings {
    
    
    /// <summary>
    /// SettingsGui
    /// </summary>
    public class SettingsGui : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        private SettingsApplication application;
        
        public System.Resources.ResourceManager resx;
        
        public bool updating;
        
        
        #line 10 "..\..\SettingsGui.xaml"
        internal branolix.Settings.SettingsGui rootControl;
        
        #line default
        #line hidden
        
        
        #line 15 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Grid mainGrid;
        
        #line default
        #line hidden
        
        
        #line 122 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Expander generalExpander;
        
        #line default
        #line hidden
        
        
        #line 130 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.CheckBox noAnimationCheckBox;
        
        #line default
        #line hidden
        
        
        #line 133 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.CheckBox hardwareAccelerationCheckBox;
        
        #line default
        #line hidden
        
        
        #line 136 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.CheckBox useCustomBrowserCheckBox;
        
        #line default
        #line hidden
        
        
        #line 151 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Button selectBrowserButton;
        
        #line default
        #line hidden
        
        
        #line 153 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.TextBox alternativeBrowserTextBox;
        
        #line default
        #line hidden
        
        
        #line 160 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.TextBox alternativeBrowserCommandLineTextBox;
        
        #line default
        #line hidden
        
        
        #line 171 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.TextBox webSearchUrlTextBox;
        
        #line default
        #line hidden
        
        
        #line 173 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Label themeLabel;
        
        #line default
        #line hidden
        
        
        #line 177 "..\..\SettingsGui.xaml"
        internal System.Windows.Shapes.Rectangle themeColorRectangle;
        
        #line default
        #line hidden
        
        
        #line 217 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.ComboBox themeComboBox;
        
        #line default
        #line hidden
        
        
        #line 218 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.ComboBoxItem defaultThemeItem;
        
        #line default
        #line hidden
        
        
        #line 219 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.ComboBoxItem lightThemeItem;
        
        #line default
        #line hidden
        
        
        #line 220 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.ComboBoxItem darkThemeItem;
        
        #line default
        #line hidden
        
        
        #line 221 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.ComboBoxItem blueThemeItem;
        
        #line default
        #line hidden
        
        
        #line 222 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.ComboBoxItem customThemeItem;
        
        #line default
        #line hidden
        
        
        #line 264 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Expander advancedExpander;
        
        #line default
        #line hidden
        
        
        #line 276 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Button launchControlPanelButton;
        
        #line default
        #line hidden
        
        
        #line 286 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.CheckBox touchMetricsCheckBox;
        
        #line default
        #line hidden
        
        
        #line 333 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Expander aboutExpander;
        
        #line default
        #line hidden
        
        
        #line 347 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Label applicationNameLabel;
        
        #line default
        #line hidden
        
        
        #line 350 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Label versionLabel;
        
        #line default
        #line hidden
        
        
        #line 353 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Label copyrightLabel;
        
        #line default
        #line hidden
        
        
        #line 356 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.TextBlock descriptionTextBlock;
        
        #line default
        #line hidden
        
        
        #line 359 "..\..\SettingsGui.xaml"
        internal System.Windows.Documents.Run webLinkRun;
        
        #line default
        #line hidden
        
        
        #line 362 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.TextBlock webLinkTextBlock;
        
        #line default
        #line hidden
        
        
        #line 369 "..\..\SettingsGui.xaml"
        internal System.Windows.Controls.Button checkUpdatesButton;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        public SettingsGui(SettingsApplication app) {
            this.application = app;
            this.InitializeComponent();
            if (app.Settings.DefaultSettings[QueryIds.GetString(2623)].GetValue<bool>(false)) {
                this.IsEnabled = false;
            }
            this.versionLabel.Content = (this.versionLabel.Content as string) + QueryIds.GetString(2660) + System.Windows.Forms.Application.ProductVersion;
            this.applicationNameLabel.Content = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].DefaultSettings[QueryIds.GetString(2663)].GetValue<string>(QueryIds.GetString(2680));
            this.webLinkRun.Text = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].DefaultSettings[QueryIds.GetString(1527)].GetValue<string>(QueryIds.GetString(1447));
            this.descriptionTextBlock.Text = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].DefaultSettings[QueryIds.GetString(2749)].GetValue<string>(string.Empty);
            this.Loaded += new System.Windows.RoutedEventHandler(this.SettingsGui_Loaded);
            this.resx = new System.Resources.ResourceManager(QueryIds.GetString(701), this.GetType().Assembly);
        }
        
        public static readonly System.Windows.DependencyProperty UseEffectsProperty = System.Windows.DependencyProperty.Register(QueryIds.GetString(2758), typeof(bool), typeof(SettingsGui));
        
        public bool UseEffects {
            get {
                return (bool)this.GetValue(UseEffectsProperty);
            }
            set {
                this.SetValue(UseEffectsProperty, value);
            }
        }
        
        private void SettingsGui_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            branolix.m.Sdk.Message message = new branolix.m.Sdk.Message();
            message.Type = QueryIds.GetString(104);
            message.Content = QueryIds.GetString(1417);
            message.Receiver = QueryIds.GetString(867);
            message.IsAsync = false;
            this.application.SendMessage(message);
        }
        
        private void btnLaunchCpl_Click(object sender, System.Windows.RoutedEventArgs e) {
            this.application.StartProcess(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System), QueryIds.GetString(1424)), "", "", false, false);
        }
        
        private void lblWebLink_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            string url = QueryIds.GetString(1447);
            url = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].DefaultSettings[QueryIds.GetString(1527)].GetValue<string>(url);
            this.application.OpenURL(url, false);
        }
        
        private void tbAlternativeBrowser_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1542)].SetValue(this.alternativeBrowserTextBox.Text);
        }
        
        private void tbAlternativeBrowserCommandLine_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            if (this.alternativeBrowserCommandLineTextBox.Text == string.Empty) {
                this.alternativeBrowserCommandLineTextBox.Text = QueryIds.GetString(1563);
            }
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1570)].SetValue(this.alternativeBrowserCommandLineTextBox.Text);
        }
        
        private void cbxUseCustomBrowser_Checked(object sender, System.Windows.RoutedEventArgs e) {
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1613)].SetValue(true);
        }
        
        private void cbxUseCustomBrowser_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1613)].SetValue(false);
        }
        
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            this.alternativeBrowserTextBox.Text = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1542)].Value;
            this.alternativeBrowserCommandLineTextBox.Text = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1570)].GetValue<string>(QueryIds.GetString(1563));
            this.useCustomBrowserCheckBox.IsChecked = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1613)].GetValue<bool>(false);
            this.webSearchUrlTextBox.Text = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1640)].GetValue<string>(QueryIds.GetString(1665));
            this.themeColorRectangle.Fill = new System.Windows.Media.SolidColorBrush(branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].GetValue<System.Windows.Media.Color>(System.Windows.Media.Colors.Transparent));
            if (branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].GetValue<System.Windows.Media.Color>(System.Windows.Media.Colors.Transparent) != System.Windows.Media.Colors.Transparent) {
                this.themeComboBox.SelectedItem = this.customThemeItem;
            } else {
                this.themeColorRectangle.IsEnabled = false;
                string theme = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1755)].Value;
                if (theme == QueryIds.GetString(1766)) {
                    this.themeComboBox.SelectedItem = this.customThemeItem;
                    this.themeColorRectangle.IsEnabled = true;
                } else if (theme == QueryIds.GetString(1777)) {
                    this.themeComboBox.SelectedItem = this.darkThemeItem;
                } else if (theme == QueryIds.GetString(1786)) {
                    this.themeComboBox.SelectedItem = this.blueThemeItem;
                } else if (theme == QueryIds.GetString(1801)) {
                    this.themeComboBox.SelectedItem = this.lightThemeItem;
                } else {
                    this.themeComboBox.SelectedItem = this.defaultThemeItem;
                }
            }
            this.noAnimationCheckBox.IsChecked = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1825)].GetValue<bool>(true);
            this.UseEffects = this.noAnimationCheckBox.IsChecked == false;
            this.touchMetricsCheckBox.IsChecked = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1862)].GetValue<bool>(false);
        }
        
        private void cbTheme_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            this.themeColorRectangle.IsEnabled = false;
            if (this.themeComboBox.SelectedItem == this.defaultThemeItem) {
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1755)].SetValue(QueryIds.GetString(1812));
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].SetValue(System.Windows.Media.Colors.Transparent);
            } else if (this.themeComboBox.SelectedItem == this.lightThemeItem) {
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1755)].SetValue(QueryIds.GetString(1801));
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].SetValue(System.Windows.Media.Colors.Transparent);
            } else if (this.themeComboBox.SelectedItem == this.blueThemeItem) {
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1755)].SetValue(QueryIds.GetString(1786));
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].SetValue(System.Windows.Media.Colors.Transparent);
            } else if (this.themeComboBox.SelectedItem == this.darkThemeItem) {
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1755)].SetValue(QueryIds.GetString(1777));
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].SetValue(System.Windows.Media.Colors.Transparent);
            } else if (this.themeComboBox.SelectedItem == this.customThemeItem) {
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].SetValue((this.themeColorRectangle.Fill as System.Windows.Media.SolidColorBrush).Color);
                this.themeColorRectangle.IsEnabled = true;
            }
            this.application.SendMessage(QueryIds.GetString(1897), "", QueryIds.GetString(867), null, true, null);
        }
        
        private void rectThemeColor_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            System.Windows.Forms.ColorDialog dialog = new System.Windows.Forms.ColorDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                this.themeColorRectangle.Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(155, dialog.Color.R, dialog.Color.G, dialog.Color.B));
                branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1734)].SetValue((this.themeColorRectangle.Fill as System.Windows.Media.SolidColorBrush).Color);
                this.application.SendMessage(QueryIds.GetString(1897), "", QueryIds.GetString(867), null, true, null);
            }
        }
        
        private void btnSelectBrowser_Click(object sender, System.Windows.RoutedEventArgs e) {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);
            dialog.DefaultExt = QueryIds.GetString(1918);
            dialog.Filter = this.resx.GetString(QueryIds.GetString(1925));
            dialog.Title = this.resx.GetString(QueryIds.GetString(1968));
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                this.alternativeBrowserTextBox.Text = dialog.FileName;
                this.useCustomBrowserCheckBox.IsChecked = true;
            }
        }
        
        private void ScrollViewer_ManipulationBoundaryFeedback(object sender, System.Windows.Input.ManipulationBoundaryFeedbackEventArgs e) {
            e.Handled = true;
        }
        
        private void btnCheckUpdates_Click(object sender, System.Windows.RoutedEventArgs e) {
            string url = QueryIds.GetString(2015);
            string edition = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].DefaultSettings[QueryIds.GetString(2169)].GetValue<string>(QueryIds.GetString(2190));
            url = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].DefaultSettings[QueryIds.GetString(2193)].GetValue<string>(url);
            url = string.Format(url, System.Windows.Forms.Application.ProductVersion, branolix.Localization.Wpf.CultureManager.UICulture.TwoLetterISOLanguageName, edition);
            this.application.OpenURL(url, true);
        }
        
        private void cbxNoAnimationEffects_Checked(object sender, System.Windows.RoutedEventArgs e) {
            this.UseEffects = this.noAnimationCheckBox.IsChecked == false;
            branolix.m.Sdk.Setting setting = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1825)];
            setting.SetValue(this.noAnimationCheckBox.IsChecked == true);
            this.application.SendMessage(QueryIds.GetString(1897), "", QueryIds.GetString(867), null, true, null);
        }
        
        private void cbxTouchMetrics_Checked(object sender, System.Windows.RoutedEventArgs e) {
            branolix.m.Sdk.Setting setting = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1862)];
            setting.SetValue(this.touchMetricsCheckBox.IsChecked == true);
        }
        
        private void cbxTouchMetrics_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (this.touchMetricsCheckBox.IsChecked == true) {
                if (!branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2212)].GetValue<bool>(false)) {
                    this.SaveMetrics();
                }
                this.ApplyTouchMetrics();
            } else if (branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2212)].GetValue<bool>(false)) {
                this.RestoreMetrics();
            }
            System.Windows.MessageBox.Show(this.resx.GetString(QueryIds.GetString(2227)), this.resx.GetString(QueryIds.GetString(793)), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }
        
        private void ApplyTouchMetrics() {
            branolix.m.Native.Interop.NONCLIENTMETRICS metrics = default(branolix.m.Native.Interop.NONCLIENTMETRICS);
            metrics.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(metrics);
            branolix.m.Native.Interop.SystemParametersInfo(branolix.m.Native.Interop.SPI.SPI_GETNONCLIENTMETRICS, 0u, ref metrics, 0u);
            metrics.iScrollWidth = 30u;
            metrics.iCaptionHeight = 30u;
            metrics.iMenuHeight = 30u;
            metrics.iScrollHeight = 30u;
            metrics.iSMCaptionHeight = 15u;
            branolix.m.Native.Interop.SystemParametersInfo(branolix.m.Native.Interop.SPI.SPI_SETNONCLIENTMETRICS, metrics.cbSize, ref metrics, 2u);
        }
        
        private void RestoreMetrics() {
            branolix.m.Native.Interop.NONCLIENTMETRICS metrics = default(branolix.m.Native.Interop.NONCLIENTMETRICS);
            metrics.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(metrics);
            branolix.m.Native.Interop.SystemParametersInfo(branolix.m.Native.Interop.SPI.SPI_GETNONCLIENTMETRICS, 0u, ref metrics, 0u);
            metrics.iScrollWidth = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2276)].GetValue<uint>(17u);
            metrics.iScrollHeight = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2315)].GetValue<uint>(17u);
            metrics.iMenuHeight = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2356)].GetValue<uint>(19u);
            metrics.iCaptionHeight = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2393)].GetValue<uint>(21u);
            metrics.iSMCaptionHeight = branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2436)].GetValue<uint>(17u);
            branolix.m.Native.Interop.SystemParametersInfo(branolix.m.Native.Interop.SPI.SPI_SETNONCLIENTMETRICS, metrics.cbSize, ref metrics, 2u);
        }
        
        private void SaveMetrics() {
            branolix.m.Native.Interop.NONCLIENTMETRICS metrics = default(branolix.m.Native.Interop.NONCLIENTMETRICS);
            metrics.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(metrics);
            branolix.m.Native.Interop.SystemParametersInfo(branolix.m.Native.Interop.SPI.SPI_GETNONCLIENTMETRICS, 0u, ref metrics, 0u);
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2276)].SetValue(metrics.iScrollWidth);
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2315)].SetValue(metrics.iScrollHeight);
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2356)].SetValue(metrics.iMenuHeight);
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2393)].SetValue(metrics.iCaptionHeight);
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2436)].SetValue(metrics.iSMCaptionHeight);
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(2212)].SetValue(true);
        }
        
        private void tbWebSearchUrl_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
            branolix.m.Sdk.Settings.Applications[QueryIds.GetString(1508)].UserSettings[QueryIds.GetString(1640)].SetValue(this.webSearchUrlTextBox.Text);
        }
        
        private void cbxUseHardwareAcceleration_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            if (this.updating) {
                return;
            }
            this.application.SendMessage(QueryIds.GetString(104), QueryIds.GetString(2483), QueryIds.GetString(867), null, true, null);
            if (System.Windows.MessageBox.Show(this.resx.GetString(QueryIds.GetString(2494)), this.resx.GetString(QueryIds.GetString(793)), System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes) {
                this.application.SendMessage(QueryIds.GetString(914), "", QueryIds.GetString(867), null, true, null);
            }
        }
        
        private void cbxUseHardwareAcceleration_Checked(object sender, System.Windows.RoutedEventArgs e) {
            if (this.updating) {
                return;
            }
            this.application.SendMessage(QueryIds.GetString(104), QueryIds.GetString(2523), QueryIds.GetString(867), null, true, null);
            if (System.Windows.MessageBox.Show(this.resx.GetString(QueryIds.GetString(2494)), this.resx.GetString(QueryIds.GetString(793)), System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes) {
                this.application.SendMessage(QueryIds.GetString(914), "", QueryIds.GetString(867), null, true, null);
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/branolix.Settings;component/settingsgui.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\SettingsGui.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.rootControl = ((branolix.Settings.SettingsGui)(target));
            
            #line 7 "..\..\SettingsGui.xaml"
            this.rootControl.Loaded += new System.Windows.RoutedEventHandler(this.UserControl_Loaded);
            
            #line default
            #line hidden
            return;
            case 2:
            
            #line 13 "..\..\SettingsGui.xaml"
            ((System.Windows.Controls.ScrollViewer)(target)).ManipulationBoundaryFeedback += new System.EventHandler<System.Windows.Input.ManipulationBoundaryFeedbackEventArgs>(this.ScrollViewer_ManipulationBoundaryFeedback);
            
            #line default
            #line hidden
            return;
            case 3:
            this.mainGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 4:
            this.generalExpander = ((System.Windows.Controls.Expander)(target));
            return;
            case 5:
            this.noAnimationCheckBox = ((System.Windows.Controls.CheckBox)(target));
            
            #line 130 "..\..\SettingsGui.xaml"
            this.noAnimationCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.cbxNoAnimationEffects_Checked);
            
            #line default
            #line hidden
            
            #line 132 "..\..\SettingsGui.xaml"
            this.noAnimationCheckBox.Checked += new System.Windows.RoutedEventHandler(this.cbxNoAnimationEffects_Checked);
            
            #line default
            #line hidden
            return;
            case 6:
            this.hardwareAccelerationCheckBox = ((System.Windows.Controls.CheckBox)(target));
            
            #line 134 "..\..\SettingsGui.xaml"
            this.hardwareAccelerationCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.cbxUseHardwareAcceleration_Unchecked);
            
            #line default
            #line hidden
            
            #line 135 "..\..\SettingsGui.xaml"
            this.hardwareAccelerationCheckBox.Checked += new System.Windows.RoutedEventHandler(this.cbxUseHardwareAcceleration_Checked);
            
            #line default
            #line hidden
            return;
            case 7:
            this.useCustomBrowserCheckBox = ((System.Windows.Controls.CheckBox)(target));
            
            #line 138 "..\..\SettingsGui.xaml"
            this.useCustomBrowserCheckBox.Checked += new System.Windows.RoutedEventHandler(this.cbxUseCustomBrowser_Checked);
            
            #line default
            #line hidden
            
            #line 148 "..\..\SettingsGui.xaml"
            this.useCustomBrowserCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.cbxUseCustomBrowser_Unchecked);
            
            #line default
            #line hidden
            return;
            case 8:
            this.selectBrowserButton = ((System.Windows.Controls.Button)(target));
            
            #line 153 "..\..\SettingsGui.xaml"
            this.selectBrowserButton.Click += new System.Windows.RoutedEventHandler(this.btnSelectBrowser_Click);
            
            #line default
            #line hidden
            return;
            case 9:
            this.alternativeBrowserTextBox = ((System.Windows.Controls.TextBox)(target));
            
            #line 156 "..\..\SettingsGui.xaml"
            this.alternativeBrowserTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.tbAlternativeBrowser_TextChanged);
            
            #line default
            #line hidden
            return;
            case 10:
            this.alternativeBrowserCommandLineTextBox = ((System.Windows.Controls.TextBox)(target));
            
            #line 162 "..\..\SettingsGui.xaml"
            this.alternativeBrowserCommandLineTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.tbAlternativeBrowserCommandLine_TextChanged);
            
            #line default
            #line hidden
            return;
            case 11:
            this.webSearchUrlTextBox = ((System.Windows.Controls.TextBox)(target));
            
            #line 172 "..\..\SettingsGui.xaml"
            this.webSearchUrlTextBox.TextChanged += new System.Windows.Controls.TextChangedEventHandler(this.tbWebSearchUrl_TextChanged);
            
            #line default
            #line hidden
            return;
            case 12:
            this.themeLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 13:
            this.themeColorRectangle = ((System.Windows.Shapes.Rectangle)(target));
            
            #line 177 "..\..\SettingsGui.xaml"
            this.themeColorRectangle.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.rectThemeColor_MouseUp);
            
            #line default
            #line hidden
            return;
            case 14:
            this.themeComboBox = ((System.Windows.Controls.ComboBox)(target));
            
            #line 203 "..\..\SettingsGui.xaml"
            this.themeComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.cbTheme_SelectionChanged);
            
            #line default
            #line hidden
            return;
            case 15:
            this.defaultThemeItem = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 16:
            this.lightThemeItem = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 17:
            this.darkThemeItem = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 18:
            this.blueThemeItem = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 19:
            this.customThemeItem = ((System.Windows.Controls.ComboBoxItem)(target));
            return;
            case 20:
            this.advancedExpander = ((System.Windows.Controls.Expander)(target));
            return;
            case 21:
            this.launchControlPanelButton = ((System.Windows.Controls.Button)(target));
            
            #line 276 "..\..\SettingsGui.xaml"
            this.launchControlPanelButton.Click += new System.Windows.RoutedEventHandler(this.btnLaunchCpl_Click);
            
            #line default
            #line hidden
            return;
            case 22:
            this.touchMetricsCheckBox = ((System.Windows.Controls.CheckBox)(target));
            
            #line 287 "..\..\SettingsGui.xaml"
            this.touchMetricsCheckBox.Click += new System.Windows.RoutedEventHandler(this.cbxTouchMetrics_Click);
            
            #line default
            #line hidden
            
            #line 311 "..\..\SettingsGui.xaml"
            this.touchMetricsCheckBox.Checked += new System.Windows.RoutedEventHandler(this.cbxTouchMetrics_Checked);
            
            #line default
            #line hidden
            
            #line 323 "..\..\SettingsGui.xaml"
            this.touchMetricsCheckBox.Unchecked += new System.Windows.RoutedEventHandler(this.cbxTouchMetrics_Checked);
            
            #line default
            #line hidden
            return;
            case 23:
            this.aboutExpander = ((System.Windows.Controls.Expander)(target));
            return;
            case 24:
            this.applicationNameLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 25:
            this.versionLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 26:
            this.copyrightLabel = ((System.Windows.Controls.Label)(target));
            return;
            case 27:
            this.descriptionTextBlock = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 28:
            this.webLinkTextBlock = ((System.Windows.Controls.TextBlock)(target));
            
            #line 362 "..\..\SettingsGui.xaml"
            this.webLinkTextBlock.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.lblWebLink_MouseUp);
            
            #line default
            #line hidden
            return;
            case 29:
            this.webLinkRun = ((System.Windows.Documents.Run)(target));
            return;
            case 30:
            this.checkUpdatesButton = ((System.Windows.Controls.Button)(target));
            
            #line 369 "..\..\SettingsGui.xaml"
            this.checkUpdatesButton.Click += new System.Windows.RoutedEventHandler(this.btnCheckUpdates_Click);
            
            #line default
            #line hidden
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
