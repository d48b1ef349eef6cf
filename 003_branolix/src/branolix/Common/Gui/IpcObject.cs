using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace branolix.Common.Gui
{
    /// <summary>
    /// An instance of this class is used to provide an InterProcess Communication (IPC) channel between instances.
    /// </summary>
    public class IpcObject : MarshalByRefObject
    {
        /// <summary>
        /// Holds the combined delegate; it stays null until the constructor adds the first handler.
        /// </summary>
        private NewInstanceHandler _newInstanceEvent;

        /// <summary>
        /// Gets called after the remoting object has been properly constructed.
        /// </summary>
        /// <param name="handler">The handler that shall be called on a 'intra thread communication'.</param>
        public IpcObject(NewInstanceHandler handler)
        {
            // The custom accessor below is used so that the handler is added without a lock.
            NewInstanceEvent += handler;
        }

        /// <summary>
        /// Manages a list of event delegates by adding different event handler.
        /// </summary>
        private event NewInstanceHandler NewInstanceEvent
        {
            // Lock-free add: rebuild the combined delegate and publish it only if no other thread
            // changed the field in the meantime, otherwise retry with the newer value.
            add
            {
                NewInstanceHandler prevHandler;
                NewInstanceHandler toBeComparedEventHandler = _newInstanceEvent;

                do
                {
                    prevHandler = toBeComparedEventHandler;
                    NewInstanceHandler newHandler = (NewInstanceHandler)Delegate.Combine(prevHandler, value);

                    // CompareExchange returns the value it found; if that is not what the new
                    // delegate was built from, another thread won the race.
                    toBeComparedEventHandler = Interlocked.CompareExchange(ref _newInstanceEvent, newHandler, prevHandler);
                }
                while ((object)toBeComparedEventHandler != (object)prevHandler);
            }
            // The same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the delegate as it was.
            remove
            {
                NewInstanceHandler prevHandler;
                NewInstanceHandler toBeComparedEventHandler = _newInstanceEvent;

                do
                {
                    prevHandler = toBeComparedEventHandler;
                    NewInstanceHandler newHandler = (NewInstanceHandler)Delegate.Remove(prevHandler, value);

                    toBeComparedEventHandler = Interlocked.CompareExchange(ref _newInstanceEvent, newHandler, prevHandler);
                }
                while ((object)toBeComparedEventHandler != (object)prevHandler);
            }
        }

        /// <summary>
        /// Signals the first instance that a new instance was created.
        /// </summary>
        /// <param name="args">Command line arguments for the new instance.</param>
        public void SignalNewInstance(string[] args)
        {
            // Runs in a remoting thread inside the first instance, not on its UI thread, so the
            // handler must marshal any work on controls itself.
            _newInstanceEvent(args);
        }

        /// <summary>
        /// 1) Lease time from server: InitialLeaseTime
        /// 2) Period of sponsor lease: RenewOnCallTime
        /// 3) If lease expired, requests from client will be answered with: RemotingException
        /// </summary>
        /// <returns>Returns null.</returns>
        public override object InitializeLifetimeService()
        {
            // Returning null gives an infinite lease, so the published object is never collected
            // while the server runs; otherwise later instances would get a RemotingException after
            // the default lease ends.
            return null;
        }
    }
}
