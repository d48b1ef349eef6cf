namespace branolix.m.Common
{
    using System.Diagnostics;

    /// <summary>
    /// Reports technical failures that the caller recovers from; they go to the trace listeners
    /// the host sets up (the shell's log file).
    /// </summary>
    public static class ExceptionHandling
    {
        public static void HandleTechnicalException(string message)
        {
            Trace.TraceError(message);
        }
    }
}
