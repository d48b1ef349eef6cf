using System.Diagnostics;

namespace branolix.m.Gui
{
    public partial class WindowService
    {
        /// <summary>
        /// Ends the Windows shell (explorer.exe, and the Vista sidebar when asked) so that this
        /// application can take its place; RestoreWindowsShell starts explorer again. Its only
        /// caller hides the shell itself instead when it is to be hidden only (hideOnly).
        /// </summary>
        /// <returns>true when every shell process could be ended.</returns>
        private static bool UnregisterWindowWithBranolix(bool shutdownSideBar, bool hideOnly)
        {
            bool result = true;
            foreach (string name in shutdownSideBar ? new[] { "explorer", "sidebar" } : new[] { "explorer" })
            {
                foreach (Process process in Process.GetProcessesByName(name))
                {
                    try
                    {
                        process.Kill();
                        process.WaitForExit(5000);
                    }
                    catch
                    {
                        result = false;
                    }
                }
            }

            return result;
        }
    }
}
