using branolix.m.Sdk;

[assembly: AppType("CalendarWidget")]

namespace branolix.Widget.Calendar
{
    /// <summary>
    /// Host-facing plug-in class; the host starts it and asks it for its interface.
    /// </summary>
    public class CalendarWidget : branolix.m.Sdk.Widget
    {
        private CalendarUserControl _control = null;

        /// <summary>
        /// This constructor will be called when widget is started.
        /// </summary>
        public CalendarWidget()
        {
        }

        /// <summary>
        /// This method implements the user interface of a widget.
        /// </summary>
        /// <returns>User interface instance of type FrameWorkElement.</returns>
        public override System.Windows.FrameworkElement GetUserInterface()
        {
            // Built lazily on the first request and cached, so the host always gets the same
            // control instance and its calendar state survives later calls.
            if (_control == null)
            {
                _control = new CalendarUserControl(this);
            }
            return _control;
        }
    }
}
