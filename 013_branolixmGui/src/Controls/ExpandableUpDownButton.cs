/*
 * A WPF toggle button whose template supplies a main part and up and down repeat buttons. Each
 * part's clicks are turned into this control's own Click, UpClick and DownClick events, and the
 * main part also flips IsChecked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace branolix.m.Gui.Controls
{
    public class ExpandableUpDownButton : ToggleButton
    {
        /// <summary>
        /// Direct routing means only handlers attached to this control receive it, with no bubbling
        /// to ancestors.
        /// </summary>
        public static readonly RoutedEvent UpClickEvent =
            EventManager.RegisterRoutedEvent("UpClick", RoutingStrategy.Direct, typeof(RoutedEventHandler),
                                             typeof(ExpandableUpDownButton));

        public static readonly RoutedEvent DownClickEvent =
            EventManager.RegisterRoutedEvent("DownClick", RoutingStrategy.Direct, typeof(RoutedEventHandler),
                                             typeof(ExpandableUpDownButton));

        static ExpandableUpDownButton()
        {
            // Points the default style key at this type so a theme style can supply the template
            // holding the PART_ children.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpandableUpDownButton),
                                                     new FrameworkPropertyMetadata(typeof(ExpandableUpDownButton)));
        }

        public ExpandableUpDownButton()
        {
        }

        public event RoutedEventHandler UpClick
        {
            add { AddHandler(UpClickEvent, value); }
            remove { RemoveHandler(UpClickEvent, value); }
        }

        public event RoutedEventHandler DownClick
        {
            add { AddHandler(DownClickEvent, value); }
            remove { RemoveHandler(DownClickEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Any part the template omits is skipped, so that event just never fires.
            var button = GetTemplateChild("PART_Button") as ToggleButton;
            if (button != null)
            {
                button.Click += (s, e) =>
                {
                    // IsChecked is a nullable bool: true becomes false and false becomes true, but
                    // null stays null.
                    IsChecked = !IsChecked;
                    RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                };
            }

            var upButton = GetTemplateChild("PART_UpButton") as RepeatButton;
            if (upButton != null)
            {
                // A RepeatButton keeps firing Click while held, so UpClick repeats too.
                upButton.Click += (s, e) => RaiseEvent(new RoutedEventArgs(UpClickEvent));
            }

            var downButton = GetTemplateChild("PART_DownButton") as RepeatButton;
            if (downButton != null)
            {
                downButton.Click += (s, e) => RaiseEvent(new RoutedEventArgs(DownClickEvent));
            }
        }
    }
}
