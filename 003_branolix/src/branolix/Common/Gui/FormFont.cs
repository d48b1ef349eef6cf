/*
 * Replaces Arial and Tahoma fonts across a form's control tree with one system font chosen once
 * from the OS version. The static constructor sets _useOwnFont and _fontInUse, and SetGuiFont does
 * nothing when no font was chosen. SetGuiFont walks the descendants returned by GetChildControls.
 * For each matching control it either assigns the chosen font outright or builds a new font in
 * that family that keeps the control's own styles and size. It then updates list view items and
 * the height of ComboBoxEx controls.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace branolix.Common.Gui
{
    public static class FormFont
    {
        /// <summary>
        /// Only controls whose font name exactly matches an entry here are rewritten, and the
        /// comparison is case-sensitive.
        /// </summary>
        private static readonly List<string> _fontNames = new List<string>(new string[] { "Arial", "Tahoma" });
        /// <summary>
        /// Stays null when _useOwnFont is false, and SetGuiFont returns before reading it in that
        /// case.
        /// </summary>
        private static Font _fontInUse;
        private static bool _useOwnFont = false;
        static FormFont()
        {
            OperatingSystem os = Environment.OSVersion;

            // no special fonts under windows 95 and 98
            if (os.Platform == PlatformID.Win32Windows)
            {
                _useOwnFont = false;
                return;
            }

            // NT-family versions below 5 keep their fonts, 5.x uses DialogFont, and 6 and above
            // use SmallCaptionFont.
            if (os.Version.Major < 5)
            {
                _useOwnFont = false;
                return;
            }
            
            if (os.Version.Major < 6)
            {
                _useOwnFont = true;
                _fontInUse = SystemFonts.DialogFont;
                return;
            }

            _useOwnFont = true;
            _fontInUse = SystemFonts.SmallCaptionFont;
        }
		
		/// <summary>
		/// Given a control, and optionally the type we are searching for, this method
		/// returns all the children which are of that type.
		/// </summary>
		/// <param name="ctrl">The ParentControl to Search through.</param>
		/// <param name="ctrlType">The Type we are interested in.  If null, all child controls are 
		/// returned.</param>
		/// <returns>An array of Child Controls of the Type we're interested in, or if no
		/// Type is specified, all ChildControls</returns>
		public static Control[] GetChildControls( Control ctrl, Type ctrlType )
		{
			ArrayList controls = new ArrayList();
			// Recursion happens only into children that match the type, so a non-matching
			// control's descendants are skipped. Results come out in depth-first pre-order.
			foreach ( Control c in ctrl.Controls )
			{
				if ( ctrlType != null )
				{
					if ( !ctrlType.IsAssignableFrom( c.GetType() ) )
						continue;
				}
				controls.Add( c );
				controls.AddRange( GetChildControls( c, ctrlType ));
			}
			return (Control[])controls.ToArray(typeof(Control));
		}

        private static void SetFontForListView(Control ctrl, Font f)
        {
            if (ctrl is ListView)
			{
				foreach (ListViewItem lvw in (ctrl as ListView).Items)
				{
					lvw.Font = f;
				}
			}
        }

        private static void SetFontForComboBoxEx(Control ctrl, Font f)
        {
			float newHeight;
			if (ctrl is DevComponents.DotNetBar.Controls.ComboBoxEx)
			{
                // The height becomes the font's line height plus one pixel, truncated to int, so a
                // font height of 13 gives 14.
                newHeight = f.Height + 1;
                (ctrl as DevComponents.DotNetBar.Controls.ComboBoxEx).Height = (int)newHeight;
			}
        }

        public static void SetGuiFont(Control formOrUserControl)
        {
            if (!_useOwnFont)
                return;

            foreach (Control ctrl in FormFont.GetChildControls(formOrUserControl, typeof(Control)))
            {
                if ((_fontNames.IndexOf(ctrl.Font.Name)) > -1)
                {
                    
                    bool customSize = true;
                    bool plainStyle = true;
                    // customSize is true only for sizes strictly between 8 and 9 points, such as
                    // 8.25. Exactly 8 or 9 counts as a standard size.
                    if (ctrl.Font.Size <= 8f || ctrl.Font.Size >= 9f)
                        customSize = false;
                    if (ctrl.Font.Bold || ctrl.Font.Italic || ctrl.Font.Strikeout || ctrl.Font.Underline)
                        plainStyle = false;

                    // Direct replacement needs both an in-between size and no style flags.
                    // Otherwise the else branch keeps the control's styles and, for standard
                    // sizes, its own size.
                    if (customSize && !(plainStyle == false))
                    {
                        /* use the font we selected with our size, style and family */
                        ctrl.Font = _fontInUse;
                        SetFontForListView(ctrl, _fontInUse);
                        SetFontForComboBoxEx(ctrl, _fontInUse);
                    }
                    else
                    {
                        FontStyle fs = FontStyle.Regular;

                        if (!plainStyle)
                        {
                            if (ctrl.Font.Italic)
                                fs |= FontStyle.Italic;

                            if (ctrl.Font.Strikeout)
                                fs |= FontStyle.Strikeout;

                            if (ctrl.Font.Underline)
                                fs |= FontStyle.Underline;

                            if (ctrl.Font.Bold)
                                fs |= FontStyle.Bold;
                        }

                        // A bold 8.25 pt Tahoma control gets the chosen family at the chosen
                        // font's size, while a plain 9 pt control keeps 9 pt.
                        float size = _fontInUse.Size;

                        if (!customSize)
                            size = ctrl.Font.Size;

                        // Any exception from building or assigning the font is swallowed, leaving
                        // the control as it was.
                        try
                        {
                            Font f = new Font(_fontInUse.Name, size, fs, GraphicsUnit.Point);
                            ctrl.Font = f;
                            SetFontForListView(ctrl, f);
                            SetFontForComboBoxEx(ctrl, _fontInUse);
                        }
                        catch {}
                    }
                }
                else if (ctrl is DevComponents.DotNetBar.Controls.ComboBoxEx)
                {
                    // ComboBoxEx controls already in the chosen family only get their height
                    // refit.
                    if (ctrl.Font.Name == _fontInUse.Name)
                        SetFontForComboBoxEx(ctrl, _fontInUse);
                }
            }
        }
    }
}
