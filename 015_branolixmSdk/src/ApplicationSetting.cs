using System;

namespace branolix.m.Sdk {
  /// <summary>
  /// All fields start null until assigned.
  /// </summary>
  public class ApplicationSetting {
    private string appID;
    private SettingsList userSettings;
    private SettingsList defaultSettings;

    public ApplicationSetting() { }

    public string AppID { get => appID; set => appID = value; }
    public SettingsList UserSettings { get => userSettings; set => userSettings = value; }
    /// <summary>
    /// The setter is internal, so code outside this assembly can read the default settings but
    /// never replace them; only UserSettings is public to assign.
    /// </summary>
    public SettingsList DefaultSettings { get => defaultSettings; internal set => defaultSettings = value; }

    /// <summary>
    /// The settings of the app whose manifest (m.Application.xml) is in the folder, with the
    /// manifest's defaults applied to the settings store.
    /// </summary>
    public static ApplicationSetting GetApplicationSettingsFromXML(string folder) {
      AppInfo info = AppInfo.Load(System.IO.Path.Combine(folder, "m.Application.xml"));
      Settings.ApplySettings(info);
      return Settings.Applications[info.ApplicationId];
    }
  }

  public class SettingChangedEventArgs : EventArgs {
    private string appID;
    private string setting;

    public SettingChangedEventArgs() { }

    public SettingChangedEventArgs(string setting, object value) {
      this.setting = setting;
      Value = value;
    }

    public string AppID { get => appID; set => appID = value; }
    public string Setting { get => setting; set => setting = value; }
    public object Value { get; set; }
  }
}
