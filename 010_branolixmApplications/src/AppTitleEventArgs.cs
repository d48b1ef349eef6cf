using branolix.m.AppLoader;
using System;

namespace branolix.m.Applications
{
    /// <summary>
    /// The current app and its title (null when no app is current).
    /// </summary>
    public class AppTitleEventArgs : EventArgs
    {
        public AppProxy App { get; set; }

        public string Title { get; set; }
    }
}
