using System;

namespace branolix.m.Applications
{
    /// <summary>
    /// The current app's title (null when no app is current).
    /// </summary>
    public class AppTitleEventArgs : EventArgs
    {
        public string Title { get; set; }
    }
}
