/*
 * Wraps SHGetFileInfo and DestroyIcon so that callers run on any platform. On Win32NT both go to
 * the native functions, and elsewhere they fall back to managed values. The fallback icon handle
 * belongs to SystemIcons, so there DestroyIcon leaves it alone and only reports success.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace branolix.Common.Gui.IconHelper
{
    /// <summary>
    /// The shell's SHGetFileInfo. Off Windows (Mono) there is no shell: the application icon and
    /// the extension as type name stand in, so that the file browser runs there too.
    /// </summary>
    public static class Shell32
    {
        public const int MAX_PATH = 260;
        public const int NAMESIZE = 80;

        /// <summary>
        /// CharSet.Auto makes the struct and the entry point agree on Unicode. Both string buffers
        /// are fixed at MAX_PATH and NAMESIZE characters, as in the native struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NAMESIZE)]
            public string szTypeName;
        }

        public static IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return NativeSHGetFileInfo(pszPath, dwFileAttributes, ref psfi, cbFileInfo, uFlags);
            // Only the icon and the type name are filled in. "report.pdf" gives "PDF", and a name
            // without an extension gives an empty type name. The nonzero return stands for
            // success, as the native call's does.
            psfi.hIcon = SystemIcons.Application.Handle;
            psfi.szTypeName = Path.GetExtension(pszPath).TrimStart('.').ToUpperInvariant();
            return new IntPtr(1);
        }

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Auto)]
        private static extern IntPtr NativeSHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
    }

    public static class User32
    {
        /// <summary>Frees an icon handle the shell gave out; off Windows it gave out none.</summary>
        public static bool DestroyIcon(IntPtr hIcon)
        {
            return Environment.OSVersion.Platform != PlatformID.Win32NT || NativeDestroyIcon(hIcon);
        }

        [DllImport("user32.dll", EntryPoint = "DestroyIcon", SetLastError = true)]
        private static extern bool NativeDestroyIcon(IntPtr hIcon);
    }

    [Flags]
    public enum FileInfoFlags : uint
    {
        /// <summary>
        /// This flag is zero, so the large icon is chosen by leaving SHGFI_SMALLICON out, not by a
        /// bit of its own.
        /// </summary>
        SHGFI_LARGEICON = 0x000000000,
        SHGFI_SMALLICON = 0x000000001,
        SHGFI_OPENICON = 0x000000002,
        SHGFI_USEFILEATTRIBUTES = 0x000000010,
        SHGFI_ICON = 0x000000100,
        SHGFI_TYPENAME = 0x000000400,
        SHGFI_LINKOVERLAY = 0x000008000
    }

    [Flags]
    public enum FileFlags : uint
    {
        FILE_ATTRIBUTE_DIRECTORY = 0x00000010,
        FILE_ATTRIBUTE_NORMAL = 0x00000080
    }
}
