using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;

namespace branolix.m.Gui.Transitionals.Transitions
{
    /// <summary>
    /// Interaction logic for CheckerboardTransition.xaml
    /// </summary>
    [ComVisible(false)]
    public partial class CheckerboardTransitionFrameworkElement : FrameworkElement
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="CheckerboardTransitionFrameworkElement" /> class.
        /// </summary>
        public CheckerboardTransitionFrameworkElement()
        {
            // Loads the markup from CheckerboardTransition.xaml into this instance; skipping it
            // leaves anything declared there unapplied.
            this.InitializeComponent();
        }
    }
}
