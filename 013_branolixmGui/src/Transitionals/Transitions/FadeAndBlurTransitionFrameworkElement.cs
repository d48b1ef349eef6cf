/*
 * A FrameworkElement subclass, hidden from COM, whose only setup is the InitializeComponent call
 * in its constructor.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace branolix.m.Gui.Transitionals.Transitions
{
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for FadeAndBlurTransition.xaml
    /// </summary>
    [ComVisible(false)]
    public partial class FadeAndBlurTransitionFrameworkElement : FrameworkElement
    {
        public FadeAndBlurTransitionFrameworkElement()
        {
            // Runs during construction, so the element's content is in place before any caller
            // receives the instance.
            this.InitializeComponent();
        }
    }
}
