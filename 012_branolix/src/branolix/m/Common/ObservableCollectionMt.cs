namespace branolix.m.Common
{
    /// <summary>
    /// The multithreaded observable list under the name the notification store and the shells
    /// use; the work is SafeObservable's.
    /// </summary>
    public class ObservableCollectionMt<T> : SafeObservable<T>
    {
    }
}
