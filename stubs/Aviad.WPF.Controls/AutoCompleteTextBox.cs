// Stand-in for Aviad.WPF.Controls.AutoCompleteTextBox, a third-party WPF control that no package
// registry serves (024's location picker): a TextBox that offers the items of ItemsSource in a
// drop-down list while the user types; picking one makes it the Value and shows it as the text.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Aviad.WPF.Controls
{
    public class AutoCompleteTextBox : TextBox
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteTextBox),
            new PropertyMetadata(null, (d, e) => ((AutoCompleteTextBox)d).list.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(AutoCompleteTextBox),
            new PropertyMetadata(null, (d, e) => ((AutoCompleteTextBox)d).list.ItemTemplateSelector = (DataTemplateSelector)e.NewValue));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(AutoCompleteTextBox),
            new PropertyMetadata(null, (d, e) => ((AutoCompleteTextBox)d).Show(e.NewValue)));

        private readonly ListBox list = new ListBox();
        private readonly Popup popup = new Popup();
        private bool showing;

        public AutoCompleteTextBox()
        {
            // In the box's logical tree, so that the list finds the resources of the box's owners.
            AddLogicalChild(popup);
            popup.Child = list;
            popup.PlacementTarget = this;
            popup.StaysOpen = false;
            list.SelectionChanged += (s, e) =>
            {
                if (list.SelectedItem != null)
                    Value = list.SelectedItem;
            };
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            popup.IsOpen = !showing && IsKeyboardFocusWithin;
        }

        private void Show(object value)
        {
            showing = true;
            Text = value == null ? string.Empty : value.ToString();
            showing = false;
            popup.IsOpen = false;
        }
    }
}
