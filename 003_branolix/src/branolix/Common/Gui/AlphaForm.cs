using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Win32;

namespace branolix.Common.Gui {
    /// <summary>
    /// An alpha-blended splash screen form.
    /// </summary>
    public class AlphaForm : Form {
        /// <summary>
        /// _orgBitmap keeps the image without text, and _currentBitmap is what actually gets drawn.
        /// </summary>
        private Bitmap _orgBitmap;
        private Bitmap _currentBitmap;
        private byte _opacity;

        public AlphaForm() {
            FormBorderStyle = FormBorderStyle.None;
        }

        /// <summary>
        /// Associates a 32-bit Bitmap with this window.  The bitmap must be in
        /// premultiplied alpha format.
        /// </summary>
        /// <param name="bitmap">The bitmap to associate.</param>
        public void SetBitmap(Bitmap bitmap) {
            SetBitmap(bitmap, 255);
        }

        /// <summary>
        /// Associates a 32-bit Bitmap with this window.  The bitmap must be in
        /// premultiplied alpha format.
        /// </summary>
        /// <param name="bitmap">The bitmap to associate.</param>
        /// <param name="opacity">An overall opacity to be applied to the bitmap</param>
        public void SetBitmap(Bitmap bitmap, byte opacity) {
            _currentBitmap = bitmap;

            // The clone keeps a text-free base, so SetText can redraw on a fresh copy.
            _orgBitmap = (Bitmap)bitmap.Clone();
            _opacity = opacity;

            updateAlpha();
        }

        /// <summary>
        /// Allows to set the opacity of the currently used bitmap/image.
        /// </summary>
        /// <param name="opacity">An overall opacity to be applied to the bitmap</param>
        public void SetOpacity(byte opacity) {
            _opacity = opacity;
            updateAlpha();
        }

        public void SetText(string text, Font font, Brush brush, Rectangle rect) {
            // Drawing starts from the clean copy each time, so a new text replaces the previous
            // one instead of piling up on top of it.
            _currentBitmap = (Bitmap)_orgBitmap.Clone();
            Graphics gr = Graphics.FromImage(_currentBitmap);
            gr.DrawString(text, font, brush, rect.ToRectangleF());
            gr.Dispose();
            updateAlpha();
        }

	    /// <summary>
        /// Adapts the position of the Splash Screen to the current screen dimensions. 
	    /// Using xOffset you may slightly wiggle the window to left or right reassurig to not be exactly in the middle.
        /// </summary>
        public void CenterForm(int xOffset) {
            var rectScreen = Screen.PrimaryScreen.Bounds;
            // A positive xOffset moves the window right by half its value. For example, screen
            // 1920, width 400, offset 20 gives (1920-380)/2 = 770 instead of 760.
            Left = (rectScreen.Width - (Width - xOffset)) / 2;
            Top = (rectScreen.Height - Height) / 2;
        }

        #region ShowAsSplashScreen methods
        /// <summary>
        /// Default Offset: 0
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="opacity"></param>
        public void ShowAsSplashScreen(Bitmap bitmap, byte opacity) {
            ShowAsSplashScreen(bitmap, opacity, 0);
        }

        /// <summary>
        /// Please don't use DesktopBounds to fetch screen limits! It has no real sense in this context.
        /// Splash Screen is immediately displayed. By default it is automatically centered onto
        /// the user's screen.
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="opacity"></param>
        /// <param name="xOffset"></param>
        public void ShowAsSplashScreen(Bitmap bitmap, byte opacity,  int xOffset) {
            // Setting TopMost and clearing it again raises the window to the front once, without
            // keeping it always on top.
            TopMost = true;
            TopMost = false;
            ShowInTaskbar = false;

            // SetBitmap sizes the form to the bitmap, so centering has to come after it.
            SetBitmap(bitmap, opacity);
            CenterForm(xOffset);
            Show();
        }

        /// <summary>
        /// Default Opacality: 255, Offset: 0
        /// </summary>
        /// <param name="bitmap"></param>
        public void ShowAsSplashScreen(Bitmap bitmap) {
            ShowAsSplashScreen(bitmap, 255, 0);
        }

        public void ShowAsSplashScreen(Bitmap bitmap, int xOffset) {
            ShowAsSplashScreen(bitmap, 255, xOffset);
        }

        #endregion


        private static void SafeInvoke(Control ctrl, Delegate del)
        {
            if (ctrl.InvokeRequired)
            {
                ctrl.BeginInvoke(del);
            }
            else
            {
                del.DynamicInvoke();
            }
        }

        private void updateAlpha()
        {
            // This is checked on every update because SetText and SetOpacity draw again from
            // _currentBitmap.
            if (_currentBitmap.PixelFormat != PixelFormat.Format32bppArgb)
                throw new ApplicationException("The bitmap must be 32bpp with alpha-channel.");

            Width = _currentBitmap.Width;
            Height = _currentBitmap.Height;

            IntPtr screenDc = Win32.User32.GetDC(IntPtr.Zero);
            IntPtr memDc = Win32.GDI32.CreateCompatibleDC(screenDc);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr oldBitmap = IntPtr.Zero;

            try
            {
                hBitmap = _currentBitmap.GetHbitmap(Color.FromArgb(0));
                oldBitmap = Win32.GDI32.SelectObject(memDc, hBitmap);

                Win32.Size size = new Win32.Size(_currentBitmap.Width, _currentBitmap.Height);
                Win32.Point pointSource = new Win32.Point(0, 0);
                // The layered window is positioned at the form's current Left and Top.
                Win32.Point topPos = new Win32.Point(Left, Top);

                Win32.BLENDFUNCTION blend = new BLENDFUNCTION();
                blend.BlendOp = 0;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = _opacity;
                // AC_SRC_ALPHA takes the per-pixel alpha from the premultiplied bitmap.
                // SourceConstantAlpha then scales all pixels, so 255 leaves them unchanged.
                blend.AlphaFormat = 1;

                // ULW_ALPHA (2) makes the blend function apply. The window needs the layered style
                // set in CreateParams.
                Win32.User32.UpdateLayeredWindow(Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, 2);
            }
            finally
            {
                Win32.User32.ReleaseDC(IntPtr.Zero, screenDc);
                if (hBitmap != IntPtr.Zero)
                {
                    // The old bitmap goes back into the memory DC before hBitmap is deleted,
                    // because a bitmap still selected into a DC must not be deleted.
                    Win32.GDI32.SelectObject(memDc, oldBitmap);
                    Win32.GDI32.DeleteObject(hBitmap);
                }
                Win32.GDI32.DeleteDC(memDc);
            }
        }

        /// <summary>
        /// enable the layered window style needed for per-pixel alpha
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams ret = base.CreateParams;
                // UpdateLayeredWindow only works on windows created with this extended style.
                ret.ExStyle = ret.ExStyle | 0x00080000;
                return ret;
            }
        }
    }
}
