using System;
using System.Diagnostics;
using System.IO;
using branolix.m.Gui;

namespace branolix.m.Native.Windows
{
    /// <summary>
    /// Leaves for the Windows 8 desktop, the mode that works like Windows 7.
    /// </summary>
    public static class Win8Starter
    {
        /// <param name="startExplorer">Start Explorer, the desktop's shell.</param>
        /// <param name="showDesktop">Show the desktop window again.</param>
        public static void StartWin7Mode(bool startExplorer, bool showDesktop)
        {
            if (startExplorer)
                Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"));
            if (showDesktop)
                WindowService.ShowDesktop();
        }
    }
}
