/*
 * Builds the sidebar's quick-settings panel. The constructor checks for brightness, audio and
 * battery support and hides buttons that the machine or the user settings rule out. It also starts
 * a one-second timer that keeps the battery tooltip and icon current. The brightness and volume
 * buttons are expandable toggles: checking one unchecks its siblings and swaps its icon for a
 * numeric readout, and unchecking moves the named icon control back in. Volume buttons, the global
 * media-key hook and the VolumeControl's change event all drive the volume display. The remaining
 * buttons hand off to the main interface, external processes or dialogs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using HK = System.Windows.Forms;
using branolix.m.Native;
using System.Windows.Threading;
using branolix.m.Native.SoundAPI;
using branolix.m.Messages;
using branolix.m.Native.Windows;
using branolix.m.Gui.Controls;
using branolix.m.Common;
using static branolix.m.Common.Windows;

namespace branolix.FrontFace.Default.SidebarControls
{
    /// <summary>
    /// Interaction logic for QuickSettings.xaml
    /// </summary>
    public partial class QuickSettings : UserControl
    {
        /// <summary>
        /// Sent with SC_CLOSE to the main window of a running on-screen keyboard, so the keyboard
        /// button closes the keyboard when it is already open.
        /// </summary>
        const uint WM_SYSCOMMAND = 0x0112; //274;
        const uint SC_CLOSE = 0xF060; //61728;
        /// <summary>
        /// A bare file name, so it resolves through the normal search path; without its extension
        /// it is also the process name used to find a running instance.
        /// </summary>
        const string osk_path = "osk.exe";

        /// <summary>
        /// Gives access to settings, the admin check, dialogs and sidebar collapse. It is assigned
        /// late in the constructor, so the settings checks that use it must stay after the
        /// assignment.
        /// </summary>
        MainUserInterface mainUi;

        private ScreenBrightness brightness;

        /// <summary>
        /// Stays null if constructing or querying it throws in the constructor; the volume button
        /// is then collapsed and the click handlers skip their work.
        /// </summary>
        VolumeControl volumeControl;

        /// <summary>
        /// Called with a ref slot that receives the previous redirection state, which must be
        /// passed unchanged to Wow64RevertWow64FsRedirection.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public QuickSettings(MainUserInterface mainUserInterface)
        {
            InitializeComponent();

            // Display Brightness
            this.brightness = new ScreenBrightness();

            // Without brightness support, the button is removed from layout rather than merely
            // disabled.
            if (!this.brightness.IsSupported)
            {
                this.displayBrightnessButton.Visibility = Visibility.Collapsed;
            }

            // Volume

            try
            {
                // Any exception from creating the control, subscribing or reading the initial mute
                // and volume lands in the catch below.
                this.volumeControl = new VolumeControl();
                this.volumeControl.VolumeChanged += new VolumeControl.VolumeChangedEventHandler(volumeControl_VolumeChanged);

                // Sets the starting icon so the button is correct before the first change event.
                this.UpdateVolumeIcon(this.volumeControl.IsMute, this.volumeControl.Volume);
            }
            catch
            {
                this.volumeButton.Visibility = Visibility.Collapsed;

            }

            // Battery
            if (HK.SystemInformation.PowerStatus.BatteryChargeStatus == HK.BatteryChargeStatus.NoSystemBattery ||
                Windows.Version == WindowsVersion.Windows8)
            {
                // The battery button is hidden both when the machine has no battery and on Windows
                // 8; btnBattery_Click skips opening power options on Windows 8 as well.
                this.batteryButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Create event timer to track battery life
                DispatcherTimer dt = new DispatcherTimer(DispatcherPriority.Background);
                // The first refresh happens one second after start, so the tooltip and icon keep
                // their XAML defaults until then.
                dt.Interval = TimeSpan.FromSeconds(1);
                dt.Tick += delegate(object s, EventArgs e)
                {
                    // BatteryLifePercent is a 0 to 1 fraction, so 0.57 becomes 57 for the
                    // formatted strings.
                    float batteryPower = HK.SystemInformation.PowerStatus.BatteryLifePercent * 100;

                    // A new ResourceManager is built on every tick to read the localized tooltip
                    // formats.
                    ResourceManager res_man = new ResourceManager(Querying.Querys_BatteryStringTable, this.GetType().Assembly);

                    // BatteryLifeRemaining is -1 when Windows cannot estimate it, for example
                    // while on mains power; then only the percentage format is used.
                    if (HK.SystemInformation.PowerStatus.BatteryLifeRemaining >= 0)
                    {
                        // For example, 5400 seconds gives Hours 1, Minutes 30 and Seconds 0, which
                        // fill format slots 1 to 3 after the percentage in slot 0.
                        TimeSpan batteryLeft = TimeSpan.FromSeconds(HK.SystemInformation.PowerStatus.BatteryLifeRemaining);
                        batteryButton.ToolTip = String.Format(res_man.GetString(DefResource.Battery_Remaining), batteryPower, batteryLeft.Hours, batteryLeft.Minutes, batteryLeft.Seconds);
                    }
                    else
                    {
                        batteryButton.ToolTip = String.Format(res_man.GetString(DefResource.Battery_Percent), batteryPower);
                    }
                    // Set icon accordingly
                    if (HK.SystemInformation.PowerStatus.BatteryChargeStatus.HasFlag(HK.BatteryChargeStatus.High))
                    {
                        // Assumes the button's content is a Control; the style swap relies on
                        // that.
                        Control c = batteryButton.Content as Control;
                        c.SetResourceReference(Control.StyleProperty, "Button_Battery_High");
                    }
                    else if (HK.SystemInformation.PowerStatus.BatteryChargeStatus.HasFlag(HK.BatteryChargeStatus.Low))
                    {
                        Control c = batteryButton.Content as Control;
                        c.SetResourceReference(Control.StyleProperty, "Button_Battery_Low");
                    }
                    else if (HK.SystemInformation.PowerStatus.BatteryChargeStatus.HasFlag(HK.BatteryChargeStatus.Critical))
                    {
                        Control c = batteryButton.Content as Control;
                        c.SetResourceReference(Control.StyleProperty, "Button_Battery_Critical");
                    }
                    else
                    {
                        Control c = batteryButton.Content as Control;
                        c.SetResourceReference(Control.StyleProperty, "Button_Battery");
                    }

                    // Runs after the level check, so charging or mains power overrides whatever
                    // level style was just applied.
                    if (HK.SystemInformation.PowerStatus.BatteryChargeStatus.HasFlag(HK.BatteryChargeStatus.Charging) ||
                        HK.SystemInformation.PowerStatus.PowerLineStatus == HK.PowerLineStatus.Online)
                    {
                        Control c = batteryButton.Content as Control;
                        c.SetResourceReference(Control.StyleProperty, "Button_Battery_Power");
                    }
                };
                dt.Start();
            }

            // Handle the volume keys
            HookManager.KeyDown += new HK.KeyEventHandler(HookManager_KeyDown);

            this.mainUi = mainUserInterface;

            this.Loaded += new RoutedEventHandler(QuickSettings_Loaded);

            // The windows-mode button is hidden for this setting only when IsAdmin returns true;
            // otherwise it stays visible.
            if (
                this.mainUi.Main.Settings.UserSettings[Querying.Query_Disclosure_Disabled_Attribute].GetValue<bool>(false)
                )
            {
                if (mainUi.IsAdmin())
                {
                    this.windowsModeButton.Visibility = Visibility.Collapsed;
                }
            }
            // The same admin-gated pattern hides the about button, driven by a separate attribute.
            if (
                this.mainUi.Main.Settings.UserSettings[Querying.Query_DisclosureOpenKeyboard_Disabled_Attribute].GetValue<bool>(false)
                )
            {
                if (mainUi.IsAdmin())
                {
                    this.aboutButton.Visibility = Visibility.Collapsed;
                }
            }
            // Deployment mode 2 hides the windows-mode button regardless of the admin check.
            if (this.mainUi.Main.Settings.UserSettings[Querying.Query_DeploymentMode].GetValue<int>(0) == 2)
            {
                this.windowsModeButton.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs from the global keyboard hook, so each volume action is marshalled synchronously
        /// onto the UI thread. Exceptions inside it, including those from a null volumeControl, are
        /// swallowed. Handled and SuppressKeyPress are set for the three volume keys only.
        /// </summary>
        void HookManager_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.VolumeDown:
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        try
                        {
                            this.volumeControl.DecVol();
                        }
                        catch
                        {
                        }
                    }));
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    break;
                case System.Windows.Forms.Keys.VolumeUp:
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        try
                        {
                            this.volumeControl.IncVol();
                        }
                        catch
                        {
                        }
                    }));
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    break;
                case System.Windows.Forms.Keys.VolumeMute:
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        try
                        {
                            // Mute is toggled by reading the current state and writing back its
                            // inverse.
                            this.volumeControl.IsMute = !this.volumeControl.IsMute;
                        }
                        catch
                        {
                        }
                    }));
                    e.Handled = true;
                    e.SuppressKeyPress = true;

                    break;
            }
        }

        /// <summary>
        /// May be raised off the UI thread. In that case it re-invokes itself synchronously on the
        /// button's dispatcher with a null sender, which the body does not use.
        /// </summary>
        void volumeControl_VolumeChanged(object sender, VolumeControl.VolumeChangedEventArgs e)
        {
            if (!this.volumeButton.Dispatcher.CheckAccess())
            {
                this.volumeButton.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (Action)delegate { volumeControl_VolumeChanged(null, e); });
            }
            else
            {
                bool? value = this.volumeButton.IsChecked;
                // A null IsChecked is treated as unchecked. The icon then reflects mute and level,
                // while a checked button shows the numeric readout instead.
                if (value == null || value == false)
                {
                    this.UpdateVolumeIcon(e.IsMute, e.Volume);
                }
                else
                {
                    this.ShowVolumeLevel(this.volumeButton);
                }
            }
        }

        void QuickSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Asks the main component for settings each time the control is loaded.
            this.mainUi.Main.SendQuery(Queries.SettingsRequest);
        }

        private void btnRunApp_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's string Content is the app identifier sent with RunApp;
            // non-string content sends null.
            this.mainUi.Main.SendMessage(MessageTypes.RunApp, Querying.Qinterface, ((sender as Button).Content as string), null, true);
            this.mainUi.CollapseSideBar();
        }

        private void btnShutdown_Click(object sender, RoutedEventArgs e)
        {
            // The password prompt applies only when this attribute is true and IsAdmin returns
            // true. The stored password defaults to an empty string.
            bool disablePwdInput = this.mainUi.Main.Settings.UserSettings[Querying.Query_DisclosePassword_Disabled_Attribute].GetValue<bool>(false);
            string shutdownPassword = this.mainUi.Main.Settings.UserSettings[Querying.Query_DisclosePassword_Value_Attribute].GetValue<string>(string.Empty);

            if (disablePwdInput)
            {
                if (this.mainUi.IsAdmin())
                {
                    PasswordBox passwordInputField = new PasswordBox();
                    passwordInputField.Margin = new Thickness(8);

                    ResourceManager res_man = new ResourceManager(Querying.Querys_StringTable, this.GetType().Assembly);
                    DialogResult pwdResult = this.mainUi.ShowMessage(res_man.GetString(DefResource.Disclosure_Password_Description),
                        passwordInputField, DialogButtons.Ok, "");

                    // Cancelling or a wrong password returns before the sidebar collapses, so no
                    // shutdown dialog appears.
                    if (pwdResult != DialogResult.OK || passwordInputField.Password != shutdownPassword)
                    {
                        return;
                    }
                }
            }

            this.mainUi.CollapseSideBar();

            // The sidebar is collapsed first, then the shutdown dialog opens modally over the main
            // window.
            ShutdownDialog sd = new ShutdownDialog(this.mainUi.Main);
            sd.Owner = Application.Current.MainWindow;

            bool? result = sd.ShowDialog();
        }
        private void btnKeyboard_Click(object sender, RoutedEventArgs e)
        {
            string path = string.Empty;
            // The x64 or x86 folder attribute has its environment variables expanded and is
            // combined with the default keyboard file name.
            if (Environment.Is64BitOperatingSystem)
            {
                path = Path.Combine(Environment.ExpandEnvironmentVariables(Querying.Query_KeyboardPath_x64_Value_Attribute),
                    Querying.Query_KeyboardPath_Default_Value_Attribute);
            }
            else
            {
                path = Path.Combine(Environment.ExpandEnvironmentVariables(Querying.Query_KeyboardPath_Value_Attribute),
                  Querying.Query_KeyboardPath_Default_Value_Attribute);
            }

            // A configured keyboard program, if present, is always started with its own folder as
            // working directory. Launch errors are shown in a message box rather than thrown.
            if (File.Exists(path))
            {
                Process keyboardProcess = new Process();

                ProcessStartInfo info = new ProcessStartInfo(path);
                info.WorkingDirectory = Path.GetDirectoryName(path);

                keyboardProcess.StartInfo = info;

                try
                {
                    var value = keyboardProcess.Start();
                }
                catch (Exception ex)
                {
                    var m = MessageBox.Show(ex.ToString());
                }
            }
            else
            {
                // Otherwise the system keyboard is toggled: started when no "osk" process exists,
                // or closed through its first instance's main window.
                Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(osk_path));
                if (processes.Length == 0)
                {
                    runOnScreenKeyboard();
                }
                else
                {
                    IntPtr f = SendMessage(processes[0].MainWindowHandle, WM_SYSCOMMAND, new IntPtr(SC_CLOSE), IntPtr.Zero);
                }
            }

            // Reached after either branch; an exception thrown from runOnScreenKeyboard would skip
            // it.
            this.mainUi.CollapseSideBar();
        }

        /// <summary>
        /// Launches the system on-screen keyboard with WOW64 file-system redirection turned off on
        /// 64-bit Windows. This is needed because a 32-bit process would otherwise be redirected
        /// away from the 64-bit System32 copy.
        /// </summary>
        private static void runOnScreenKeyboard()
        {
            IntPtr hWoW64dll = new System.IntPtr();
            bool canRevertWoW64Disable = false;

            // Disable file system redirection so that osk.exe
            // can be found on a 64bit OS
            if (Environment.Is64BitOperatingSystem)
            {
                // Records whether disabling succeeded, so the revert only runs when there is a
                // saved state to restore.
                canRevertWoW64Disable = Wow64DisableWow64FsRedirection(ref hWoW64dll);
            }

            ProcessStartInfo info = new ProcessStartInfo(osk_path);

            // Uses shell execute, so the name is resolved the way the shell would resolve it.
            info.UseShellExecute = true;
            Process.Start(info);

            if (Environment.Is64BitOperatingSystem)
            {
                if (canRevertWoW64Disable)
                {
                    Wow64RevertWow64FsRedirection(hWoW64dll);
                }
            }
        }

        /// <summary>
        /// Collapses the sidebar before showing the modal about dialog owned by the main window.
        /// </summary>
        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            this.mainUi.CollapseSideBar();
            AboutDialog ad = new AboutDialog(this.mainUi);
            ad.Owner = Application.Current.MainWindow;
            var result = ad.ShowDialog();
        }

        /// <summary>
        /// Only direct children of settingsPanel that are ExpandableUpDownButton are touched; every
        /// one except btn is set to unchecked.
        /// </summary>
        private void CheckExpandableButton(ExpandableUpDownButton btn)
        {
            foreach (var childs in this.settingsPanel.Children)
            {
                if (childs is ExpandableUpDownButton)
                {
                    if (childs != btn)
                    {
                        (childs as ExpandableUpDownButton).IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the current brightness into the TextBlock inside the named Viewbox and makes that
        /// Viewbox the button content. If the Viewbox is not found, nothing changes.
        /// </summary>
        private void ShowBrightnessLevel(ExpandableUpDownButton btn)
        {
            Viewbox vb = this.FindName("btnDisplayBrightness_Viewbox") as Viewbox;
            if (vb != null)
            {
                TextBlock tb = vb.Child as TextBlock;
                int value = this.brightness.Brightness;
                tb.Text = value.ToString();
                btn.Content = vb;
            }
        }

        private void btnDisplayBrightness_UpClick(object sender, RoutedEventArgs e)
        {
            // The level is re-read after the change, so the readout shows the value
            // ScreenBrightness actually reports.
            this.brightness.IncreaseBrightness();
            this.ShowBrightnessLevel(sender as ExpandableUpDownButton);
        }

        private void btnDisplayBrightness_DownClick(object sender, RoutedEventArgs e)
        {
            this.brightness.DecreaseBrightness();
            this.ShowBrightnessLevel(sender as ExpandableUpDownButton);
        }

        private void btnDisplayBrightness_Checked(object sender, RoutedEventArgs e)
        {
            this.CheckExpandableButton(sender as ExpandableUpDownButton);
            this.ShowBrightnessLevel(sender as ExpandableUpDownButton);
        }

        /// <summary>
        /// A WPF element can have only one logical parent, so the named icon control is first
        /// detached from whichever content host holds it before becoming this button's content
        /// again. If it is not found, the button's content becomes null.
        /// </summary>
        private void btnDisplayBrightness_Unchecked(object sender, RoutedEventArgs e)
        {
            Control control = this.FindName("btnDisplayBrightness_Child") as Control;
            if (control != null)
            {
                if (control.Parent is ExpandableUpDownButton)
                {
                    (control.Parent as ExpandableUpDownButton).Content = null;
                }
                else if (control.Parent is ContentControl)
                {
                    (control.Parent as ContentControl).Content = null;
                }
            }
            (sender as ExpandableUpDownButton).Content = control;
        }


        /// <summary>
        /// Restores the volume icon with the same reparenting as the brightness button, then picks
        /// a style from mute and level. Mute always wins. Otherwise 61 and above is High, 31 to 60
        /// Medium, 1 to 30 Low, and 0 or below Off; for example, 45 gives Medium.
        /// </summary>
        private void UpdateVolumeIcon(bool ismute, int vol)
        {
            Control control = this.FindName("btnVolume_Child") as Control;
            if (control != null)
            {
                if (control.Parent is ExpandableUpDownButton)
                {
                    (control.Parent as ExpandableUpDownButton).Content = null;
                }
                else if (control.Parent is ContentControl)
                {
                    (control.Parent as ContentControl).Content = null;
                }
                this.volumeButton.Content = control;
            }

            if (ismute)
            {
                (this.volumeButton.Content as Control).SetResourceReference(Control.StyleProperty, "Button_Speaker_Off");
            }
            else
            {
                if (vol > 60)
                {
                    (this.volumeButton.Content as Control).SetResourceReference(Control.StyleProperty, "Button_Speaker_High");
                }
                else if (vol > 30)
                {
                    (this.volumeButton.Content as Control).SetResourceReference(Control.StyleProperty, "Button_Speaker_Medium");
                }
                else if (vol > 0)
                {
                    (this.volumeButton.Content as Control).SetResourceReference(Control.StyleProperty, "Button_Speaker_Low");
                }
                else
                {
                    (this.volumeButton.Content as Control).SetResourceReference(Control.StyleProperty, "Button_Speaker_Off");
                }
            }
        }

        /// <summary>
        /// Requires both the named Viewbox and a live volumeControl; otherwise the button content
        /// is left alone.
        /// </summary>
        private void ShowVolumeLevel(ExpandableUpDownButton btn)
        {
            Viewbox vb = this.FindName("btnVolume_Viewbox") as Viewbox;
            if (vb != null&&
                this.volumeControl!=null)
            {
                TextBlock tb = vb.Child as TextBlock;
                int value = this.volumeControl.Volume;
                tb.Text = value.ToString();
                btn.Content = vb;
            }

        }

        private void btnVolume_UpClick(object sender, EventArgs e)
        {

            if (this.volumeControl != null)
            {
                // The readout is refreshed from volumeControl after the step rather than computed
                // locally.
                this.volumeControl.IncVol();
                this.ShowVolumeLevel(sender as ExpandableUpDownButton);
            }

        }

        private void btnVolume_DownClick(object sender, EventArgs e)
        {
            if (this.volumeControl != null)
            {
                this.volumeControl.DecVol();
                this.ShowVolumeLevel(sender as ExpandableUpDownButton);
            }
        }

        private void btnVolume_Checked(object sender, RoutedEventArgs e)
        {
            // Checking collapses the other expandable buttons first, then shows the numeric
            // volume.
            this.CheckExpandableButton(sender as ExpandableUpDownButton);
            this.ShowVolumeLevel(sender as ExpandableUpDownButton);
        }

        private void btnVolume_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking restores the icon from the current mute state and level.
            this.UpdateVolumeIcon(this.volumeControl.IsMute, this.volumeControl.Volume);
        }



        private void btnBattery_Click(object sender, RoutedEventArgs e)
        {
            this.mainUi.CollapseSideBar();
            if (Windows.Version != WindowsVersion.Windows8)
            {
                // Opens the Power Options control panel applet through rundll32, maximized, with
                // the Windows folder as working directory.
                ProcessStartInfo info = new ProcessStartInfo("rundll32.exe", "shell32.dll,Control_RunDLL powercfg.cpl,,3");
                info.WindowStyle = ProcessWindowStyle.Maximized;
                info.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
                Process.Start(info);
            }
        }

        private void btnWindowsMode_Click(object sender, RoutedEventArgs e)
        {
            this.mainUi.CollapseSideBar();
            if (Windows.Version == WindowsVersion.Windows8)
            {
                Win8Starter.StartWin7Mode(true, true);
            }
            // If the attribute is missing this defaults to true. It is written back as the string
            // "True" or "False" before RequestShellRestore runs.
            bool AutoStart = this.mainUi.Main.Settings.UserSettings[Querying.Query_DeploymentModeSwitch_AutoStart_Disabled_Attribute].GetValue<bool>(true);
            this.mainUi.Main.Settings.UserSettings[Querying.Query_DeploymentModeSwitch_AutoStart_Disabled_Attribute].SetValue(AutoStart.ToString());
            // The shell restore is requested in every case, and only afterwards is the deployment
            // mode switched when AutoStart is true.
            this.mainUi.RequestShellRestore();
            if (AutoStart)
            {
                this.mainUi.SwitchDeploymentMode();
            }
        }
    }
}
