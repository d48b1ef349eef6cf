// Stand-in for the runtime that a build tool wove into 024 (namespace Events) and 027 (namespace
// Exporter): its crash reporter only traces the exception and the values handed with it (the
// callers rethrow), its hidden-string accessor Localizer returns the token "s" + n and decodes
// nothing (DECISIONS.md section 3), and StreamHelper reads a resource stream into memory.
using System;
using System.Diagnostics;
using System.IO;

namespace Exporter
{
    public static class ErrorReporter
    {
        public static void Error(Exception e, params object[] values)
        {
            Trace.TraceError("{0} ({1})", e, string.Join(", ", values ?? new object[0]));
        }
    }

    public static class Localizer
    {
        public static string GetString(int n)
        {
            return "s" + n;
        }
    }

    public static class StreamHelper
    {
        /// <summary>
        /// The bytes of the stream from offset to its end.
        /// </summary>
        public static byte[] GetBytesFromStream(int offset, Stream stream)
        {
            stream.Position = offset;
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}

namespace Events
{
    public static class ErrorReporter
    {
        public static void Report(Exception e, params object[] values)
        {
            Exporter.ErrorReporter.Error(e, values);
        }
    }
}

// The same crash reporter as woven into 018 branolix.Market.
namespace Support
{
    public static class ExceptionReporter
    {
        public static void Report(Exception e, params object[] values)
        {
            Exporter.ErrorReporter.Error(e, values);
        }
    }
}
