using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace branolix.m.Gui.Controls
{
    /// <summary>
    /// An item in a Rating control.
    /// </summary>
    [ContentProperty("Content")]
    public class RatingItem : ComboBoxItem
    {
        #region Constructors
        /// <summary>
        /// Initializes the RatingItem type.
        /// </summary>
        static RatingItem()
        {
            // Without this override the item would keep the ComboBoxItem default style; this makes
            // WPF look up a style keyed by the RatingItem type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RatingItem), new FrameworkPropertyMetadata(typeof(RatingItem)));
        }

        /// <summary>
        /// Creates a new instance of the RatingItem class.
        /// </summary>
        public RatingItem()
        {
        }
        #endregion Constructors

        #region Events
        /// <summary>
        /// OnMouseEnter Event
        /// </summary>
        /// <param name="e">event parameters.</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Marking the event handled stops it bubbling to ancestors once the parent Rating has
            // been told.
            e.Handled = true;
            // Only an item whose logical parent is a Rating notifies it; any other item just runs
            // the base handler.
            Rating parent = Parent as Rating;
            if (parent != null)
            {
                parent.RatingItemMouseEnter(this);
            }

            base.OnMouseEnter(e);
        }

        /// <summary>
        /// OnMouseLeftButtonDown Event
        /// </summary>
        /// <param name="e">event parameters.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Rating parent = Parent as Rating;
            if (parent != null)
            {
                parent.RatingItemMouseLeftButtonDown(this);
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// OnMouseDoubleClick Event
        /// </summary>
        /// <param name="e">event parameters.</param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            e.Handled = true;
            Rating parent = Parent as Rating;
            if (parent != null)
            {
                parent.RatingItemMouseDoubleClick(this);
            }

            base.OnMouseDoubleClick(e);
        }
      
        /// <summary>
        /// OnKeyDown Event
        /// </summary>
        /// <param name="e">event parameters.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Any modifier, such as Ctrl+Enter or Shift+Space, leaves the key ignored and
            // unhandled.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                bool numMode = e.Key == Key.Space || e.Key == Key.Enter;
                bool clearMode = e.Key == Key.Escape;
                // Other keys stay unhandled so they can still reach the base handler and
                // ancestors.
                e.Handled = numMode || clearMode;

                if (e.IsDown)
                {
                    Rating parent = Parent as Rating;
                    if (parent != null)
                    {
                        // Space and Enter reuse the click path and Escape reuses the double-click
                        // path, so keyboard and mouse behave identically.
                        if (numMode)
                        {
                            parent.RatingItemMouseLeftButtonDown(this);
                        }
                        else if (clearMode)
                        {
                            parent.RatingItemMouseDoubleClick(this);
                        }
                    }
                }
            }

            base.OnKeyDown(e);
        }
        #endregion Events

        #region Methods
        /// <summary>
        /// Sets the highlighted state of the item.
        /// </summary>
        /// <param name="value">true to highlight the item.</param>
        internal void SetHighlighted(bool value)
        {
            // This is internal so the parent Rating can drive the highlight, which ComboBoxItem
            // does not let outside code set.
            IsHighlighted = value;
        }
        #endregion Methods
    }
}
