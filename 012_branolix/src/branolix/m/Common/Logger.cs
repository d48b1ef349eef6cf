using System.Diagnostics;

namespace branolix.m.Common
{
    /// <summary>
    /// Writes a line to the trace listeners the host sets up (the shell's log file).
    /// </summary>
    public static class Logger
    {
        public static void Log(string message, params object[] args)
        {
            Trace.WriteLine(args.Length == 0 ? message : string.Format(message, args));
        }
    }
}
