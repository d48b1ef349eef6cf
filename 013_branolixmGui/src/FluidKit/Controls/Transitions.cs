// Stands in for the transitions of FluidKit (an outside WPF library on no package registry),
// which this assembly bundled under branolix.m.Gui.FluidKit.Controls: a presenter that shows one
// of its children and a slide from one child to another. Only what the callers use.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace branolix.m.Gui.FluidKit.Controls
{
    public enum Direction
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }

    /// <summary>
    /// Animates the change from one child of a TransitionPresenter to another.
    /// </summary>
    public abstract class Transition
    {
        public Duration Duration { get; set; } = new Duration(TimeSpan.FromMilliseconds(400));

        /// <summary>
        /// Runs the animation; completed hides the previous element.
        /// </summary>
        public abstract void Begin(TransitionPresenter presenter, UIElement from, UIElement to, Action completed);
    }

    /// <summary>
    /// Pushes the previous element out and the next one in along Direction.
    /// </summary>
    public class SlideTransition : Transition
    {
        public Direction Direction { get; set; }

        public override void Begin(TransitionPresenter presenter, UIElement from, UIElement to, Action completed)
        {
            bool horizontal = Direction == Direction.LeftToRight || Direction == Direction.RightToLeft;
            double size = horizontal ? presenter.ActualWidth : presenter.ActualHeight;
            double sign = Direction == Direction.LeftToRight || Direction == Direction.TopToBottom ? 1 : -1;
            DependencyProperty offset = horizontal ? TranslateTransform.XProperty : TranslateTransform.YProperty;

            var fromTransform = new TranslateTransform();
            var toTransform = new TranslateTransform();
            from.RenderTransform = fromTransform;
            to.RenderTransform = toTransform;

            var toAnimation = new DoubleAnimation(-sign * size, 0, Duration);
            toAnimation.Completed += (s, e) => completed();
            fromTransform.BeginAnimation(offset, new DoubleAnimation(0, sign * size, Duration));
            toTransform.BeginAnimation(offset, toAnimation);
        }
    }

    /// <summary>
    /// Holds several elements and shows one at a time, the last one at first.
    /// </summary>
    public class TransitionPresenter : Grid
    {
        public Transition Transition { get; set; }

        public TransitionPresenter()
        {
            ClipToBounds = true;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            UIElement last = Children.Cast<UIElement>().LastOrDefault();
            foreach (UIElement child in Children)
                child.Visibility = child == last ? Visibility.Visible : Visibility.Collapsed;
        }

        public void ApplyTransition(UIElement from, UIElement to)
        {
            to.Visibility = Visibility.Visible;
            if (Transition != null)
                Transition.Begin(this, from, to, () => from.Visibility = Visibility.Collapsed);
            else
                from.Visibility = Visibility.Collapsed;
        }
    }
}
