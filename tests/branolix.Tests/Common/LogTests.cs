/*
 * Log is checked to write through System.Diagnostics.Trace with the level name in front,
 * formatting a line only when it has arguments.
 */
using System.Diagnostics;
using System.IO;
using Xunit;
using ShellLog = branolix.m.Log.Log;

namespace branolix.Tests.Common
{
    public class LogTests
    {
        [Fact]
        public void LinesReachTheTraceListenersWithTheirLevelAndOnlyLinesWithArgumentsAreFormatted()
        {
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            // Trace.Listeners is process-wide, so the listener is removed in finally to keep other
            // tests from writing into it.
            Trace.Listeners.Add(listener);
            try
            {
                ShellLog.Verbose("Loading the user interface {0}", "UI.dll");
                // These braces are not a valid format item, so string.Format would throw on them.
                // A line without arguments has to pass through as it is.
                ShellLog.Error("System.Exception: {not a placeholder}");
                // Flushed before reading, since the listener's writer may still hold the text.
                listener.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            string text = output.ToString();
            Assert.Contains("Verbose: Loading the user interface UI.dll", text);
            Assert.Contains("Error: System.Exception: {not a placeholder}", text);
        }
    }
}
