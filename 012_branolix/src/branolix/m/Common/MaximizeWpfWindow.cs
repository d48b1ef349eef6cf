using System;
using System.Runtime.InteropServices;
using static branolix.m.Native.Interop;

namespace branolix.m.Common
{
    /// <summary>
    /// Lets a borderless maximized WPF window fill its monitor's work area instead of the whole
    /// screen, so it leaves the taskbar visible.
    /// </summary>
    public static class MaximizeWpfWindow
    {
        /// <summary>
        /// Answers WM_GETMINMAXINFO: the maximized size and position become those of the work area
        /// of the monitor nearest to the window.
        /// </summary>
        public static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO info = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO { cbSize = Marshal.SizeOf(typeof(MONITORINFO)) };
                GetMonitorInfo(monitor, ref monitorInfo);
                ScreenRect work = monitorInfo.rcWork;
                ScreenRect area = monitorInfo.rcMonitor;
                info.ptMaxPosition.X = work.Left - area.Left;
                info.ptMaxPosition.Y = work.Top - area.Top;
                info.ptMaxSize.X = work.Right - work.Left;
                info.ptMaxSize.Y = work.Bottom - work.Top;
            }

            Marshal.StructureToPtr(info, lParam, true);
        }
    }
}
