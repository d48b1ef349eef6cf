/*
 * Packages a string-to-string dictionary and an exception for an event handler. The internal
 * constructor sets both once, and the properties only read them back.
 */
namespace Events
{
    using branolix.m.Sdk;
    using System;
    using System.Collections.Generic;

    internal class DictionaryEventArgs : EventArgs
    {
        /// <summary>
        /// The caller's dictionary instance is stored as is, so later changes to it show through
        /// Values.
        /// </summary>
        internal Dictionary<string, string> values;
        internal Exception error;

        internal DictionaryEventArgs(Dictionary<string, string> values, Exception error)
        {
            this.values = values;
            this.error = error;
        }

        public Dictionary<string, string> Values
        {
            get
            {
                return this.values;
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
