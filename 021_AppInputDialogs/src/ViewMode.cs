namespace App.InputDialogs
{
    /// <summary>
    /// How much of the browser's toolbar shows; Compact and Minimal switch it to a smaller
    /// visual state.
    /// </summary>
    public enum ViewMode
    {
        Standard,
        Compact,
        Minimal
    }

    /// <summary>
    /// How the program was asked to start (--force-restart "1": LoadedState, "true": SavedState).
    /// </summary>
    public enum BrowseMode
    {
        Normal,
        LoadedState,
        SavedState
    }
}
