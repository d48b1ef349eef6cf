namespace branolix.m.Sdk
{
    /// <summary>
    /// Represents the types of (M)App
    /// </summary>
    public enum AppType
    {
        /// <summary>
        /// .NET Framework 4.0 SDK based App
        /// </summary>
        NETSDK,
        /// <summary>
        /// Win32 / C++ based App
        /// </summary>
        Win32,
        /// <summary>
        /// Silverlight based App
        /// </summary>
        Silverlight,
        /// <summary>
        /// XNA based App (using WPF host)
        /// </summary>
        XNA,
        /// <summary>
        /// Web based App
        /// </summary>
        Web,
    }

    /// <summary>
    /// Contains predefined SenderTypes
    /// </summary>
    public static class SenderType
    {
        /// <summary>
        /// Represents he SenderType "App"
        /// </summary>
        public const string App = "App";

        /// <summary>
        /// Represents he SenderType "Widget"
        /// </summary>
        public const string Widget = "Widget";
    }

    /// <summary>
    /// Contains predefined SystemMessages
    /// </summary>
    public static class SystemMessage
    {
        /// <summary>
        /// Represents the constant "AppInterCom"
        /// </summary>
        public const string AppInterCom = "AppInterCom";

        /// <summary>
        /// Represents the constant "WidgetInterCom"
        /// </summary>
        public const string WidgetInterCom = "WidgetInterCom";

        /// <summary>
        /// Represents the constant "Common"
        /// </summary>
        public const string Common = "Common";

        /// <summary>
        /// Represents the constant "ReturnMessage"
        /// </summary>
        public const string ReturnMessage = "ReturnMessage";

        /// <summary>
        /// Represents the constant "UserNotification"
        /// </summary>
        public const string UserNotification = "UserNotification";

        /// <summary>
        /// Represents the constant "ExceptionMessage"
        /// </summary>
        public const string ExceptionMessage = "ExceptionMessage";

        /// <summary>
        /// Represents the constant "UpdateWidget"
        /// </summary>
        public const string UpdateWidget = "UpdateWidget";

        /// <summary>
        /// Represents the constant "WidgetNeedsUpdate"
        /// </summary>
        public const string WidgetNeedsUpdate = "WidgetNeedsUpdate";

        /// <summary>
        /// Represents the constant "CloseApp"
        /// </summary>
        public const string CloseApp = "CloseApp";

        /// <summary>
        /// Represents the constant "HideApp"
        /// </summary>
        public const string HideApp = "HideApp";

        /// <summary>
        /// Represents the constant "ShowApp"
        /// </summary>
        public const string ShowApp = "ShowApp";

        /// <summary>
        /// Represents the constant "RunApp"
        /// </summary>
        public const string RunApp = "RunApp";

        /// <summary>
        /// Represents the constant "GetAppRepository"
        /// </summary>
        public const string GetAppRepository = "GetAppRepository";

        /// <summary>
        /// Represents the constant "GetAllRunningApps"
        /// </summary>
        public const string GetAllRunningApps = "GetAllRunningApps";

        /// <summary>
        /// Represents the constant "OpenURL"
        /// </summary>
        public const string OpenURL = "OpenURL";
    }
}
