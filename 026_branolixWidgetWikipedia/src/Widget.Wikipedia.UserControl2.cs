/*
 * Provides a search box that, when Return is released, turns its text into a German Wikipedia
 * article address and hands it to the owning widget to open.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace branolix.Widget.Wikipedia
{
    public partial class UserControl2 : UserControl
    {
        #region Fields (1)

        private WikipediaWidget _parent;

        #endregion Fields

        #region Constructors (1)

        public UserControl2(WikipediaWidget widget)
        {
            InitializeComponent();
            _parent = widget;
        }

        #endregion Constructors

        #region Methods (1)

        // Private Methods (1) 

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Text is percent-encoded, so "Berlin Mitte" becomes wiki/Berlin%20Mitte.
            if (e.Key == Key.Return)
                _parent.OpenURL(string.Format("http://de.wikipedia.org/wiki/{0}", Uri.EscapeDataString(SearchBox.Text ?? string.Empty)));
        }
        #endregion Methods
    }
}
