/*
 * Weather settings view that publishes its cachebox control through a static field, overwritten by
 * each newly constructed instance.
 */
using System.Windows;
using System.Windows.Controls;
using Aviad.WPF.Controls;


namespace branolix.Widget.Weather
{
    public partial class Settings : UserControl
    {
        public static AutoCompleteTextBox AutoCompleteBox;

        private Widget _Widget;
        #region Constructor

        public Settings(Widget widget)
        {
            InitializeComponent();

            AutoCompleteBox = this.cachebox;


            this._Widget = widget;
        }
        #endregion

    }
}
