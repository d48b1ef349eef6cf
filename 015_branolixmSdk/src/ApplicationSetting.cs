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
  }

  public class SettingChangedEventArgs : EventArgs {
    private string appID;
    private string setting;

    public SettingChangedEventArgs() { }

    public string AppID { get => appID; set => appID = value; }
    public string Setting { get => setting; set => setting = value; }
  }
}
