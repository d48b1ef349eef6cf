#region Using

using System.Windows;
using System.Windows.Controls;
using branolix.m.Sdk;
using System.Web;
using branolix.m.Common;

#endregion

[assembly: AppType("WebSearchWidget")]

namespace branolix.Widget.WebSearch
{
    /// <summary>
    /// The actual Widget used to show the UserInterface
    /// </summary>
    public class WebSearchWidget : m.Sdk.Widget
    {
        /// <summary>
        /// Private instance of the UserInterface element
        /// </summary>
        private WidgetUserControl _usercontrol;

        /// <summary>
        /// Default Ctor creates an instance of the Widget
        /// </summary>
        public WebSearchWidget()
        {
            
        }
        
        /// <summary>
        /// Overrides the GetUserInterface Method to return a UserInterface UIElement
        /// </summary>
        /// <returns>WidgetUserControl as UIElement</returns>
        public override FrameworkElement GetUserInterface()
        {
            // Creates the control on the first call only, so every later call returns the same
            // instance and the selection and typed term survive.
            if (this._usercontrol == null)
            {
                this._usercontrol = new WidgetUserControl(this);
            }
            // Callers get one shared control per widget, never a fresh one.
            return this._usercontrol;
        }
    }
}
