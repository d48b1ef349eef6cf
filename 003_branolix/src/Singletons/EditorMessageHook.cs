/*
 * Filters the messages of a native window so an HtmlEditor sees only some of them. Keyboard
 * messages and most mouse messages go to the editor's WndProc. Left and right button presses
 * become preview mouse-down calls, and double-clicks only make the editor check its cursor
 * position. Every message then reaches the default window procedure.
 */
using System;
using System.Windows.Forms;


namespace Singletons
{
    internal class EditorMessageHook: NativeWindow
    {
        private const int WM_KEYFIRST = 0x0100;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYLAST = 0x0108;
        private const int WM_MOUSEFIRST = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONDBLCLK = 0x0206;
        private const int WM_MBUTTONDBLCLK = 0x0209;
        private const int WM_MOUSELAST = 0x020A;

        /// <summary>
        /// Must be assigned before the hooked window gets any message, since WndProc calls into it
        /// without a null check.
        /// </summary>
        internal branolix.Common.Gui.HtmlEditor.HtmlEditor Editor;

        public EditorMessageHook()
        {
        }

        protected override void WndProc(ref Message message)
        {
            bool forwardToEditor = false;

            // The mouse range 0x0200 to 0x020A minus the five excluded codes still forwards moves,
            // button releases, middle-button presses and wheel messages.
            if ((((message.Msg >= WM_KEYFIRST) && (message.Msg <= WM_KEYLAST)) ||
                 ((message.Msg >= WM_MOUSEFIRST) &&
                  ((message.Msg <= WM_MOUSELAST) && (message.Msg != WM_LBUTTONDOWN) &&
                   (message.Msg != WM_RBUTTONDOWN) && (message.Msg != WM_LBUTTONDBLCLK) &&
                   (message.Msg != WM_MBUTTONDBLCLK) && (message.Msg != WM_RBUTTONDBLCLK)))))
            {
                forwardToEditor = true;
            }
            else
            {
                switch ((message.Msg))
                {
                    case WM_LBUTTONDOWN:
                        // The low word of LParam is x and bits 16 to 31 are y, each in 0 to 65535;
                        // for example, LParam 0x00320064 gives x 100 and y 50.
                        Editor.OnPreviewMouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1,
                                                                       (((int) ((long) message.LParam)) & 65535),
                                                                       ((int) (((((long) message.LParam) & 4294901760)) >> 16)),
                                                                       0));
                        break;
                    case WM_RBUTTONDOWN:
                        Editor.OnPreviewMouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Right, 1,
                                                                       (((int) ((long) message.LParam)) & 65535),
                                                                       ((int) (((((long) message.LParam) & 4294901760)) >> 16)),
                                                                       0));
                        break;
                    case WM_LBUTTONDBLCLK:
                    case WM_RBUTTONDBLCLK:
                    case WM_MBUTTONDBLCLK:
                        Editor.EnsureCursorPosition();
                        break;
                }
            }

            // Only key-down is checked here, so key-up and character messages for Backspace and
            // the arrows are still forwarded.
            if (message.Msg == WM_KEYDOWN)
            {
                var wParam = message.WParam;
                var key = ((Keys) ((int) wParam));

                // Kludge to identify a backspace...

                if (key == Keys.Back)
                {
                    forwardToEditor = false;
                }

                // Cheeze for checking whether the user is moving the cursor around...
                if ((key == Keys.Right) ||
                    (key == Keys.Left) ||
                    (key == Keys.Up) ||
                    (key == Keys.Down))
                {
                    forwardToEditor = false;
                }
            }

            if (forwardToEditor)
            {
                Editor.WndProc(ref message);
            }

            // Runs for every message, whether or not the editor saw it, so the window's own
            // handling is never skipped.
            base.WndProc(ref message);
        }
    }
}
