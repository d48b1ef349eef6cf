// Stand-in for the outside DevComponents DotNetBar library: its tool bar and items over the
// WinForms ToolStrip, with only the members that branolix.Common.Gui's WysiwygEditor calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class Bar : ToolStrip, ISupportInitialize
    {
        public bool RoundCorners { get; set; }

        public bool Stretch { get; set; }

        public eDotNetBarStyle Style { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class BaseItem : ToolStripButton
    {
        /// <summary>Starts a new group of items; kept, not drawn.</summary>
        public bool BeginGroup { get; set; }
    }

    public class ButtonItem : BaseItem
    {
    }

    /// <summary>A button that lets the user pick a colour.</summary>
    public class ColorPickerDropDown : ButtonItem
    {
        public Color SelectedColor { get; set; }

        public event EventHandler SelectedColorChanged;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (ColorDialog dialog = new ColorDialog { Color = SelectedColor })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SelectedColor = dialog.Color;
                    if (SelectedColorChanged != null)
                        SelectedColorChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
