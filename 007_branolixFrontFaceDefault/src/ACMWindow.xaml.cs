/*
 * A WPF bar window sized to the primary screen that slides its panel in and out and gives
 * keyboard-shortcut buttons and window controls for the app currently shown. Hovering starts a 400
 * ms timer whose tick shows the panel, and losing activation hides it, but neither happens while
 * the pin is on. The pin state lives in the user setting "ACMIsPinned": SetPinState loads it into
 * both the toggle and the field, and the pin button writes it back. The minimize, maximize and
 * close buttons pick their target with a z-order walk and send it WM_SYSCOMMAND codes.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using branolix.FrontFace.Default;
using System.Security.Cryptography;
using branolix.m.Applications;
using branolix.m.Messages;
using System.Windows.Threading;
using branolix.m.AppLoader;
using System.Resources;
using System.Runtime.InteropServices;
using static branolix.m.Native.Interop;

namespace branolix.FrontFace.Default {
    /// <summary>
    /// Interaction logic for ACMWindow.xaml
    /// </summary>
    public partial class ACMWindow : Window {
        /// <summary>
        /// Win32 system-command message and its restore, maximize and close codes, passed to
        /// SendMessage for the target window.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_RESTORE = 0xF120;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_CLOSE = 0xF060;

        /// <summary>
        /// Source of the settings, the current app and its shortcut list; its CurrentAppChanged
        /// event is subscribed in the constructor.
        /// </summary>
        private Main userInterface;
        /// <summary>
        /// Enabled on mouse enter and disabled on mouse leave, so the panel only appears after the
        /// pointer stays 400 ms.
        /// </summary>
        private DispatcherTimer timerPeekOut;
        /// <summary>
        /// When true, hovering starts no timer and deactivation does not hide the panel; kept equal
        /// to the pin toggle and the stored setting.
        /// </summary>
        private bool stayPinned = false;

        public ACMWindow(Main userInterface) {
            InitializeComponent();

            this.userInterface = userInterface;

            this.userInterface.CurrentAppChanged += new EventHandler(userInterface_CurrentAppChanged);

            // The grip is three caption heights plus 10 px tall, a larger target for touch or
            // stylus.
            gripBorder.Height = SystemParameters.CaptionHeight * 3 + 10;

            // The window starts covering the whole primary screen at its origin; Display later
            // moves Top.
            this.Width = SystemParameters.PrimaryScreenWidth;
            this.Height = SystemParameters.PrimaryScreenHeight;
            this.Left = 0;
            this.Top = 0;

            // One setting-supplied brush is shared by all three backgrounds so they match.
            Brush bgBrush = this.userInterface.Settings.UserSettings["ACMBackgroundBrush"].GetValue<Brush>();
            panelBorder.Background = outerBorder.Background = backgroundGrid.Background = bgBrush;

            timerPeekOut = new DispatcherTimer();
            timerPeekOut.Tick += new EventHandler(timer_Tick);
            timerPeekOut.Interval = TimeSpan.FromMilliseconds(400);


            this.MouseEnter += new MouseEventHandler(ACMWindow_MouseEnter);
            this.MouseLeave += new MouseEventHandler(ACMWindow_MouseLeave);

            ResourceManager res = new ResourceManager("branolix.FrontFace.Default.Properties.Resources", this.GetType().Assembly);
            // Each button carries an ACMShortcut as DataContext, which btnShortcut_Click reads
            // back to run the shortcut.
            this.firstShortcutButton.DataContext = new ACMShortcut {
                Shortcut = "btnShowAppTaskbar_Shortcut",
                Description = res.GetString("KeyboardShortcuts.KeyboardShortcut.ShowQuickLaunch"),
                IconAlternate = "btnShowAppTaskbar_ShortcutIconAlternate",
                Icon = "btnShowAppTaskbar_ShortcutIcon"
            };
            this.secondShortcutButton.DataContext = new ACMShortcut {
                Shortcut = "btnWindowsStartMenu_Shortcut",
                Description = res.GetString("KeyboardShortcuts.KeyboardShortcut.StartProgram"),
                IconAlternate = "btnShowAppTaskbar_ShortcutIconAlternate",
                Icon = "btnWindowsStartMenu_ShortcutIcon"
            };
            this.thirdShortcutButton.DataContext = new ACMShortcut {
                Shortcut = "btnTaskManager_Shortcut",
                Description = res.GetString("KeyboardShortcuts.KeyboardShortcut.StartTaskMgr"),
                IconAlternate = "btnShowAppTaskbar_ShortcutIconAlternate",
                Icon = "btnTaskManager_ShortcutIcon"
            };

            // The list is refreshed and bound only when the current app supplies shortcuts;
            // otherwise it keeps its XAML DataContext.
            if (this.userInterface.CurrentAppShortcuts != null) {
                this.userInterface.CurrentAppShortcuts.Refresh();
                this.shortcutList.DataContext = this.userInterface.CurrentAppShortcuts;
            }
        }

        /// <summary>
        /// Reads the pin setting, defaulting to false, and applies it to both the toggle and the
        /// field so they cannot disagree.
        /// </summary>
        public void SetPinState() {
            bool isPinned = this.userInterface.Settings.UserSettings["ACMIsPinned"].GetValue<bool>(false);
            pinToggle.IsChecked = isPinned;
            this.stayPinned = isPinned;
        }

        /// <summary>
        /// Runs on every scroll change and looks up the scroll arrows and fade stops by name in the
        /// list's template.
        /// </summary>
        private void scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            ScrollViewer sv = e.OriginalSource as ScrollViewer;
            if (sv == null) return;

            RepeatButton scrollUp = shortcutList.Template.FindName("shortcutScrollUp", shortcutList) as RepeatButton;
            if (scrollUp != null) {
                // Up is usable only when there is content to scroll and the view is not at the
                // top.
                scrollUp.IsEnabled = (sv.ScrollableHeight > 0) && (sv.VerticalOffset > 0);
            }
            RepeatButton scrollDown = shortcutList.Template.FindName("shortcutScrollDown", shortcutList) as RepeatButton;
            if (scrollDown != null) {
                // Down is usable while the bottom of the viewport is above the end of the content.
                scrollDown.IsEnabled = (sv.ScrollableHeight > 0) && (sv.VerticalOffset + sv.ViewportHeight < sv.ExtentHeight);
            }
            
            // Both arrows are collapsed only when neither is usable, so a scrollable list always
            // shows both.
            if (scrollUp != null && scrollDown != null) {
                if (!scrollUp.IsEnabled && !scrollDown.IsEnabled) {
                    scrollDown.Visibility = scrollUp.Visibility = Visibility.Collapsed;
                } else {
                    scrollDown.Visibility = scrollUp.Visibility = Visibility.Visible;
                }
            }

            GradientStop gsUp = shortcutList.Template.FindName("gsUp", shortcutList) as GradientStop;
            GradientStop gsDown = shortcutList.Template.FindName("gsDown", shortcutList) as GradientStop;
            // The stops fade 100 px at each edge that can still scroll; with a list 400 px tall,
            // gsUp goes to 100/400 = 0.25 and gsDown to 0.75. Near-0 and near-1 offsets turn the
            // fade off.
            if (sv.ExtentHeight > sv.ActualHeight && gsUp != null && gsDown != null) {
                gsUp.Offset = scrollUp.IsEnabled ? 100 / shortcutList.ActualHeight : 0.001;
                gsDown.Offset = scrollDown.IsEnabled ? 1 - (100 / shortcutList.ActualHeight) : 0.999;
            } else {
                gsUp.Offset = 0.001;
                gsDown.Offset = 0.999;
            }
        }
        
        /// <summary>
        /// Runs the button's shortcut only against a native app, using its window handle, then
        /// hides the panel whatever the outcome.
        /// </summary>
        private void btnShortcut_Click(object sender, RoutedEventArgs e) {
            if (!(sender is Button)) return;

            ACMShortcut shortcut = (sender as Button).DataContext as ACMShortcut;
            AppProxy currentApp = this.userInterface.CurrentApp;
            if (shortcut != null && currentApp is NativeAppProxy) {
                shortcut.ExecuteShortcut((currentApp as NativeAppProxy).WindowHandle);
            }

            this.Display(false);
        }

        private void listBoxShortcuts_PreviewKeyDown(object sender, KeyEventArgs e) {
            
            // Marks every key press handled, so the list never reacts to the keyboard.
            e.Handled = true;
        }
        
        /// <summary>
        /// Brings this window to the front whenever the current app changes.
        /// </summary>
        private void userInterface_CurrentAppChanged(object sender, EventArgs e) {
            this.Activate();
        }

        /// <summary>
        /// Shows the toggle and its separator only for a native app; the cast gives null for other
        /// apps, which clears the binding.
        /// </summary>
        public void ShowACMButton() {
            if (this.userInterface.CurrentApp is NativeAppProxy) {
                acmToggle.Visibility = Visibility.Visible;
                separator.Visibility = Visibility.Visible;
            } else {
                acmToggle.Visibility = Visibility.Collapsed;
                separator.Visibility = Visibility.Collapsed;
            }
            acmToggle.DataContext = (this.userInterface.CurrentApp as NativeAppProxy);
        }
        /// <summary>
        /// Shows the toggle bound to the given app, whatever the current app is.
        /// </summary>
        public void ShowACMButton(NativeAppProxy app) {
            acmToggle.Visibility = Visibility.Visible;
            separator.Visibility = Visibility.Visible;
            acmToggle.DataContext = app;
        }
        public void HideACMButton() {
            acmToggle.Visibility = Visibility.Collapsed;
            separator.Visibility = Visibility.Collapsed;
            acmToggle.DataContext = null;
        }

        void timer_Tick(object sender, EventArgs e) {
            // Disabled before showing so the timer fires once per hover rather than on every
            // interval.
            this.timerPeekOut.IsEnabled = false;
            this.Display(true);
        }
        void ACMWindow_MouseLeave(object sender, MouseEventArgs e) {
            this.timerPeekOut.IsEnabled = false;
        }
        void ACMWindow_MouseEnter(object sender, MouseEventArgs e) {
            if (!this.stayPinned)
                this.timerPeekOut.IsEnabled = true;
        }

        void NativeWindows_AppWindowActivated(object sender, AppWindowEventArgs e) {
        }

        /// <summary>
        /// Shows or hides the panel by running a storyboard; both branches put the window's bottom
        /// edge at the bottom of the primary screen.
        /// </summary>
        public void Display(bool show) {
            if (show == true) {
                Storyboard st = (Storyboard)this.TryFindResource("ShowACMWindow");
                st.Begin(this);

                this.Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight;
                // While shown, the grip ignores hits so it cannot show again; hiding turns it back
                // on.
                gripBorder.IsHitTestVisible = false;
                this.Activate();
            } else {
                Storyboard st = (Storyboard)this.TryFindResource("HideACMWindow");
                (st.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0].Value = 0 - layoutGrid.ActualHeight + bottomRow.ActualHeight;

                st.Begin(this);
                this.Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight;
                gripBorder.IsHitTestVisible = true;
                // Hiding always unchecks the toggle.
                this.acmToggle.IsChecked = false;
            }
        }


        /// <summary>
        /// Losing focus hides the panel unless pinned; the toggle is unchecked either way.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e) {
            if (!this.stayPinned)
                this.Display(false);
            this.acmToggle.IsChecked = false;
        }


        private void TouchInputWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {

        }

        /// <summary>
        /// Flips the pin and saves it at once, so SetPinState reads the new value later.
        /// </summary>
        private void btnStayPinned_Click(object sender, RoutedEventArgs e) {
            this.stayPinned = !this.stayPinned;
            this.userInterface.Settings.UserSettings["ACMIsPinned"].SetValue(this.stayPinned);
        }

        /// <summary>
        /// Mouse, touch and stylus release on the grip all show the panel.
        /// </summary>
        private void bdrGrip_MouseUp(object sender, MouseButtonEventArgs e) {
            this.Display(true);
        }
        private void bdrGrip_TouchUp(object sender, TouchEventArgs e) {
            this.Display(true);
        }
        private void bdrGrip_StylusUp(object sender, StylusEventArgs e) {
            this.Display(true);
        }
        
        private void btnReturnToFrontFace_Click(object sender, RoutedEventArgs e) {
            // Sends a restore command to the application's main window, not to the app being
            // controlled.
            IntPtr ackWindow = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
            NativeMethods.SendMessage(ackWindow, WindowMessages.WM_SYSCOMMAND, SC_RESTORE, 0);
        }

        private void btnWindowsStartMenu_Click(object sender, RoutedEventArgs e) {
            // Shows a localized notice that the feature is not supported.
            MessageBoxResult boxResult = MessageBox.Show(branolix.FrontFace.Default.Properties.Resources.NotSupportedFeatureText);
        }

        private void btnMinimizeWindow_Click(object sender, RoutedEventArgs e) {
            // Does nothing when no target window is found.
            IntPtr curWindHandle = GetCurrentlyDisplayedWindow();
            if (curWindHandle != IntPtr.Zero) {
                NativeMethods.ShowWindow(curWindHandle, ShowWindowStyles.SW_MINIMIZE);
            }
        }
        private void btnMaximizeWindow_Click(object sender, RoutedEventArgs e) {
            IntPtr curWindHandle = GetCurrentlyDisplayedWindow();
            if (curWindHandle != IntPtr.Zero) {

                WINDOWPLACEMENT placement = new WINDOWPLACEMENT();
                // GetWindowPlacement needs the length field set to the struct size before the
                // call.
                placement.length = Marshal.SizeOf(placement);
                NativeMethods.GetWindowPlacement(curWindHandle, ref placement);

                // Toggles: a maximized window is restored and any other is maximized.
                if (placement.showCmd == (int)ShowWindowStyles.SW_MAXIMIZE) {
                    NativeMethods.SendMessage(curWindHandle, WM_SYSCOMMAND, SC_RESTORE, 0);
                } else {
                    NativeMethods.SendMessage(curWindHandle, WM_SYSCOMMAND, SC_MAXIMIZE, 0);
                }
            }
        }

        /// <summary>
        /// Walks the z-order downward from the foreground window via GW_HWNDNEXT, skipping windows
        /// that are hidden, minimized, this bar or the main shell. It stops at the first remaining
        /// window whose GetParent is zero, an unowned top-level window, and returns IntPtr.Zero if
        /// the walk runs past the last window.
        /// </summary>
        private IntPtr GetCurrentlyDisplayedWindow() {

            IntPtr foregroundWindow = NativeMethods.GetForegroundWindow();

            if (foregroundWindow != IntPtr.Zero) {

                IntPtr windowTemp = foregroundWindow;

                // Handles of the main window and this bar, so the walk skips both.
                IntPtr ackWindow = new WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                IntPtr acmWindow = new WindowInteropHelper(this).Handle;

                bool checkWnds = true;
                while (checkWnds) {

                    if (windowTemp == IntPtr.Zero) {
                        checkWnds = false;
                        break;
                    }

                    if (NativeMethods.IsWindowVisible(windowTemp)) {
                        if (windowTemp != acmWindow) {
                            if (windowTemp != ackWindow) {
                                if (!NativeMethods.IsIconic(windowTemp)) {
                                    // The walk stops only on a visible, non-minimized, unowned
                                    // window other than the two skipped ones; a child window moves
                                    // to the next one.
                                    if (NativeMethods.GetParent(windowTemp) == IntPtr.Zero) {
                                        // Clearing the flag and continuing leaves the loop with
                                        // windowTemp still holding the match.
                                        checkWnds = false;
                                        continue;
                                    }
                                    windowTemp = NativeMethods.GetWindow(windowTemp, GetWindowContstants.GW_HWNDNEXT);
                                    continue;
                                }
                            }
                        }
                    }
                    // Hidden, minimized or skipped windows also move on to the next window down.
                    windowTemp = NativeMethods.GetWindow(windowTemp, GetWindowContstants.GW_HWNDNEXT);
                }

                // Holds the matched window, or zero when the walk ran off the end.
                return windowTemp;
            }

            // No foreground window means no target.
            return IntPtr.Zero;
        }

        private void btnCloseWindow_Click(object sender, RoutedEventArgs e) {
            IntPtr curWindHandle = GetCurrentlyDisplayedWindow();
            if (curWindHandle != IntPtr.Zero) {
                // Asks the target to close as if from its system menu, so the window can still
                // refuse.
                NativeMethods.SendMessage(curWindHandle, WM_SYSCOMMAND, SC_CLOSE, 0);
            }
        }
    }
}
