namespace branolix.m.Interop
{
    /// <summary>
    /// The notification of foreground-window changes, one per process. The shell stops it when
    /// its window closes; nothing in the shell starts it, so there is nothing to stop.
    /// </summary>
    public class ForegroundNotification
    {
        private static readonly ForegroundNotification instance = new ForegroundNotification();

        public static ForegroundNotification getInstance()
        {
            return instance;
        }

        /// <returns>false: it was not running</returns>
        public bool stop()
        {
            return false;
        }
    }
}
