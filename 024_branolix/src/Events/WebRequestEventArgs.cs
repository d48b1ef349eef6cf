/*
 * Hands an HttpWebRequest and an exception to an event handler. The internal constructor stores
 * both, and the properties return those same references.
 */
namespace Events
{
    using branolix.m.Sdk;
    using System;
    using System.Net;

    internal class WebRequestEventArgs : EventArgs
    {
        /// <summary>
        /// The handler receives the caller's own request object, not a copy.
        /// </summary>
        internal HttpWebRequest request;
        internal Exception error;

        internal WebRequestEventArgs(HttpWebRequest request, Exception error)
        {
            this.request = request;
            this.error = error;
        }

        public HttpWebRequest Request
        {
            get
            {
                return this.request;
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
