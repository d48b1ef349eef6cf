using branolix.m.AppLoader;
using System;

namespace branolix.m.Applications
{
    /// <summary>
    /// The app that became current (null when none is), and its place among the opened apps
    /// (-1 for none).
    /// </summary>
    public class AppEventArgs : EventArgs
    {
        public AppProxy App { get; set; }

        public int AppIndex { get; set; }
    }
}
