namespace branolix.Common.Gui
{
    /// <summary>
    /// Receives the command line arguments of a later instance of the application.
    /// </summary>
    public delegate void NewInstanceHandler(string[] args);

    /// <summary>
    /// The form of a single-instance application: SingleInstance hands itself to it and calls
    /// SecondInstanceStarted, on a remoting thread, when another instance starts.
    /// </summary>
    public interface ISingleInstanceForm
    {
        SingleInstance SingleInstance { get; set; }

        void SecondInstanceStarted(string[] args);
    }
}
