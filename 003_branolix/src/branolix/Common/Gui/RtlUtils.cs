using System.Globalization;
using System.Windows.Forms;

namespace branolix.Common.Gui
{
    /// <summary>
    /// Lays controls out right to left when the user interface language is written that way.
    /// </summary>
    public static class RtlUtils
    {
        /// <summary>
        /// For a right-to-left UI culture, turns on RightToLeft and, on a form, the mirrored layout;
        /// otherwise does nothing.
        /// </summary>
        public static void MirrorControl(Control control)
        {
            if (!CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                return;
            control.RightToLeft = RightToLeft.Yes;
            Form form = control as Form;
            if (form != null)
                form.RightToLeftLayout = true;
        }
    }
}
