namespace branolix.m.Log
{
    /// <summary>
    /// The lines the shell logs while it starts and loads its user interface; {0} is the user
    /// interface's path or ID.
    /// </summary>
    public static class LogMessages
    {
        public const string Initializing = "Initializing the main window";
        public const string MessageReceiverOk = "Message service ready";
        public const string MessageHandlerOk = "Message handlers registered";
        public const string NotificationCenterOk = "Notifications loaded";
        public const string ConfigurationSettingsOk = "Settings read";
        public const string UILoaderInitialized = "User interface loader ready";
        public const string UILoaderOk = "App host ready";
        public const string AppServiceInitialized = "App service ready";
        public const string LicenseManagerInitialized = "Licence manager ready";
        public const string WidgetServiceInitialized = "Widget service ready";
        public const string LoadingUserInterface = "Loading the user interface {0}";
        public const string UserInterfaceLoaded = "User interface {0} loaded";
        public const string UserInterfaceNotLoaded = "The user interface could not be loaded";
        public const string AttachingUserInterface = "Attaching the user interface";
        public const string UserInterfaceAttached = "User interface {0} attached";
    }
}
