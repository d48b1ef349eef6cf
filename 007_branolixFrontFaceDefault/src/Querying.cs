using branolix.m.Messages;

namespace branolix.FrontFace.Default
{
    /// <summary>
    /// What the sidebar's quick settings read: the keys of their settings (in the user interface's
    /// user settings), the resources of their texts, the touch keyboard they start (below the
    /// program files folder of 64-bit or 32-bit Windows) and the receiver of their run requests.
    /// </summary>
    internal static class Querying
    {
        public const string Querys_BatteryStringTable = "branolix.FrontFace.Default.Properties.Resources";
        public const string Querys_StringTable = "branolix.FrontFace.Default.Properties.Resources";
        public const string Query_Disclosure_Disabled_Attribute = "Disclosure.Disabled";
        public const string Query_DisclosureOpenKeyboard_Disabled_Attribute = "DisclosureOpenKeyboard.Disabled";
        public const string Query_DeploymentMode = "DeploymentMode";
        public const string Query_DisclosePassword_Disabled_Attribute = "DisclosePassword.Disabled";
        public const string Query_DisclosePassword_Value_Attribute = "DisclosePassword.Value";
        public const string Query_DeploymentModeSwitch_AutoStart_Disabled_Attribute = "DeploymentModeSwitch.AutoStart.Disabled";
        public const string Query_KeyboardPath_x64_Value_Attribute = "%ProgramW6432%";
        public const string Query_KeyboardPath_Value_Attribute = "%ProgramFiles%";
        public const string Query_KeyboardPath_Default_Value_Attribute = @"Common Files\microsoft shared\ink\TabTip.exe";
        public const string Qinterface = Receivers.FrontFace;
    }

    /// <summary>
    /// Keys of the quick settings' texts in those resources.
    /// </summary>
    internal static class DefResource
    {
        public const string Battery_Remaining = "Battery_Remaining";
        public const string Battery_Percent = "Battery_Percent";
        public const string Disclosure_Password_Description = "Disclosure_Password_Description";
    }
}
