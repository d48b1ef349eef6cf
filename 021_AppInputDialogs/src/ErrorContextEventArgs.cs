/*
 * Event data pairing an exception with string key-value context; its internal constructor limits
 * creation to this assembly.
 */
using System;
using System.Collections.Generic;

namespace App.InputDialogs {

    internal class ErrorContextEventArgs : EventArgs {

        internal Dictionary<string, string> values;
        internal Exception error;

        internal ErrorContextEventArgs(Dictionary<string, string> values, Exception error) {
            // Stores the caller's dictionary itself, so later edits to it appear through Values.
            this.values = values;
            this.error = error;
        }

        public Dictionary<string, string> Values {
            get {
                return values;
            }
        }

        public Exception Error {
            get {
                return error;
            }
        }
    }
}
