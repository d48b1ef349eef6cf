namespace branolix.m.Common
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// List that several threads add to and remove from; the list itself is the lock, and each
    /// enumeration holds it until it ends, so removing the found item and leaving the loop is safe.
    /// </summary>
    public class SafeList<T> : IEnumerable<T>
    {
        private readonly List<T> _list = new List<T>();

        public void Add(T item)
        {
            lock (this)
            {
                _list.Add(item);
            }
        }

        public bool Remove(T item)
        {
            lock (this)
            {
                return _list.Remove(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Locked already while the inner enumerator is made, so no change slips in before it.
            lock (this)
            {
                return new SafeEnumerator<T>(_list.GetEnumerator(), this);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
