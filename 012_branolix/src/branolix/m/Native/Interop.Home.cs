using System;
using System.Runtime.InteropServices;
using System.Text;

namespace branolix.m.Native
{
    /// <summary>
    /// Win32 calls of the Home app (008): walking the top-level windows by class name and title.
    /// </summary>
    public static partial class Interop
    {
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        public static bool EnumWindows(EnumWindowsProc callback, IntPtr lParam)
        {
            return NativeMethods.EnumWindows(callback, lParam);
        }

        public static string GetClassName(IntPtr hWnd)
        {
            return NativeMethods.GetClassName(hWnd);
        }

        public static string GetWindowText(IntPtr hWnd)
        {
            return NativeMethods.GetWindowText(hWnd);
        }

        public static partial class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

            [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = CharSet.Unicode)]
            private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

            /// <summary>
            /// The window's class name (at most 256 characters, the longest a class name can be).
            /// </summary>
            public static string GetClassName(IntPtr hWnd)
            {
                StringBuilder name = new StringBuilder(257);
                GetClassName(hWnd, name, name.Capacity);
                return name.ToString();
            }
        }
    }
}
