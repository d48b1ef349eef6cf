using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace branolix.m.Native
{
    /// <summary>
    /// A Windows shortcut (.lnk) read through the shell's ShellLink object: its target, arguments,
    /// working folder and icon file. The constructor throws when the file is no shortcut; it
    /// reads everything and releases the shell object, so Dispose has nothing left to free.
    /// </summary>
    public class ShellShortcut : IDisposable
    {
        private const int MaxPath = 260;

        public ShellShortcut(string linkPath)
        {
            var link = (IShellLinkW)new ShellLink();
            try
            {
                ((IPersistFile)link).Load(linkPath, 0);
                var text = new StringBuilder(MaxPath);
                link.GetPath(text, text.Capacity, IntPtr.Zero, 0);
                Path = text.ToString();
                text = new StringBuilder(1024);
                link.GetArguments(text, text.Capacity);
                Arguments = text.ToString();
                text = new StringBuilder(MaxPath);
                link.GetWorkingDirectory(text, text.Capacity);
                WorkingDirectory = text.ToString();
                int iconIndex;
                text = new StringBuilder(MaxPath);
                link.GetIconLocation(text, text.Capacity, out iconIndex);
                IconPath = text.ToString();
            }
            finally
            {
                Marshal.ReleaseComObject(link);
            }
        }

        public string Path { get; }

        public string Arguments { get; }

        public string WorkingDirectory { get; }

        public string IconPath { get; }

        public void Dispose()
        {
        }

        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink
        {
        }

        /// <summary>
        /// The shell's IShellLinkW, in its vtable order; only the getters are called.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
        }
    }
}
