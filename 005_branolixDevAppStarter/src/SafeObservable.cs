/*
 * Wraps a List<T> behind a ReaderWriterLock and raises CollectionChanged for a list bound to the
 * thread that built it. Add, Clear, Insert, Remove and RemoveAt run inline on that dispatcher
 * thread and otherwise are queued with BeginInvoke to run there later. Reads such as Contains,
 * Count, IndexOf and the indexer getter take the reader lock on whichever thread calls them. The
 * private mutators take the writer lock and raise the event before releasing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Collections.Specialized;

namespace branolix.Dev.AppStarter
{
    public class SafeObservable<T> : IList<T>, INotifyCollectionChanged
    {
        /// <summary>
        /// Dispatcher of the constructing thread; Add, Clear, Insert, Remove and RemoveAt compare
        /// the caller against its Thread to decide whether to run inline or queue.
        /// </summary>
        private Dispatcher _d;
        private NotifyCollectionChangedEventHandler _observers;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Lock-free subscribe: read the current delegate, try to swap in the combined one, and
            // retry when CompareExchange reports another thread changed _observers meanwhile;
            // delegates are immutable, so n + value is a fresh instance.
            add
            {
                NotifyCollectionChangedEventHandler o = _observers;
                NotifyCollectionChangedEventHandler n;
                do
                {
                    n = o;
                    o = Interlocked.CompareExchange(ref _observers, n + value, n);
                } while (o != n);
            }
            // Same retry loop as add, removing value from the delegate chain.
            remove
            {
                NotifyCollectionChangedEventHandler o = _observers;
                NotifyCollectionChangedEventHandler n;
                do
                {
                    n = o;
                    o = Interlocked.CompareExchange(ref _observers, n - value, n);
                } while (o != n);
            }
        }

        private IList<T> _list = new List<T>();
        /// <summary>
        /// Guards _list; every Acquire call here passes -1, meaning wait without timeout.
        /// </summary>
        private ReaderWriterLock _l = new ReaderWriterLock();

        public SafeObservable()
        {
            _d = Dispatcher.CurrentDispatcher;
        }

        public void Add(T item)
        {
            if (Thread.CurrentThread == _d.Thread)
            {                
                _Add(item);
            }
            else
            {
                // BeginInvoke queues the work and returns at once, so a caller on another thread
                // sees Count unchanged until the dispatcher runs the closure.
                _d.BeginInvoke(new Action(delegate()
                {
                    _Add(item);
                }));
            }
        }
        private void _Add(T item)
        {
            _l.AcquireWriterLock(-1);
            _list.Add(item);
            // Handlers run on the dispatcher thread while the writer lock is still held.
            if (_observers != null)
            {
                _observers(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            }
            _l.ReleaseWriterLock();
        }

        public void Clear()
        {
            if (Thread.CurrentThread == _d.Thread)
            {
                _Clear();
            }
            else
            {
                _d.BeginInvoke(new Action(delegate()
                {
                    _Clear();
                }));
            }
        }
        private void _Clear()
        {
            _l.AcquireWriterLock(-1);
            _list.Clear();
            if (_observers != null)
            {
                // Clear is reported as Reset, which carries no items.
                _observers(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            _l.ReleaseWriterLock();
        }

        public bool Contains(T item)
        {
            bool c;
            _l.AcquireReaderLock(-1);
            c = _list.Contains(item);
            _l.ReleaseReaderLock();
            return c;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Takes the writer lock, so the copy excludes readers as well as writers.
            _l.AcquireWriterLock(-1);
            _list.CopyTo(array, arrayIndex);
            _l.ReleaseWriterLock();
        }

        public int Count
        {
            get
            {
                int c;
                _l.AcquireReaderLock(-1);
                c = _list.Count;
                _l.ReleaseReaderLock();
                return c;
            }
        }

        public bool IsReadOnly
        {
            // The inner List<T> reports false through ICollection<T>, so the wrapper is never
            // read-only.
            get { return _list.IsReadOnly; }
        }

        public bool Remove(T item)
        {
            if (Thread.CurrentThread == _d.Thread)
            {
                return _Remove(item);
            }
            else
            {
                // Off the dispatcher thread the item is passed as the BeginInvoke argument to a
                // Func<T,bool>; a null operation or null Result yields false, otherwise the boxed
                // bool is unboxed.
                DispatcherOperation o = _d.BeginInvoke(new Func<T,bool>(delegate(T i)
                {
                    return _Remove(i);
                }), item);
                if (o == null || o.Result == null)
                {
                    return false;
                }
                return (bool)o.Result;
            }
        }
        private bool _Remove(T item)
        {
            int index;           
            bool r;
            _l.AcquireWriterLock(-1);
            // Looking the item up first lets a missing item return false with the lock released
            // and no event raised.
            index = _list.IndexOf(item);
            if (index == -1)
            {
                _l.ReleaseWriterLock();
                return false;
            }

            r = _list.Remove(item);
            if (r && _observers != null)
            {
                // Removal is announced as Reset rather than Remove, so listeners refresh the whole
                // view instead of receiving the removed item.
                _observers(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            _l.ReleaseWriterLock();
            return r;
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Returns the inner list's enumerator without taking the lock.
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public int IndexOf(T item)
        {
            int r;
            _l.AcquireReaderLock(-1);
            r = _list.IndexOf(item);
            _l.ReleaseReaderLock();
            return r;
        }

        public void Insert(int index, T item)
        {
            if (Thread.CurrentThread == _d.Thread)
            {
                _Insert(index, item);
            }
            else
            {
                _d.BeginInvoke(new Action(delegate()
                {
                    _Insert(index, item);
                }));
            }
        }
        private void _Insert(int index, T item)
        {
            _l.AcquireWriterLock(-1);
            _list.Insert(index, item);
            if (_observers != null)
            {
                // Insert reports Add together with the index, unlike _Add, which omits it.
                _observers(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            }

            _l.ReleaseWriterLock();
        }

        public void RemoveAt(int index)
        {
            if (Thread.CurrentThread == _d.Thread)
            {
                _RemoveAt(index);
            }
            else
            {
                _d.BeginInvoke(new Action(delegate()
                {
                    _RemoveAt(index);
                }));
            }
        }
        private void _RemoveAt(int index)
        {
            _l.AcquireWriterLock(-1);
            // Out-of-range indexes are ignored: with Count 3, index 3 returns without change or
            // event; a negative index passes this check and reaches List.RemoveAt.
            if (_list.Count == 0 || _list.Count <= index)
            {
                _l.ReleaseWriterLock();
                return;
            }

            _list.RemoveAt(index);
            if (_observers != null)
            {
                _observers(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            _l.ReleaseWriterLock();
        }

        public T this[int index]
        {
            get
            {
                T i;
                _l.AcquireReaderLock(-1);
                i = _list[index];
                _l.ReleaseReaderLock();
                return i;
            }
            set
            {
                _l.AcquireWriterLock(-1);
                // The setter runs on the calling thread, ignores indexes at or past Count the same
                // way _RemoveAt does, and raises no CollectionChanged event.
                if (_list.Count == 0 || _list.Count <= index)
                {
                    _l.ReleaseWriterLock();
                    return;
                }
                _list[index] = value;
                _l.ReleaseWriterLock();
            }
        }
    }
}
