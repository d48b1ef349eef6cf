/*
 * WPF control that loads its XAML layout and keeps a reference to the widget it was constructed
 * with.
 */
using System.Windows;
using System.Windows.Controls;
using branolix.m.Sdk;

namespace branolix.Widget.Calendar
{
    public partial class CalendarUserControl : UserControl
    {
        private branolix.m.Sdk.Widget _widget;

        public CalendarUserControl(branolix.m.Sdk.Widget widget)
        {
            InitializeComponent();

            _widget = widget;
        }
    }
}
