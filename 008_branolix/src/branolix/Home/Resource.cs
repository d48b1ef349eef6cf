namespace branolix.Home
{
    /// <summary>
    /// The Home app's setting keys and the theme's resource keys it asks for. A layout entry is
    /// "column,row,ID" with an optional ",instance": the separator must be one character, as it is
    /// used both to split an entry and to find the instance in its ID.
    /// </summary>
    internal static class Resource
    {
        public const string SettingsKey_ShowHelpInfo = "ShowHelpInfo";
        public const string SettingsKey_WidgetLayout = "WidgetLayout";
        public const string SettingsSeparator = ",";
        public const string StyleKey_iEditWidgets = "iEditWidgets";
        public const string StyleKey_iNavigationClose = "iNavigationClose";
        public const string StyleKey_iSave = "iSave";
        public const string ThemeBrushKey_ApplicationBackground = "ApplicationBackground";
    }
}
