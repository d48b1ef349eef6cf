using System;
using System.Diagnostics;
using System.Threading;
using branolix.m.Common;
using branolix.m.Sdk;
using static branolix.m.Native.Interop;

namespace branolix.m.AppLoader
{
    /// <summary>
    /// A Win32 app (AppType.Win32): the process started from its AppInfo and that process's main
    /// window. It holds no App, so of the AppProxy members only those it overrides or hides apply.
    /// </summary>
    public class NativeAppProxy : AppProxy
    {
        private Process _process;

        private string _applicationId;

        private IntPtr _windowHandle;

        private string _applicationName;

        private Timer _backgroundTimer;

        /// <summary>
        /// Starts the app's file in its folder, with the given arguments or else the app's own;
        /// null if it cannot be started.
        /// </summary>
        public static NativeAppProxy Start(AppInfo appInfo, string arguments)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(appInfo.FilePath, arguments ?? appInfo.Arguments);
                startInfo.WorkingDirectory = appInfo.WorkingDir;
                return new NativeAppProxy { _process = Process.Start(startInfo), _applicationId = appInfo.ApplicationId, _applicationName = System.IO.Path.GetFileNameWithoutExtension(appInfo.FilePath) };
            }
            catch (Exception exception)
            {
                Logger.Log(exception.ToString());
                return null;
            }
        }

        public override string ApplicationID { get { return _applicationId; } set { _applicationId = value; } }

        /// <summary>
        /// The name of its program file, as a .NET app's name is that of its assembly.
        /// </summary>
        public override string ApplicationName { get { return _applicationName; } set { _applicationName = value; } }

        /// <summary>
        /// A Win32 app has no background service, so its period stays 0.
        /// </summary>
        public override int BackgroundServicePeriod { get { return 0; } set { } }

        public override Timer BackgroundTimer { get { return _backgroundTimer; } set { _backgroundTimer = value; } }

        /// <summary>
        /// Whether its process has ended.
        /// </summary>
        public bool HasExited { get { return _process.HasExited; } }

        /// <summary>
        /// The process's main window; kept once found, so it still names the window while that is
        /// destroyed. Zero until the process shows one.
        /// </summary>
        public IntPtr WindowHandle
        {
            get
            {
                if (_windowHandle == IntPtr.Zero && !_process.HasExited)
                {
                    _process.Refresh();
                    _windowHandle = _process.MainWindowHandle;
                }
                return _windowHandle;
            }
        }

        public new string Title { get { return NativeMethods.GetWindowText(WindowHandle); } }

        /// <summary>
        /// The file name of the program the process runs (e.g. notepad.exe).
        /// </summary>
        public string ContainerAppName { get { return System.IO.Path.GetFileName(_process.MainModule.FileName); } }

        /// <summary>
        /// The major file version of that program.
        /// </summary>
        public int MaxFunctionVersion { get { return _process.MainModule.FileVersionInfo.FileMajorPart; } }

        /// <summary>
        /// Asks the app to end by closing its main window; false when it has none or has ended.
        /// </summary>
        public new bool Close()
        {
            return !_process.HasExited && _process.CloseMainWindow();
        }
    }
}
