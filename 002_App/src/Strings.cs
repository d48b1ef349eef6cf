namespace App
{
    /// <summary>
    /// The shell's setting keys (in its settings section) with their defaults, and its names.
    /// </summary>
    internal static class Strings
    {
        public const string ExternalMenu = "ExternalMenu";
        public const string WindowHooking = "WindowHooking";
        /// <summary>
        /// The user interface assembly, relative to the program's folder.
        /// </summary>
        public const string MediaUrl = "MediaUrl";
        public const string DefaultMediaUrl = @"UI\branolix.FrontFace.Default.dll";
        public const string AppTitle = "FrontFace";
        public const string ShellWindowTitle = "FrontFace";
    }

    /// <summary>
    /// Message types the shell delivers to the user interface's workers.
    /// </summary>
    internal static class CoreAppMessageTypes
    {
        public const string MessageReceived = "MessageReceived";
    }

    internal class ItemEventArgs : System.EventArgs
    {
    }

    internal class PageEventArgs : System.EventArgs
    {
    }
}
