using System;
using System.Runtime.InteropServices;

namespace branolix.m.Native
{
    /// <summary>
    /// Win32 calls of the shell's window handling (user32, gdi32). Other parts of this partial
    /// class add the calls their own callers need.
    /// </summary>
    public static partial class Interop
    {
        public enum GWLIndex
        {
            GWL_EXSTYLE = -20
        }

        public enum ShowWindowStyles
        {
            SW_HIDE = 0,
            SW_MAXIMIZE = 3,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_RESTORE = 9
        }

        public enum SPI
        {
            SPI_GETNONCLIENTMETRICS = 0x0029,
            SPI_SETNONCLIENTMETRICS = 0x002A,
            SPI_SETWORKAREA = 0x002F,
            SPI_GETWORKAREA = 0x0030
        }

        /// <summary>
        /// A rectangle by its edges, as SystemParametersInfo reads and writes the work area.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ScreenRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hWnd, GWLIndex nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hWnd, GWLIndex nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);

        public static partial class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32.dll")]
            public static extern int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong);

            [DllImport("user32.dll")]
            public static extern IntPtr GetParent(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

            /// <summary>
            /// Finds a window by class atom (passed in the low word of lpszClass).
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, IntPtr lpszClass, string lpszWindow);

            [DllImport("user32.dll")]
            public static extern bool SystemParametersInfo(int uiAction, int uiParam, ref ScreenRect pvParam, int fWinIni);

            [DllImport("user32.dll")]
            public static extern IntPtr GetDC(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

            [DllImport("gdi32.dll")]
            public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

            [DllImport("user32.dll")]
            public static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll")]
            public static extern int ShowWindow(IntPtr hWnd, ShowWindowStyles nCmdShow);

            [DllImport("user32.dll")]
            public static extern bool SetCursorPos(int x, int y);
        }
    }
}
