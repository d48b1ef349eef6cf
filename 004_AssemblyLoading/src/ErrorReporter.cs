using System;
using System.IO;
using System.Windows.Threading;

namespace AssemblyLoading
{
    public delegate void ExceptionThrownHandler(object sender, ExceptionEventArgs e);

    /// <summary>
    /// An exception that no handler caught; a receiver that has dealt with it sets IsHandled.
    /// </summary>
    public class ExceptionEventArgs : EventArgs
    {
        public object ExceptionData { get; set; }

        public bool IsHandled { get; set; }
    }

    /// <summary>
    /// The crash reporter: tells its receivers of each exception that nothing caught, and writes
    /// the crash report that goes with the feedback. An exception of the thread that first uses
    /// it (the program's UI thread) comes through that thread's dispatcher, where IsHandled keeps
    /// it from ending the process; one of another thread comes through the AppDomain.
    /// </summary>
    public static class ErrorReporter
    {
        static ErrorReporter()
        {
            AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs e) { Raise(sender, e.ExceptionObject); };
            Dispatcher.CurrentDispatcher.UnhandledException += delegate(object sender, DispatcherUnhandledExceptionEventArgs e) { e.Handled = Raise(sender, e.Exception); };
        }

        public static event ExceptionThrownHandler ExceptionThrown;

        /// <summary>
        /// Writes the report: the time, the system and the exception with its inner exceptions and
        /// stack traces. False when the file cannot be written.
        /// </summary>
        public static bool SaveReport(Exception exception, string path)
        {
            try
            {
                File.WriteAllText(path, DateTime.Now + Environment.NewLine + Environment.OSVersion + ", CLR " + Environment.Version + Environment.NewLine + exception);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static bool Raise(object sender, object exception)
        {
            ExceptionEventArgs e = new ExceptionEventArgs();
            e.ExceptionData = exception;
            ExceptionThrownHandler handler = ExceptionThrown;
            if (handler != null)
                handler(sender, e);
            return e.IsHandled;
        }
    }
}
