using System;
using System.Runtime.InteropServices;

namespace branolix.m.Native
{
    /// <summary>
    /// Win32 calls of the stand-alone programs (021 web browser, 028 content browser): bringing
    /// a window to the front, finding the shell's window and maximizing to a monitor's work area.
    /// </summary>
    public static partial class Interop
    {
        public const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// The sizes a window may take, as WM_GETMINMAXINFO hands them in lParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public int cbSize;
            public ScreenRect rcMonitor;
            public ScreenRect rcWork;
            public int dwFlags;
        }

        public static IntPtr GetForegroundWindow()
        {
            return NativeMethods.GetForegroundWindow();
        }

        /// <summary>
        /// Returns the id of the thread that created the window; the out parameter takes the id
        /// of its process.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, out IntPtr processId);

        [DllImport("user32.dll")]
        public static extern bool AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, bool fAttach);

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return NativeMethods.SetForegroundWindow(hWnd);
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        public static bool IsIconic(IntPtr hWnd)
        {
            return NativeMethods.IsIconic(hWnd);
        }

        public static int ShowWindow(IntPtr hWnd, ShowWindowStyles nCmdShow)
        {
            return NativeMethods.ShowWindow(hWnd, nCmdShow);
        }

        public static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            return NativeMethods.FindWindow(lpClassName, lpWindowName);
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            return NativeMethods.SendMessage(hWnd, msg, wParam, lParam).ToInt32();
        }

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);
    }
}
