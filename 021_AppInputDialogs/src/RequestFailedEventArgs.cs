/*
 * Pairs an HttpWebRequest with the exception it raised, both set once at construction and exposed
 * read-only.
 */
using System;
using System.Net;

namespace App.InputDialogs {
	internal class RequestFailedEventArgs : EventArgs {
		internal HttpWebRequest request;

		internal Exception error;

		internal RequestFailedEventArgs(HttpWebRequest request, Exception error) {
			this.request = request;
			this.error = error;
		}

		public HttpWebRequest Request {
			get {
				return request;
			}
		}

		public Exception Error {
			get {
				return error;
			}
		}
	}
}
