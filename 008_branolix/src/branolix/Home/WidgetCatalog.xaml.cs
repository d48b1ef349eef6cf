using System.Windows.Controls;

namespace branolix.Home
{
    /// <summary>
    /// The list of installed widgets (its DataContext) from which the user picks one to add.
    /// </summary>
    public partial class WidgetCatalog : UserControl
    {
        public WidgetCatalog()
        {
            InitializeComponent();
        }
    }
}
