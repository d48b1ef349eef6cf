/*
 * Starts a single-instance WPF desktop application and gives it shared folder paths, error logging
 * and assembly loading from an apps folder. Main hooks error reporting, stops a second instance,
 * hooks assembly resolution, fills the static path properties through InitializePaths, and then
 * runs the app. The pathsInitialized flag decides whether a reported exception is logged to files
 * or shown in a message box, because LogException needs UserSettingsDir and LogPath. UserApps
 * links the two branches of the assembly resolver. On exceptions and on exits in trial state,
 * external helper processes are started with product and license details.
 */
namespace App.Resources
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using AssemblyLoading;
    using branolix.LicenseManager;
    using branolix.m.Gui;
    using branolix.m.Sdk;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class FrontFaceApp : Application, ISingleInstanceApp
    {
        #region Constants & Private Variables

        private const string Unique = "branolixFrontFaceApp";

        /// <summary>
        /// These names are decoded once, when the class is first used. InitializePaths combines
        /// licenseFileName with AppDir to locate the default settings file. It joins
        /// licenseFileSuffix, settingsFileSuffix and logFileName to the user settings folder, and
        /// places appDataFolderName under the roaming ApplicationData folder.
        /// </summary>
        internal static string licenseFileName = StringDecoder.Decode(1078);
        internal static string licenseFileSuffix = StringDecoder.Decode(1117);
        internal static string settingsFileSuffix = StringDecoder.Decode(1150);
        internal static string logFileName = StringDecoder.Decode(1185);
        internal static string appDataFolderName = StringDecoder.Decode(1200);
        // The shell's own section of the settings.
        internal static string coreSectionName = StringDecoder.Decode(637);

        /// <summary>
        /// Holds the simple names of assemblies the resolver has loaded from AppsDir. A name
        /// carrying the |Assembly suffix is resolved only when its base name is already in this
        /// list. Adding a name that is already present leaves a duplicate, which does not change
        /// what Contains reports.
        /// </summary>
        private static List<string> UserApps = new List<string>();

        /// <summary>
        /// Set in Main only after InitializePaths returns, so an exception during path setup still
        /// takes the message-box branch of the error handler.
        /// </summary>
        private static bool pathsInitialized = false;

        #endregion

        #region Public static properties

        /// <summary>
        /// Filled in OnStartup and null before it runs.
        /// </summary>
        public static string[] Args { get; set; }
        public static string AppDir { get; set; }
        public static string AppPath { get; set; }
        public static string DefaultSettingsPath { get; set; }
        public static string UserSettingsPath { get; set; }
        public static string UserSettingsDir { get; set; }
        public static string Notifications { get; set; }
        public static string LogPath { get; set; }
        public static string AppsDir { get; set; }
        public static string WidgetsDir { get; set; }
        public static string TexturesDir { get; set; }
        public static string EditionsDir { get; set; }
        /// <summary>
        /// Holds DateTime.Now.Ticks from the first line of Main. It serves as the header value of
        /// error logs and as the last argument passed on a trial exit.
        /// </summary>
        public static long Ticks { get; set; }
        /// <summary>
        /// When true, app_Exit starts no helper process.
        /// </summary>
        public static bool SilentShutDown { get; set; }

        #endregion

        #region Startup

        /// <summary>
        /// The order matters. The error hook comes first so that startup failures are reported, and
        /// a second instance returns before any setup. AssemblyResolve is attached before
        /// InitializeComponent so that XAML references to assemblies in the apps folder can be
        /// found. Cleanup runs only after Run returns.
        /// </summary>
        [STAThread]
        [LoaderOptimization(LoaderOptimization.MultiDomainHost)]
        private static void Main()
        {
            Ticks = DateTime.Now.Ticks;

            // report exceptions

            ErrorReporter.ExceptionThrown += new ExceptionThrownHandler(ExceptionHandler_ExceptionThrown);

            // check if single instance start

            if (!SingleInstance<FrontFaceApp>.InitializeAsFirstInstance("FrontFace"))
                return;

            // customize resolve assembly handling

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            // start app

            FrontFaceApp app = new FrontFaceApp();
            // Exit fires when Run ends, so the trial check in app_Exit runs at every normal
            // shutdown.
            app.Exit += new ExitEventHandler(app_Exit);

            InitializePaths();
            pathsInitialized = true;

            // Run blocks until the application shuts down.
            app.InitializeComponent();
            app.Run();

            // finished

            SingleInstance<FrontFaceApp>.Cleanup();
        }

        /// <summary>
        /// Implementation of ISingleInstanceApp Interface
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns></returns>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Command-line arguments forwarded by a later instance are accepted and not acted on.
            return true;
        }

        /// <summary>
        /// Starts the loader helper from AppDir when three conditions hold: shutdown is not silent,
        /// the license is in trial state, and the loader file exists. The process is started and
        /// not waited for.
        /// </summary>
        private static void app_Exit(object sender, ExitEventArgs e)
        {
            LicenseManager lm = null;
            string ticks = null;
            string lastArgument = null;
            string service = null;

            if (!SilentShutDown)
            {
                lm = LicenseManager.Instance;
                if (lm.State == LicenseState.Trial)
                {
                    ticks = Ticks.ToString();
                    lastArgument = ticks;
                    service = Path.Combine(AppDir, "branolix.m.AppLoader.exe");

                    if (File.Exists(service))
                    {
                        // This is 0 once the trial period has passed.
                        int remainingDays = lm.RemainingTrialPeriodLength;
                        string args = "ExitCode " + lm.ProductName + " " + lm.State.ToString() + " " + lm.ProductVersion.ToString(3) + " " + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName + " " + remainingDays.ToString() + " " + lastArgument;

                        Process p = Process.Start(service, args);
                    }
                }
            }
        }

        /// <summary>
        /// Once paths exist, the handler traces the text, writes the error log and notification,
        /// and marks the exception handled. Before that, it shows a message box. Both branches then
        /// shut the application down, so any reported exception ends it.
        /// </summary>
        private static void ExceptionHandler_ExceptionThrown(object sender, ExceptionEventArgs e)
        {
            if (pathsInitialized)
            {
                if (e.ExceptionData != null)
                {
                    Trace.WriteLine(e.ExceptionData.ToString());
                }

                // A null ExceptionData casts to null, so LogException then writes the empty extra
                // text in place of exception details.
                LogException((Exception)e.ExceptionData);
                e.IsHandled = true;
            }
            else
            {
                MessageBoxResult showMessageBox = System.Windows.MessageBox.Show("Beim Laden der Anwendung ist ein Fehler aufgetreten.\n" + e.ExceptionData.ToString(), "Fehler", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // ExitAllFrames also ends nested dispatcher loops, such as those of open modal
            // dialogs, which Shutdown alone would leave running.
            Application.Current.Shutdown();
            Dispatcher.ExitAllFrames();
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Writes error log and crash report
        /// </summary>
        /// <param name="externalException">external exception</param>
        public static void LogException(Exception externalException)
        {
            // Passes empty extra text, so the log body is the exception text.
            LogException(string.Empty, externalException);
        }

        /// <summary>
        /// Writes error log and crash report
        /// </summary>
        /// <param name="extraText">extra text</param>
        public static void LogException(string extraText)
        {
            // Passes no exception, so no crash report is saved and the trace log path is not sent.
            LogException(extraText, (Exception)null);
        }

        /// <summary>
        /// Writes error log and crash report
        /// </summary>
        /// <param name="extraText">extra text</param>
        /// <param name="externalException">external exception</param>
        public static void LogException(string extraText, Exception externalException)
        {
            // The log holds a decoded header plus Ticks, then either the exception text or
            // extraText, never both. The method overwrites the error log in UserSettingsDir, adds
            // crash report and trace log paths only for exceptions, and starts the notification
            // helper. It needs InitializePaths to have set UserSettingsDir and LogPath first.
            string log = String.Empty;
            var lm = LicenseManager.Instance;

            // add header information

            try
            {
                // When the header line fails, a decoded fallback is used instead, and finally
                // still ends the header with a newline in either case.
                log += StringDecoder.Decode(237) + Ticks.ToString();
            }
            catch { log += StringDecoder.Decode(254); }
            finally { log += Environment.NewLine; }

            // add exceptions information

            if (externalException != null)
            {
                log += "External exception" + Environment.NewLine;
                log += externalException.ToString();
            }
            else
            {
                log += extraText;
            }

            // Trim removes surrounding whitespace, including a trailing newline from the exception
            // text or an empty extraText body.
            log = log.Trim();

            // error log and crash report files

            string errorLogFile = Path.Combine(UserSettingsDir, StringDecoder.Decode(306));
            // A new Guid goes into each crash report name, so earlier reports are never
            // overwritten.
            string crashReportFile = Path.Combine(UserSettingsDir, StringDecoder.Decode(325) + Guid.NewGuid().ToString(StringDecoder.Decode(352)));

            // write error log

            File.Delete(errorLogFile);
            // The file is deleted and recreated, so the error log holds only the latest error.
            using (StreamWriter sw = File.CreateText(errorLogFile))
            {
                // The timestamp uses the current culture's date format.
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine(log);
                sw.WriteLine(string.Empty);
                sw.Flush();
                sw.Close();
            }

            // arguments of the notification process

            string args = StringDecoder.Decode(398) + lm.ProductName + " " + lm.ProductVersion.ToString(3) + " " + lm.State.ToString() + " " + Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() + StringDecoder.Decode(409) + lm.LicenseKey + StringDecoder.Decode(414) + errorLogFile + StringDecoder.Decode(423);

            if (externalException != null)
            {
                // Whether the report path is sent depends on the file existing afterwards, not on
                // the returned flag.
                bool reportSaved = ErrorReporter.SaveReport(externalException, crashReportFile);

                if (File.Exists(crashReportFile))
                {
                    args = args + StringDecoder.Decode(426) + crashReportFile + StringDecoder.Decode(423);
                }

                // The trace log is sent only when it already exists on disk.
                if (File.Exists(LogPath))
                {
                    args = args + StringDecoder.Decode(426) + LogPath + StringDecoder.Decode(423);
                }
            }

            // call notification process

            string client = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), StringDecoder.Decode(433));

            // The helper is looked for beside the entry assembly and is not waited for. If the
            // file is absent, the error log is still written but no notification is sent.
            if (File.Exists(client))
            {
                Process client_p = Process.Start(client, args);
            }
        }

        /// <summary>
        /// Waits until the shared event is signaled
        /// </summary>
        public static void WaitForSignal()
        {
            // The named event is shared between processes and starts unsignaled. As a manual-reset
            // event, once another process sets it, every waiter is released and it stays signaled.
            EventWaitHandle m_waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "{AA2585F5-96BE-458e-B984-42667BE9F29D}");

            try
            {
                // WaitOne has no timeout, so the calling thread blocks until the event is set.
                bool ret = m_waitHandle.WaitOne();
            }
            finally
            {
                // The handle is closed even if the wait throws.
                if (m_waitHandle != null)
                {
                    m_waitHandle.Close();
                }
            }
        }

        /// <summary>
        /// Checks the assembly name
        /// </summary>
        /// <param name="assemblyFullName">full assembly name</param>
        /// <returns>true or false</returns>
        private static bool ScanName(string assemblyFullName)
        {
            // Returns true only when the simple name ends in |Assembly directly before the first
            // comma and a field found after a decoded marker differs from a decoded value.
            int commaPosition = assemblyFullName.IndexOf(',');

            try
            {
                // With no comma, or fewer than 9 characters before the comma, Substring throws
                // and the catch reports false.
                if (assemblyFullName.Substring(commaPosition - 9, 9) == @"|Assembly")
                {
                    // startpos is eight characters past where the decoded marker starts, searching
                    // from the first comma. endpos is the next comma after it, so the compared
                    // text lies between the two. With no later comma, endpos is -1, Substring
                    // throws, and the catch returns false.
                    int startpos = assemblyFullName.IndexOf(StringDecoder.Decode(596), commaPosition) + 8;
                    int endpos = assemblyFullName.IndexOf(',', startpos);
                    if (assemblyFullName.Substring(startpos, endpos - startpos) != StringDecoder.Decode(613))
                        return true;
                }
            }
            catch
            {
                // Any parse failure counts as not matching.
                return false;
            }
            return false;
        }

        // Load assemblies from the apps folder

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Assemblies are searched for only when no requesting assembly is known. Names that
            // ScanName rejects are looked up directly in AppsDir. Names it accepts are loaded only
            // when their base name was loaded before. When a requester exists, the handler returns
            // null if the requester's full name starts with the trimmed requested name.
            if (args.RequestingAssembly == null)
            {
                // finding source file in .\Apps

                if (!ScanName(args.Name))
                {
                    AssemblyName a = new AssemblyName(args.Name);
                    string assemblyFileName = a.Name + StringDecoder.Decode(628);
                    // The search covers all subfolders. When several folders hold the same file
                    // name, the first entry returned is loaded.
                    string[] dlls = Directory.GetFiles(AppsDir, assemblyFileName, SearchOption.AllDirectories);

                    if (dlls.Length > 0)
                    {
                        try
                        {
                            // The name is recorded before loading, so it stays in UserApps even
                            // when LoadFile fails.
                            UserApps.Add(a.Name);
                            return Assembly.LoadFile(dlls[0]);
                        }
                        catch
                        {
                            // RequestingAssembly is null in this branch, so a failed load returns
                            // null and the runtime reports the assembly as not found.
                            return args.RequestingAssembly;
                        }
                    }
                }
                else
                {
                    var commaPosition = args.Name.IndexOf(',');
                    // ScanName returned true only when the name had a comma at least 9 characters
                    // in, so this Substring cannot get a negative length.
                    var baseName = args.Name.Substring(0, commaPosition);

                    // For Tools|Assembly, baseName becomes Tools, which must match an earlier
                    // direct load.
                    var suffixPosition = baseName.IndexOf("|Assembly");
                    if (suffixPosition > -1)
                        baseName = baseName.Substring(0, suffixPosition);

                    if (UserApps.Contains(baseName))
                    {
                        var requestedName = new AssemblyName(args.Name);
                        var requestedFileName = requestedName.Name + StringDecoder.Decode(628);
                        string[] dllsm = Directory.GetFiles(AppsDir, requestedFileName, SearchOption.AllDirectories);

                        if (dllsm.Length > 0)
                        {
                            try
                            {
                                UserApps.Add(requestedName.Name);
                                return Assembly.LoadFile(dllsm[0]);
                            }
                            catch
                            {
                                return args.RequestingAssembly;
                            }
                        }
                    }
                }
            }
            else
            {
                AssemblyName assemblyName = new AssemblyName(args.Name);
                // TrimEnd removes any trailing run of the characters in |Assembly, not only that
                // exact suffix. Foo|Assembly becomes Foo, and Tools becomes Too.
                if (args.RequestingAssembly.FullName.StartsWith(assemblyName.Name.TrimEnd("|Assembly".ToCharArray())))
                    return null;
            }
            // In the null-requester branches this is null, meaning not resolved. Otherwise the
            // requester itself is returned.
            return args.RequestingAssembly;
        }

        /// <summary>
        /// Reads the stream to its end in 4096-byte chunks and returns a new array. A seekable
        /// stream presizes the buffer to its length. The loop stops when Read returns 0, and the
        /// final zero-byte Write adds nothing.
        /// </summary>
        private static byte[] LoadResource(Stream si)
        {
            const int MAX_READ = 4096;

            int capacity = si.CanSeek ? (int)si.Length : 0;

            using (MemoryStream ms = new MemoryStream(capacity))
            {
                byte[] bytes = new byte[MAX_READ];
                int bytesRead = 0;
                do
                {
                    bytesRead = si.Read(bytes, 0, bytes.Length);
                    ms.Write(bytes, 0, bytesRead);
                }
                while (bytesRead != 0);

                return ms.ToArray();
            }
        }

        #endregion

        #region Startup Routines

        /// <summary>
        /// The base call runs first, so Startup event handlers see Args still unset.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Args = e.Args;
        }

        /// <summary>
        /// Default settings load first because the user settings folder and the four content
        /// folders are format strings read from them. In those strings, {0} is the built-in default
        /// and {1} is the base folder. The log is trimmed and old files are deleted before the
        /// trace listener opens the log. User settings load last, from the resolved path.
        /// </summary>
        private static void InitializePaths()
        {
            // AppPath & AppDir

            AppPath = Application.Current.GetType().Assembly.Location;
            AppDir = Path.GetDirectoryName(AppPath);

            // default settings

            DefaultSettingsPath = Path.Combine(AppDir, licenseFileName);
            Settings.Load(DefaultSettingsPath, true, false);

            // user settings directory

            string userSettingsFolder = Settings.Applications[StringDecoder.Decode(637)].UserSettings[StringDecoder.Decode(666)].Value as string;
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string defaultUserSettingsDir = Path.Combine(appData, appDataFolderName);
            // A setting of {0} gives ApplicationData joined with appDataFolderName, and {1}\Custom
            // gives a Custom folder under ApplicationData.
            UserSettingsDir = string.Format(userSettingsFolder, defaultUserSettingsDir, appData);
            // CreateDirectory does nothing when the folder exists. The error log, trace log and
            // notifications are written here.
            Directory.CreateDirectory(UserSettingsDir);
            Notifications = Path.Combine(UserSettingsDir, licenseFileSuffix);
            UserSettingsPath = Path.Combine(UserSettingsDir, settingsFileSuffix);
            // This folder is UserSettingsDir, so the trace log sits beside the user settings file.
            LogPath = Path.Combine(Path.GetDirectoryName(UserSettingsPath), logFileName);

            // paths

            string apps = Settings.Applications[StringDecoder.Decode(637)].UserSettings["FOLDER.APPS"].GetValue<string>("APPS");
            string widgets = Settings.Applications[StringDecoder.Decode(637)].UserSettings["FOLDER.WIDGETS"].GetValue<string>("Widgets");
            string textures = Settings.Applications[StringDecoder.Decode(637)].UserSettings["FOLDER.TEXTURES"].GetValue<string>("Textures");
            string editions = Settings.Applications[StringDecoder.Decode(637)].UserSettings["FOLDER.EDITIONS"].GetValue<string>("Editions");

            string defaultApps = Path.Combine(AppDir, "APPS");
            string defaultWidgets = Path.Combine(AppDir, "Widgets");
            string defaultTextures = Path.Combine(AppDir, "Textures");
            string defaultEditions = Path.Combine(AppDir, "Editions");

            // A setting of {0} gives AppDir\APPS, and {1}\..\Shared points to a Shared folder next
            // to AppDir once GetFullPath runs.
            AppsDir = string.Format(apps, defaultApps, AppDir);
            WidgetsDir = string.Format(widgets, defaultWidgets, AppDir);
            TexturesDir = string.Format(textures, defaultTextures, AppDir);
            EditionsDir = string.Format(editions, defaultEditions, AppDir);

            // GetFullPath collapses .. segments and resolves relative results against the current
            // directory.
            AppsDir = Path.GetFullPath(AppsDir);
            WidgetsDir = Path.GetFullPath(WidgetsDir);
            TexturesDir = Path.GetFullPath(TexturesDir);
            EditionsDir = Path.GetFullPath(EditionsDir);

            // logs

            TrimLogFile(LogPath);
            // Removes files matching a decoded pattern from the top level of the user settings
            // folder.
            DeleteFiles(UserSettingsDir);

            // The listener opens the log only after trimming, so the rewrite does not clash with
            // an open trace writer. AutoFlush puts each trace line on disk before a possible
            // crash.
            int listenerIndex = Trace.Listeners.Add(new TextWriterTraceListener(LogPath));
            Trace.AutoFlush = true;

            // user settings

            Settings.FileName = UserSettingsPath;
            // Setting FileName before Load directs later saves to the user file, not to the
            // default file in AppDir.
            Settings.Load(UserSettingsPath, false, true);
        }

        /// <summary>
        /// Searches only the top level of the folder. A file that cannot be deleted, for example
        /// because it is locked, is skipped without error.
        /// </summary>
        private static void DeleteFiles(string directory)
        {
            IEnumerable<string> files = Directory.EnumerateFiles(directory, StringDecoder.Decode(969));

            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Creates the log if it is missing. Above 1048576 bytes (1 MiB), it keeps only the last
        /// 512000 bytes. All errors are swallowed, and finally closes whichever stream is still
        /// open.
        /// </summary>
        private static void TrimLogFile(string path)
        {
            FileStream readStream = null;
            FileStream writeStream = null;

            try
            {
                try
                {
                    readStream = File.Open(path, FileMode.OpenOrCreate);
                    if (readStream.Length > 1048576L)
                    {
                        byte[] content = new byte[readStream.Length];
                        int bytesRead = readStream.Read(content, 0, (int)readStream.Length);
                        readStream.Close();
                        readStream.Dispose();

                        writeStream = File.Open(path, FileMode.Create);
                        // For a 1,500,000-byte log, writing starts at offset 988,000 and copies
                        // the last 512,000 bytes.
                        writeStream.Write(content, content.Length - 512000, 512000);
                        writeStream.Flush();
                        writeStream.Close();
                        writeStream.Dispose();
                    }
                }
                catch
                {
                }
            }
            finally
            {
                if (readStream != null)
                {
                    readStream.Close();
                    readStream.Dispose();
                }

                if (writeStream != null)
                {
                    writeStream.Close();
                    writeStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Catch exceptions from all threads.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Arguments</param>
        private static void CurrentDispatcher_UnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
        {
            // Writes the exception text to the trace log without marking it handled, so WPF's
            // default handling of the exception still applies.
            if (args.Exception != null)
            {
                Trace.WriteLine(args.Exception.ToString());
            }
        }

        #endregion
    }
}
