/*
 * Wraps a sequence so that each enumeration of it holds the supplied lock object from the moment
 * an enumerator is created until that enumerator is disposed.
 */
namespace branolix.m.Common
{
    using System.Collections;
    using System.Collections.Generic;

    public class SafeEnumerable<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> _inner;

        private readonly object _lock;

        public SafeEnumerable(IEnumerable<T> inner, object @lock)
        {
            _lock = @lock;
            _inner = inner;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Each call builds a new SafeEnumerator, which enters the lock at once; a foreach loop
            // disposes it at the end and so releases the lock.
            return new SafeEnumerator<T>(_inner.GetEnumerator(), _lock);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
