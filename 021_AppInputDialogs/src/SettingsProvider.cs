using branolix.m.Sdk;

namespace App.InputDialogs
{
    /// <summary>
    /// The program's settings, those of its AppInfo.xml; there is none without that file.
    /// </summary>
    public class SettingsProvider
    {
        public static SettingsProvider Instance
        {
            get { return App2.AppInfo == null ? null : new SettingsProvider(); }
        }

        public SettingsList Settings
        {
            get { return App2.AppInfo.Settings; }
        }
    }
}
