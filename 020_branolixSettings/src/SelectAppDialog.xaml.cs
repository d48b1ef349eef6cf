/*
 * Dialog code-behind; the constructor only loads the XAML-defined content via InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using branolix.m.Applications;

namespace branolix.Settings
{
    public partial class SelectAppDialog
    {
        public SelectAppDialog()
        {
            this.InitializeComponent();
        }
    }
}
