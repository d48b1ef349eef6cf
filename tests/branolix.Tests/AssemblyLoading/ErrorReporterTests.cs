/*
 * SaveReport is checked to write an exception, with its inner exception and stack trace, to a
 * given path and to return whether it could, inside a fresh temp folder removed afterwards.
 */
using System;
using System.IO;
using AssemblyLoading;
using Xunit;

namespace branolix.Tests.AssemblyLoading
{
    public class ErrorReporterTests
    {
        [Fact]
        public void SaveReportWritesTheExceptionAndFailsWhereNoFileCanBeWritten()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            try
            {
                Exception exception;
                try
                {
                    // Thrown and caught so the exception carries a stack trace, which names this
                    // test method as checked below.
                    throw new InvalidOperationException("outer", new ArgumentException("inner cause"));
                }
                catch (Exception e)
                {
                    exception = e;
                }
                string report = Path.Combine(folder, "crash.txt");

                Assert.True(ErrorReporter.SaveReport(exception, report));
                string text = File.ReadAllText(report);
                Assert.Contains("outer", text);
                Assert.Contains("inner cause", text);
                Assert.Contains(nameof(SaveReportWritesTheExceptionAndFailsWhereNoFileCanBeWritten), text);

                // The "missing" folder is never created, so no file can be written there and
                // SaveReport returns false rather than throwing.
                Assert.False(ErrorReporter.SaveReport(exception, Path.Combine(folder, "missing", "crash.txt")));
            }
            finally
            {
                // The recursive delete also removes the report, even when an assertion failed.
                Directory.Delete(folder, true);
            }
        }
    }
}
