/*
 * Static helpers that select a path in an Explorer window or return the currently selected shell
 * objects, each delegating to a new IShellWindows instance, with no state kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using branolix.m.Interop;

namespace branolix.Dev.AppStarter
{
    public class ExplorerHelper
    {
        #region external
        /// <summary>
        /// PreserveSig = false makes a failing HRESULT from these shell32 calls surface as a thrown
        /// exception instead of a return value.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        static extern void SHGetIDListFromObject([MarshalAs(UnmanagedType.IUnknown)] object iUnknown, out IntPtr ppidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern IntPtr ILCreateFromPath([In, MarshalAs(UnmanagedType.LPWStr)]string pszPath);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern uint ILGetSize(IntPtr pIdl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        static extern IntPtr ILRemoveLastID(IntPtr pIdl);
        #endregion

        public static void SelectFolderOrFilesInExplore(string path)
        {
            new IShellWindows().SelectFilesInExplorer(path);
        }

        public static string[] GetSelectedShellObjects()
        {
            return new IShellWindows().GetSelectedExplorerObjects();
        }

        public static void GetSelectedFilesInExplorer()
        {
        }
    }
}
