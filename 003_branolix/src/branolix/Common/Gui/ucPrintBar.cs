using System.Windows.Forms;

namespace branolix.Common.Gui
{
    /// <summary>
    /// The print bar, whose toolbox bitmap ucFormManagement shares; no print bar ships with this
    /// library.
    /// </summary>
    public class ucPrintBar : UserControl
    {
    }
}
