/*
 * Reports a success flag and an exception to an event handler. Both values are fixed in the public
 * constructor and read back through get-only properties.
 */
namespace Events
{
    using branolix.m.Sdk;
    using System;

    internal class ResultEventArgs : EventArgs
    {
        internal bool succeeded;
        internal Exception error;

        public ResultEventArgs(bool succeeded, Exception error)
        {
            this.succeeded = succeeded;
            this.error = error;
        }

        public bool Succeeded
        {
            get
            {
                return this.succeeded;
            }
        }

        public Exception Error
        {
            get
            {
                return this.error;
            }
        }
    }
}
