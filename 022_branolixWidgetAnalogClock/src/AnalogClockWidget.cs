[assembly: branolix.m.Sdk.AppType("AnalogClockWidget")]

namespace branolix.Widget.AnalogClock {
    using System.Windows.Controls;
    using System.Windows;
    using branolix.m.Sdk;
    
    
    /// <summary>
    /// Widget hosted by the dashboard whose view is the clock user control.
    /// </summary>
    public class AnalogClockWidget : Widget {
        
        private UserControl1 userControl;

        public AnalogClockWidget() {
        }
        
        /// <summary>
        /// Returns the User Interface of the widget, in this case the clock user control
        /// </summary>
        /// <returns>User Interface</returns>
        public override FrameworkElement GetUserInterface() {
            // The control is created lazily and kept, so every call returns the same instance to
            // the host.
            if ((this.userControl == null)) {
                this.userControl = new UserControl1();
            }
            return this.userControl;
        }
    }
}
