/*
 * Event arguments holding one NativeAppProxy, which is set after construction through App.
 */
using branolix.m.AppLoader;
using System;

namespace branolix.m.Applications
{
    public class AppWindowEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null until App is assigned.
        /// </summary>
        private NativeAppProxy _app;
        public AppWindowEventArgs()
            : base()
        {

        }

        public NativeAppProxy App
        {
            get { return _app; }
            set { _app = value; }
        }
    }
}
