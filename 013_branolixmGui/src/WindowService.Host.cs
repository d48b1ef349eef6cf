using System;
using static branolix.m.Native.Interop;

namespace branolix.m.Gui
{
    public partial class WindowService
    {
        /// <summary>
        /// The window that hosts the shell (the shell's main window), zero while the shell is
        /// suspended; the user interface is handed it when it replaces the Windows shell.
        /// </summary>
        public static IntPtr ShellWindowHandle { get; private set; }

        public static void SetHostWindow(IntPtr handle)
        {
            ShellWindowHandle = handle;
        }

        /// <summary>
        /// The desktop background colour that Windows shows without a wallpaper.
        /// </summary>
        public static System.Drawing.Color GetBackgroundColor()
        {
            return Utilities.SystemBackColor;
        }

        /// <summary>
        /// The foreground state of the host window.
        /// </summary>
        public static class MainWindowInfo
        {
            /// <summary>
            /// true unlocks the foreground, so that a window can be brought there; false locks it.
            /// </summary>
            public static bool AllowSetForeground(bool allow)
            {
                return NativeMethods.LockSetForegroundWindow(allow ? LSFW_UNLOCK : LSFW_LOCK);
            }

            public static bool MakeForeground()
            {
                return NativeMethods.SetForegroundWindow(ShellWindowHandle);
            }
        }
    }
}
