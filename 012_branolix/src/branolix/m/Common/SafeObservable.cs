/*
 * Provides a list that raises CollectionChanged and can be called from any thread: mutations run
 * on the dispatcher of the thread that constructed it, while reads run directly on the caller's
 * thread. Add, Clear, Insert, RemoveAt and the indexer setter queue their work with BeginInvoke
 * when called from another thread and return before it runs, whereas Remove blocks with Invoke so
 * it can return a result. Every public member except IsReadOnly goes through one ReaderWriterLock.
 * The private Locked methods take the writer lock, change the list and raise the event while still
 * holding it, so handlers see the list already in its new state.
 */
namespace branolix.m.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;

    public class SafeObservable<T> : IList<T>, INotifyCollectionChanged
    {
        /// <summary>
        /// Captured once at construction; the public mutators compare against its thread to decide
        /// whether to run directly or marshal.
        /// </summary>
        private Dispatcher _currentDispatcher;

        /// <summary>
        /// Backing delegate for CollectionChanged; the synchronized accessors lock on this
        /// instance, while the Locked methods read the delegate under the writer lock.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChanged;

        private IList<T> _list = new List<T>();

        /// <summary>
        /// Every Acquire call below passes -1, meaning wait with no timeout.
        /// </summary>
        private ReaderWriterLock _lock = new ReaderWriterLock();

        public SafeObservable()
        {
            // The constructing thread's dispatcher becomes the target of all later mutations, so
            // the thread chosen here decides where change events are raised.
            _currentDispatcher = Dispatcher.CurrentDispatcher;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _collectionChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _collectionChanged -= value;
            }
        }

        public void Add(T item)
        {
            // Off the dispatcher thread the add is only queued, so a Count or Contains issued
            // right after Add may not yet see the item.
            if (Thread.CurrentThread == _currentDispatcher.Thread)
            {
                this.AddLocked(item);
            }
            else
            {
                _currentDispatcher.BeginInvoke(new Action(() => this.AddLocked(item)));
            }
        }

        private void AddLocked(T item)
        {
            // Handlers run while the writer lock is held; ReaderWriterLock lets the writing thread
            // take reader locks, so a handler can read this list, but readers on other threads
            // wait.
            _lock.AcquireWriterLock(-1);

            _list.Add(item);

            if (_collectionChanged != null)
            {
                // The Add event carries no index; the item was appended, so it sits at the end.
                _collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            }

            _lock.ReleaseWriterLock();
        }

        public void Clear()
        {
            if (Thread.CurrentThread == _currentDispatcher.Thread)
            {
                this.ClearLocked();
            }
            else
            {
                _currentDispatcher.BeginInvoke(new Action(() => this.ClearLocked()));
            }
        }

        private void ClearLocked()
        {
            _lock.AcquireWriterLock(-1);

            _list.Clear();

            if (_collectionChanged != null)
            {
                // Clear is reported as Reset, which tells bound views to re-read the whole list.
                _collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            _lock.ReleaseWriterLock();
        }

        public bool Contains(T item)
        {
            _lock.AcquireReaderLock(-1);

            var result = _list.Contains(item);

            _lock.ReleaseReaderLock();

            return result;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Takes the writer lock although it only reads, so a copy excludes readers as well as
            // writers.
            _lock.AcquireWriterLock(-1);

            _list.CopyTo(array, arrayIndex);

            _lock.ReleaseWriterLock();
        }

        public int Count
        {
            get
            {
                _lock.AcquireReaderLock(-1);

                var result = _list.Count;

                _lock.ReleaseReaderLock();

                return result;
            }
        }

        public bool IsReadOnly
        {
            // Read without the lock; a List<T> seen through IList<T> reports false here.
            get { return _list.IsReadOnly; }
        }

        public bool Remove(T item)
        {
            if (Thread.CurrentThread == _currentDispatcher.Thread)
            {
                return this.RemoveLocked(item);
            }
            else
            {
                // Invoke waits until the dispatcher has run the removal, so its result is
                // returned to the caller.
                var operation =
                    this._currentDispatcher.Invoke(
                        DispatcherPriority.Normal,
                        new Func<T, bool>(RemoveLocked),
                        item);

                // Invoke returns RemoveLocked's boxed bool; a null result is treated as not
                // removed.
                if (operation != null)
                {
                    return (bool)operation;
                }

                return false;
            }
        }

        private bool RemoveLocked(T item)
        {
            _lock.AcquireWriterLock(-1);

            int index = _list.IndexOf(item);

            // An absent item returns early, so a miss raises no event.
            if (index == -1)
            {
                _lock.ReleaseWriterLock();

                return false;
            }

            var result = _list.Remove(item);

            if (result && _collectionChanged != null)
            {
                // Removal is reported as Reset rather than Remove, so views re-read the list
                // instead of being told the removed index.
                _collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            _lock.ReleaseWriterLock();

            return result;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Returns an enumerator over a copy taken under the reader lock, so a write during
            // iteration does not affect it.
            _lock.AcquireReaderLock(-1);

            var snapshot = _list.ToList();

            _lock.ReleaseReaderLock();

            return snapshot.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            _lock.AcquireReaderLock(-1);

            var result = _list.IndexOf(item);

            _lock.ReleaseReaderLock();

            return result;
        }

        public void Insert(int index, T item)
        {
            if (Thread.CurrentThread == _currentDispatcher.Thread)
            {
                this.InsertLocked(index, item);
            }
            else
            {
                // The index is captured now but applied when the dispatcher runs, so mutations
                // queued earlier can shift which position it refers to.
                _currentDispatcher.BeginInvoke(new Action(() => this.InsertLocked(index, item)));
            }
        }

        private void InsertLocked(int index, T item)
        {
            _lock.AcquireWriterLock(-1);

            _list.Insert(index, item);

            if (_collectionChanged != null)
            {
                // Unlike AddLocked, this event carries the index, because an inserted item need
                // not be at the end.
                _collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            }

            _lock.ReleaseWriterLock();
        }

        public void RemoveAt(int index)
        {
            if (Thread.CurrentThread == _currentDispatcher.Thread)
            {
                this.RemoveAtLocked(index);
            } 
            else
            {
                _currentDispatcher.BeginInvoke(new Action(() => this.RemoveAtLocked(index)));
            }
        }

        private void RemoveAtLocked(int index)
        {
            _lock.AcquireWriterLock(-1);

            // An index at or past Count is dropped silently: with 3 items, RemoveAt(3) returns
            // with no change and no event. Negative indexes are not checked here and go to
            // List.RemoveAt.
            if (_list.Count == 0 || _list.Count <= index)
            {
                _lock.ReleaseWriterLock();

                return;
            }

            _list.RemoveAt(index);
        
            if (_collectionChanged != null)
            {
                // Reported as Reset, as in RemoveLocked.
                _collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            _lock.ReleaseWriterLock();
        }

        public T this[int index]
        {
            get
            {
                _lock.AcquireReaderLock(-1);

                // The getter does no range check of its own; the list's own check applies.
                var result = _list[index];

                _lock.ReleaseReaderLock();

                return result;
            }

            // The setter runs on the dispatcher thread like the other mutations and raises a
            // Replace CollectionChanged, so bound views see replacements.
            set
            {
                if (Thread.CurrentThread == _currentDispatcher.Thread)
                {
                    this.SetLocked(index, value);
                }
                else
                {
                    _currentDispatcher.BeginInvoke(new Action(() => this.SetLocked(index, value)));
                }
            }
        }

        private void SetLocked(int index, T value)
        {
            _lock.AcquireWriterLock(-1);

            // Out-of-range writes are dropped silently, as in RemoveAtLocked.
            if (_list.Count == 0 || _list.Count <= index)
            {
                _lock.ReleaseWriterLock();

                return;
            }

            // The old item is read first so the Replace event can carry both the new and the old
            // value at the index.
            var oldItem = _list[index];

            _list[index] = value;

            if (_collectionChanged != null)
            {
                _collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
            }

            _lock.ReleaseWriterLock();
        }
    }
}
