/*
 * Wraps an enumerator so that its user holds a monitor on a shared lock object for the
 * enumerator's whole lifetime: the constructor enters the monitor and Dispose exits it. MoveNext,
 * Reset and Current pass straight through to the inner enumerator.
 */
namespace branolix.m.Common
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Threading;

    public class SafeEnumerator<T> : IEnumerator<T>
    {
        private readonly IEnumerator<T> _inner;

        private readonly object _lock;

        public SafeEnumerator(IEnumerator<T> inner, object @lock)
        {
            _inner = inner;
            _lock = @lock;
            // The lock stays held across every MoveNext, so other code locking the same object
            // blocks until Dispose. Monitor requires the exit on the thread that entered, so
            // dispose on the creating thread.
            Monitor.Enter(_lock);
        }

        public void Dispose()
        {
            // Only releases the lock taken in the constructor; the inner enumerator is not
            // disposed here.
            Monitor.Exit(_lock);
        }

        public bool MoveNext()
        {
            return _inner.MoveNext();
        }

        public void Reset()
        {
            _inner.Reset();
        }

        public T Current
        {
            get
            {
                return _inner.Current;
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }
    }
}
