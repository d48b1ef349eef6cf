using System.Windows;

namespace branolix.m.Gui.Transitionals
{
    /// <summary>
    /// Base of the transitions a host can play when it changes its content.
    /// </summary>
    public abstract class Transition : DependencyObject
    {
    }
}
