/*
 * Event data carrying a success flag and an exception, set by the constructor and read through
 * getter-only properties.
 */
using System;

namespace App.InputDialogs {

    internal class CompletedEventArgs : EventArgs {

        /// <summary>
        /// These internal fields stay writable from anywhere in this assembly despite the
        /// getter-only properties.
        /// </summary>
        internal bool success;
        internal Exception error;

        public CompletedEventArgs(bool success, Exception error) {
            this.success = success;
            this.error = error;
        }

        public bool Success {
            get {
                return success;
            }
        }

        public Exception Error {
            get {
                return error;
            }
        }
    }
}
