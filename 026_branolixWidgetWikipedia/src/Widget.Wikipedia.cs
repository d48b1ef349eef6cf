/*
 * Tags the assembly with an AppType naming this widget and supplies its interface: a search
 * control that receives the widget so it can call OpenURL.
 */
using System.Windows.Controls;
using branolix.m.Sdk;

[assembly: AppType("WikipediaWidget")]

namespace branolix.Widget.Wikipedia
{
    public class WikipediaWidget : branolix.m.Sdk.Widget
    {
        #region Fields (1)

        private UserControl2 _userControl2;

        #endregion Fields

        #region Constructors (1)

        public WikipediaWidget() { }

        #endregion Constructors

        #region Methods (1)

        // Public Methods (1) 

        public override System.Windows.FrameworkElement GetUserInterface()
        {
            // Created on first call only, so later calls return the same control and keep its
            // typed text.
            if(_userControl2 == null)
                _userControl2 = new UserControl2(this);

            return _userControl2;
        }

        #endregion Methods
    }
}
