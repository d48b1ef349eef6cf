using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace branolix.Common.Gui.IconHelper
{
    /// <summary>
    /// Wraps SHGetFileInfo to get display names and icons from the shell.
    /// </summary>
    public class IconReader
    {
        #region public enumerations

        /// <summary>
        /// The size of a folder icon
        /// </summary>
        public enum IconSize
        {
            Large = 0, // 32x32
            Small = 1, // 16x16
        }

        /// <summary>
        /// Folder type, open or closed
        /// </summary>
        public enum FolderType
        {
            Open = 0,
            Closed = 1
        }

        #endregion

        #region public methods

        public static string GetTypeName(string name)
        {
            Shell32.SHFILEINFO shinfo = new Shell32.SHFILEINFO();
            // SHGFI_USEFILEATTRIBUTES makes the shell use the name and the given attribute instead
            // of the disk, so the file does not have to exist.
            uint flags = (uint) FileInfoFlags.SHGFI_TYPENAME |
                         (uint) FileInfoFlags.SHGFI_USEFILEATTRIBUTES;

            IntPtr res = Shell32.SHGetFileInfo(name,
                (uint) FileFlags.FILE_ATTRIBUTE_NORMAL,
                ref shinfo,
                (uint) Marshal.SizeOf(shinfo),
                flags);

            return shinfo.szTypeName;
        }

        /// <summary>
        /// Get file icon
        /// </summary>
        /// <param name="name">File name</param>
        /// <param name="size">Icon size</param>
        /// <param name="linkOverlay">Add link overlay on icon</param>
        /// <returns>The icon</returns>
        public static Icon GetFileIcon(string name, IconSize size, bool linkOverlay)
        {
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            uint flags = (uint) FileInfoFlags.SHGFI_ICON |
                         (uint) FileInfoFlags.SHGFI_USEFILEATTRIBUTES;
            if (linkOverlay)
            {
                // Flags are added with +=, which works like OR only because each distinct flag is
                // added at most once.
                flags += (uint) FileInfoFlags.SHGFI_LINKOVERLAY;
            }

            /* Check the size specified for return. */
            if (IconSize.Small == size)
            {
                flags += (uint) FileInfoFlags.SHGFI_SMALLICON;
            }
            else
            {
                flags += (uint) FileInfoFlags.SHGFI_LARGEICON;
            }

            IntPtr res = Shell32.SHGetFileInfo(name,
                (uint) FileFlags.FILE_ATTRIBUTE_NORMAL,
                ref shfi,
                (uint) Marshal.SizeOf(shfi),
                flags);

            // Copy (clone) the returned icon to a new object, thus allowing us
            // to clean-up properly
            Icon icon = (Icon) Icon.FromHandle(shfi.hIcon).Clone();
            // The clone owns its own copy, so the shell's handle is destroyed here and the caller
            // is responsible for disposing the returned icon.
            User32.DestroyIcon(shfi.hIcon); // Cleanup
            return icon;
        }

        /// <summary>
        /// Get folder icon
        /// </summary>
        /// <param name="Path">Folder path</param>
        /// <param name="size">Icon size</param>
        /// <param name="folderType">Folder type</param>
        /// <returns>The icon</returns>
        public static Icon GetFolderIcon(string Path, IconSize size,
            FolderType folderType)
        {
            uint flags = (uint) FileInfoFlags.SHGFI_ICON |
                         (uint) FileInfoFlags.SHGFI_USEFILEATTRIBUTES;

            // Closed adds no flag; it is the shell's default folder icon.
            if (FolderType.Open == folderType)
            {
                flags += (uint) FileInfoFlags.SHGFI_OPENICON;
            }

            if (IconSize.Small == size)
            {
                flags += (uint) FileInfoFlags.SHGFI_SMALLICON;
            }
            else
            {
                flags += (uint) FileInfoFlags.SHGFI_LARGEICON;
            }

            // Get the folder icon
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();

            // FILE_ATTRIBUTE_DIRECTORY together with USEFILEATTRIBUTES returns a folder icon for
            // Path, even if no such folder exists.
            IntPtr res = Shell32.SHGetFileInfo(Path,
                (uint) FileFlags.FILE_ATTRIBUTE_DIRECTORY,
                ref shfi,
                (uint) Marshal.SizeOf(shfi),
                flags);

            Icon.FromHandle(shfi.hIcon); // Load the icon from an HICON handle

            // Now clone the icon, so that it can be successfully stored in an ImageList
            Icon icon = (Icon) Icon.FromHandle(shfi.hIcon).Clone();
            // The shell handle is released once the clone exists, and the caller owns the returned
            // icon.
            User32.DestroyIcon(shfi.hIcon); // Cleanup
            return icon;
        }

        #endregion
    }
}
