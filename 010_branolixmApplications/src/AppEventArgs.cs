using branolix.m.AppLoader;
using System;

namespace branolix.m.Applications
{
    /// <summary>
    /// The app that became current (null when none is).
    /// </summary>
    public class AppEventArgs : EventArgs
    {
        public AppProxy App { get; set; }
    }
}
