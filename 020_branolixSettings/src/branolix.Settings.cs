/*
 * A WPF panel for a settings application: a selection change in the application list regroups the
 * settings list by Group and filters it by the application's include flags. A file-path setting
 * gets a browse button that writes the chosen file back to that setting. Restoring defaults asks
 * for confirmation, then sends two task messages through the application.
 */
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using branolix.m.Applications;
using branolix.m.Messages;
using branolix.m.Sdk;
using branolix.m.Gui;
using branolix.m.Gui.Controls;
using branolix.Localization.Wpf;
using Microsoft.Win32;

namespace branolix.Settings
{
	/// <summary>
	/// Interaction logic for SettingsDialog
	/// </summary>
	public partial class SettingsDialog : UserControl
  {
    /// <summary>
    /// Set once in the constructor; it supplies the include flags read by the list filter, the
    /// warning dialog and message sending.
    /// </summary>
    private SettingsApplication m_app;

	#region Constructors

    public SettingsDialog(SettingsApplication app)
    {
      InitializeComponent();

      m_app = app;
    }

    #endregion

    #region Properties
    public static readonly DependencyProperty TexturesDirProperty = DependencyProperty.Register("TexturesDir", typeof(string), typeof(SettingsDialog), new UIPropertyMetadata(string.Empty));

    public string TexturesDir
    {
      get { return (string)GetValue(TexturesDirProperty); }
      set { SetValue(TexturesDirProperty, value); }
    }
    #endregion

    #region Private Methods

    void listBoxApplications_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Requires settingsList.ItemsSource to have a ListCollectionView as its default view, or the
      // cast throws.
      var view = (ListCollectionView)CollectionViewSource.GetDefaultView(settingsList.ItemsSource);

      // Clearing first keeps repeated selection changes from stacking duplicate Group
      // group levels.
      view.GroupDescriptions.Clear();
      view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
      // Filter precedence: IncludeAll shows every setting, otherwise IncludeShared hides only
      // Internal scope, otherwise only User settings remain.
      view.Filter = delegate(object obj)
      {
        if (m_app.IncludeAll)
        {
          return true;
        }
        else if (m_app.IncludeShared)
        {
          return (obj as Setting).Scope != SettingScope.Internal;
        }
        else
        {
          return (obj as Setting).Scope == SettingScope.User;
        }
      };
    }

    private void btnSelectFile_Click(object sender, RoutedEventArgs e)
    {      
      var dlg = new OpenFileDialog();
      // The clicked button's DataContext is the setting row it belongs to.
      var setting = (sender as Button).DataContext as Setting;
      var fp = setting.ConvertedValue as FilePath;

      // A null FilePath or an invalid path throws here; the catch lets the dialog open at its
      // default folder instead.
      try
      {
        dlg.InitialDirectory = System.IO.Path.GetDirectoryName(fp.Path);
      }
      catch
      {
      }

      var result = dlg.ShowDialog();
      // ShowDialog returns a nullable bool; only an explicit true stores the file, so cancelling
      // leaves the setting unchanged.
      if (result.HasValue && result.Value)
      {       
        // Save new value
        setting.SetValue(new FilePath() { Path = dlg.FileName });
      }
    }

    private void btnRestoreDefaultSettings_Click(object sender, RoutedEventArgs e)
    {
      // The prompt and caption come from the GuiStrings resources in this control's assembly.
      var rm = new ResourceManager("branolix.m.Gui.Resources.GuiStrings", this.GetType().Assembly);
      var headerText = new TextBlock();
      headerText.Text = rm.GetString("settings_options_restore");
      headerText.Foreground = System.Windows.Media.Brushes.WhiteSmoke;
      var result = m_app.ShowDialog(rm.GetString("warning"), headerText, DialogButtons.OkCancel);
      if (result == DialogResult.Ok)
      {
        // Both messages go out only after Ok, and "STRT" is sent before "shutdown".
        m_app.SendMessage("STRT", "task.execute.app.settings", "", null, false, null);
        m_app.SendMessage("shutdown", "task.execute.app.settings", "", null, true, null);
      }
    }

    #endregion
  }
}
