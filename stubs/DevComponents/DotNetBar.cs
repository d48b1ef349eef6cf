// Stand-in for the outside DevComponents DotNetBar library (namespaces DevComponents.DotNetBar,
// .Controls, .Rendering, .Metro.ColorTables), which no package registry serves: its forms and
// controls as subclasses of the matching WinForms ones, with only the members that
// branolix.Common.Gui, the activation wizard (009) and the shell (002) call. Styles are kept but
// not drawn.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevComponents.DotNetBar.Metro.ColorTables;

namespace DevComponents.DotNetBar
{
    public enum eDotNetBarStyle { Office2007, StyleManagerControlled, OfficeMobile2014 }

    public enum eStyle
    {
        Office2007Blue, Office2007Silver, Office2007Black, Office2007VistaGlass, Office2010Blue,
        Office2010Silver, Office2010Black, Windows7Blue, VisualStudio2010Blue, Metro
    }

    public enum eButtonColor { Blue, BlueWithBackground, OrangeWithBackground, Magenta }

    public enum eProgressItemType { Standard, Marquee }

    public enum eCheckBoxStyle { CheckBox, RadioButton }

    public enum eCornerType { Square }

    public enum eStyleBorderType { None, Solid }

    public enum eStyleTextAlignment { Near, Center, Far }

    public enum eColorSchemePart { None, PanelText }

    /// <summary>The look of a control's part; kept, not drawn.</summary>
    public class ElementStyle
    {
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
        public Color BackColor { get; set; }
        public int BackColorGradientAngle { get; set; }
        public eStyleBorderType BorderBottom { get; set; }
        public Color BorderBottomColor { get; set; }
        public Color BorderColor { get; set; }
        public int BorderBottomWidth { get; set; }
        public int BorderLeftWidth { get; set; }
        public int BorderRightWidth { get; set; }
        public int BorderTopWidth { get; set; }
        public eStyleTextAlignment TextAlignment { get; set; }
        public eColorSchemePart TextColorSchemePart { get; set; }
    }

    /// <summary>
    /// Setting Style or the Metro colours restyles nothing in this stub, unlike DotNetBar, where it
    /// restyles the application's controls.
    /// </summary>
    public static class StyleManager
    {
        public static eStyle Style { get; set; }

        public static MetroColorGeneratorParameters MetroColorGeneratorParameters { get; set; }
    }

    /// <summary>
    /// A plain Form in this stub, with no Office-styled frame or caption drawn.
    /// </summary>
    public class Office2007Form : Form
    {
    }

    public delegate void MarkupLinkClickEventHandler(object sender, MarkupLinkClickEventArgs e);

    public class MarkupLinkClickEventArgs : EventArgs
    {
        public MarkupLinkClickEventArgs(string name, string href)
        {
            Name = name;
            HRef = href;
        }

        public string Name { get; private set; }

        public string HRef { get; private set; }
    }

    public class LabelX : Label
    {
        private StringAlignment textAlignment = StringAlignment.Near;
        private StringAlignment textLineAlignment = StringAlignment.Center;

        public LabelX()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackgroundStyle = new ElementStyle();
            TextAlign = ContentAlignment.MiddleLeft;
        }

        /// <summary>Raised on a click on a label whose text holds a link (&lt;a href="..."&gt;).</summary>
        public event MarkupLinkClickEventHandler MarkupLinkClick;

        public ElementStyle BackgroundStyle { get; private set; }

        public eDotNetBarStyle Style { get; set; }

        public bool WordWrap { get; set; }

        public StringAlignment TextAlignment
        {
            get { return textAlignment; }
            set { textAlignment = value; Align(); }
        }

        public StringAlignment TextLineAlignment
        {
            get { return textLineAlignment; }
            set { textLineAlignment = value; Align(); }
        }

        private void Align()
        {
            // ContentAlignment holds one bit per cell: four bits a row, top to bottom.
            TextAlign = (ContentAlignment)(1 << (4 * (int)textLineAlignment + (int)textAlignment));
        }

