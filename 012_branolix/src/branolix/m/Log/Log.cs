using branolix.m.Common;

namespace branolix.m.Log
{
    /// <summary>
    /// The shell's log: each line goes, marked with its level, to the trace listeners that the
    /// host sets up (the shell adds its log file). A line with arguments is a format string.
    /// </summary>
    public static class Log
    {
        public static void Verbose(string format, params object[] args)
        {
            Write("Verbose", format, args);
        }

        public static void Info(string format, params object[] args)
        {
            Write("Info", format, args);
        }

        public static void Error(string format, params object[] args)
        {
            Write("Error", format, args);
        }

        public static void Default(string format, params object[] args)
        {
            Write("Default", format, args);
        }

        private static void Write(string level, string format, object[] args)
        {
            Logger.Log(level + ": " + format, args);
        }
    }
}
