using System;
using System.Runtime.InteropServices;

namespace branolix.m.Native
{
    /// <summary>
    /// Win32 calls of the shell's main window: whether other windows may take the foreground.
    /// (Its restore request to itself uses WindowMessages and SendMessage of Interop.UI.cs.)
    /// </summary>
    public static partial class Interop
    {
        /// <summary>
        /// Codes of LockSetForegroundWindow.
        /// </summary>
        public const uint LSFW_LOCK = 1;
        public const uint LSFW_UNLOCK = 2;

        public static partial class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern bool LockSetForegroundWindow(uint uLockCode);
        }
    }
}