        /// <summary>
        /// Any click on the label raises MarkupLinkClick for the first link in the text, and the
        /// markup shows as plain text; DotNetBar renders the markup and raises the event only for a
        /// click on the link itself.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Match link = Regex.Match(Text, "<a\\s+href=[\"']?([^\"'>\\s]*)[^>]*>(.*?)</a>", RegexOptions.IgnoreCase);
            if (link.Success && MarkupLinkClick != null)
                MarkupLinkClick(this, new MarkupLinkClickEventArgs(link.Groups[2].Value, link.Groups[1].Value));
        }
    }

    public class ButtonX : Button
    {
        public eButtonColor ColorTable { get; set; }

        public eDotNetBarStyle Style { get; set; }
    }

    /// <summary>A balloon tool tip with a caption.</summary>
    public class BalloonTip : ToolTip
    {
        public BalloonTip()
        {
            IsBalloon = true;
        }

        /// <summary>
        /// Kept only: this stub's balloon shows no close button whatever this holds.
        /// </summary>
        public bool ShowCloseButton { get; set; }

        /// <summary>
        /// The control argument is ignored: the one ToolTipTitle is shared, so the last caption set
        /// shows for every control this tip serves.
        /// </summary>
        public void SetBalloonCaption(Control control, string caption)
        {
            ToolTipTitle = caption;
        }

        public void SetBalloonText(Control control, string text)
        {
            SetToolTip(control, text);
        }
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class ProgressBarX : ProgressBar
    {
        public ProgressBarX()
        {
            BackgroundStyle = new ElementStyle();
        }

        public ElementStyle BackgroundStyle { get; private set; }

        public bool FocusCuesEnabled { get; set; }

        public eDotNetBarStyle Style { get; set; }

        public eProgressItemType ProgressType
        {
            get { return base.Style == ProgressBarStyle.Marquee ? eProgressItemType.Marquee : eProgressItemType.Standard; }
            set { base.Style = value == eProgressItemType.Marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks; }
        }
    }

    public class ComboBoxEx : ComboBox
    {
    }

    public class TextBoxX : TextBox
    {
        public TextBoxX()
        {
            Border = new ElementStyle();
        }

        public ElementStyle Border { get; private set; }

        public bool PreventEnterBeep { get; set; }
    }

    /// <summary>A check box; in the radio-button style, checking it clears its radio-style siblings.</summary>
    public class CheckBoxX : CheckBox
    {
        public CheckBoxX()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackgroundStyle = new ElementStyle();
        }

        public ElementStyle BackgroundStyle { get; private set; }

        public eCheckBoxStyle CheckBoxStyle { get; set; }

        public eDotNetBarStyle Style { get; set; }

        public object CheckValue { get; set; }

        public Color TextColor
        {
            get { return ForeColor; }
            set { ForeColor = value; }
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (Checked && CheckBoxStyle == eCheckBoxStyle.RadioButton && Parent != null)
            {
                foreach (Control control in Parent.Controls)
                {
                    CheckBoxX other = control as CheckBoxX;
                    if (other != null && other != this && other.CheckBoxStyle == eCheckBoxStyle.RadioButton)
                        other.Checked = false;
                }
            }
            base.OnCheckedChanged(e);
        }
    }
}

namespace DevComponents.DotNetBar.Rendering
{
    /// <summary>The activation wizard imports this namespace; it uses none of its renderers.</summary>
    public static class RenderingStandIn
    {
    }
}

namespace DevComponents.DotNetBar.Metro.ColorTables
{
    /// <summary>The two colours the Metro style's colours are made from.</summary>
    public class MetroColorGeneratorParameters
    {
        public MetroColorGeneratorParameters(Color canvasColor, Color baseColor)
        {
            CanvasColor = canvasColor;
            BaseColor = baseColor;
        }

        public Color CanvasColor { get; private set; }

        public Color BaseColor { get; private set; }
    }
}
