/*
 * Carries an operation's outcome and display text to event handlers; Succeeded and Failure are
 * read-only outside the assembly, where only the internal fields can set them.
 */
using System;

namespace App.InputDialogs {
	internal class OperationEventArgs : EventArgs {
		internal bool isSucceeded;

		internal bool isCancelled;

		internal bool isRetryable;

		internal Exception failure;

		public string Title;

		public string Message;

		public string Details;

		internal static bool DefaultShowDetails = true;

		internal static bool DefaultShowTitle = true;

		public bool Succeeded {
			get {
				return isSucceeded;
			}
		}

		public bool Cancelled {
			get {
				return isCancelled;
			}
			set {
				isCancelled = value;
			}
		}

		public bool Retryable {
			get {
				return isRetryable;
			}
			set {
				isRetryable = value;
			}
		}

		public Exception Failure {
			get {
				return failure;
			}
		}

		/// <summary>
		/// Reads and writes a shared static, so setting it on any instance changes it for every
		/// instance; ShowTitle works the same way.
		/// </summary>
		public bool ShowDetails {
			get {
				return DefaultShowDetails;
			}
			set {
				DefaultShowDetails = value;
			}
		}

		public bool ShowTitle {
			get {
				return DefaultShowTitle;
			}
			set {
				DefaultShowTitle = value;
			}
		}

		public OperationEventArgs() {
		}
	}
}
