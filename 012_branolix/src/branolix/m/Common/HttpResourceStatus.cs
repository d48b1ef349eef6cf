namespace branolix.m.Common
{
    /// <summary>
    /// Result of WebUtilities.GetHttpResourceStatus: changed since last seen, unchanged, or not
    /// decidable.
    /// </summary>
    public enum HttpResourceStatus
    {
        Undefined,
        Modified,
        Current
    }
}
