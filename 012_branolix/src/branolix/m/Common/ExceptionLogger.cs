using System;

namespace branolix.m.Common
{
    /// <summary>
    /// Logs an exception that a caller rethrows, with the values that were in play where it was
    /// caught.
    /// </summary>
    public static class ExceptionLogger
    {
        public static void LogException(Exception exception, params object[] context)
        {
            ExceptionHandling.HandleTechnicalException(exception + Environment.NewLine + string.Join(", ", context));
        }
    }
}
