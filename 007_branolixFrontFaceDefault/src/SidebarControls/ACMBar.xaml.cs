/*
 * Sidebar command bar for the running app. The constructor gives four buttons shortcut descriptors
 * and, if the current app has a shortcut list, refreshes it and binds it to the list box. A scroll
 * handler keeps the list box's repeat buttons and gradient stops in line with the scroll position.
 * Shortcut clicks run the shortcut against a native app's window handle and then close the bar,
 * while the close button asks the front end to close the current app.
 */
using branolix.m.AppLoader;
using branolix.m.Common;
using branolix.m.Messages;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace branolix.FrontFace.Default.SidebarControls
{
  /// <summary>
  /// Interaction logic for ACMBar.xaml
  /// </summary>
  public partial class ACMBar : UserControl
  {
    /// <summary>
    /// Host interface, used by every handler to reach Main and to close the bar.
    /// </summary>
    private MainUserInterface m_mainUserInterface;


    public ACMBar(MainUserInterface mainUserInterface)
    {
      InitializeComponent();
      m_mainUserInterface = mainUserInterface;

      // Descriptions are looked up in this assembly's resources, but Title and
      // SettingComTypeFullName below are stored as literal key names.
      System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("branolix.FrontFace.Default.Wpf.Properties.Resources", GetType().Assembly);

      CloseAppButton.DataContext = new ACMShortcut() { Key = "showHelp", Description = resourceManager.GetString("showHelpPageDescription") };
      ShortcutButtonOne.DataContext = new ACMShortcut() { Key = "showMenu", Description = resourceManager.GetString("showMenuPageDescription"), SettingComTypeFullName = "showMenuPageSpecialSettings", Title = "showMenuPageTitle" };
      ShortcutButtonTwo.DataContext = new ACMShortcut() { Key = "showApps", Description = resourceManager.GetString("showAppPageDescription"), SettingComTypeFullName = "showMenuPageSpecialSettings", Title = "showAppPageTitle" };
      ShortcutButtonThree.DataContext = new ACMShortcut() { Key = "showShortcuts", Description = resourceManager.GetString("showShortcutPageDescription"), SettingComTypeFullName = "showMenuPageSpecialSettings", Title = "showShortcutPageTitle" };

      // The list is refreshed before binding; with no list, the list box keeps its default
      // DataContext.
      if (m_mainUserInterface.Main.CurrentAppShortcuts != null)
      {
        m_mainUserInterface.Main.CurrentAppShortcuts.Refresh();
        ShortcutsListBox.DataContext = m_mainUserInterface.Main.CurrentAppShortcuts;
      }
    }

    public void ShowCloseButton(bool show)
    {
      // Collapsed also frees the button's layout space, unlike Hidden.
      if (show)
        CloseAppButton.Visibility = Visibility.Visible;
      else
        CloseAppButton.Visibility = Visibility.Collapsed;
    }

    private void scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // ScrollChanged bubbles, so only events whose original source is a ScrollViewer are handled.
      ScrollViewer scrollviewer = e.OriginalSource as ScrollViewer;
      if (scrollviewer != null)
      {
        RepeatButton decreaseRepeatButton = ShortcutsListBox.Template.FindName("DecreaseRepeatButton", ShortcutsListBox) as RepeatButton;
        if (decreaseRepeatButton != null)
          decreaseRepeatButton.IsEnabled = (scrollviewer.VerticalOffset > 0 && scrollviewer.ScrollableHeight > 0);
        RepeatButton increaseRepeatButton = ShortcutsListBox.Template.FindName("IncreaseRepeatButton", ShortcutsListBox) as RepeatButton;
        // Up is enabled once scrolled below the top. Down stays enabled until the viewport's
        // bottom reaches the extent: extent 500, viewport 200, offset 300 gives 500 < 500, so it
        // is disabled.
        if (increaseRepeatButton != null)
          increaseRepeatButton.IsEnabled = (scrollviewer.ScrollableHeight > 0 && scrollviewer.VerticalOffset + scrollviewer.ViewportHeight < scrollviewer.ExtentHeight);

        if (decreaseRepeatButton != null && increaseRepeatButton != null)
        {
          // Both arrows show or hide together, and only if either can scroll.
          if (decreaseRepeatButton.IsEnabled || increaseRepeatButton.IsEnabled)
            decreaseRepeatButton.Visibility = increaseRepeatButton.Visibility = System.Windows.Visibility.Visible;
          else
            decreaseRepeatButton.Visibility = increaseRepeatButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        GradientStop gstmax = ShortcutsListBox.Template.FindName("gstMax", ShortcutsListBox) as GradientStop;
        GradientStop gstmin = ShortcutsListBox.Template.FindName("gstMin", ShortcutsListBox) as GradientStop;
        // With a list height of 400, gstMax moves to 100/400 = 0.25 and gstMin to 0.75, so each
        // stop sits 100 units in from its edge. Otherwise the stops sit at 0.001 and 0.999, near
        // the ends.
        if (scrollviewer.ExtentHeight > scrollviewer.ActualHeight && gstmax != null && gstmin != null)
        {
          if (decreaseRepeatButton.IsEnabled)
            gstmax.Offset = 100f / ShortcutsListBox.ActualHeight;
          else
            gstmax.Offset = 0.001;

          if (increaseRepeatButton.IsEnabled)
            gstmin.Offset = 1f-100f / ShortcutsListBox.ActualHeight;
          else
            gstmin.Offset = 0.999;
        }
        else
        {
          gstmax.Offset = 0.001;
          gstmin.Offset = 0.999;
        }
      }
    }

    private void btnShortcut_Click(object sender, RoutedEventArgs e)
    {
      // Clicks from anything but a Button are ignored.
      if (!(sender is System.Windows.Controls.Button))
        return;

      ACMShortcut shortcut = (sender as System.Windows.Controls.Button).DataContext as ACMShortcut;
      AppProxy currentApp = m_mainUserInterface.Main.CurrentApp;
      // Shortcuts run only for a NativeAppProxy, but the bar closes in every case.
      if(shortcut != null)
      {
        if (currentApp is NativeAppProxy)
          shortcut.ExecuteShortcut((currentApp as NativeAppProxy).WindowHandle);
      }
      m_mainUserInterface.closeApplicationCommandBarUI();
    }

    private void listBoxShortcuts_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Swallows every key press, so the keyboard cannot change the list box.
      e.Handled = true;
    }

    private void btnCloseApp_Click(object sender, RoutedEventArgs e)
    {
      if (m_mainUserInterface.Main.CurrentApp != null)
      {
        // The CloseApp message carries the app's ID and the app itself. The early return leaves
        // the bar open.
        m_mainUserInterface.Main.SendMessage(MessageTypes.CloseApp, Receivers.FrontFace, m_mainUserInterface.Main.CurrentApp.ApplicationID, m_mainUserInterface.Main.CurrentApp);
          return;

      }
      // Reached only when there is no current app.
      m_mainUserInterface.ShowMessage("errorUnableToCloseApp", null, branolix.m.Gui.Controls.DialogButtons.Ok, string.Empty);
      m_mainUserInterface.closeApplicationCommandBarUI();
    }
  }
}
