/*
 * Event arguments pairing an exception with a dictionary of string context values, exposed
 * read-only through Context and Error while the backing fields stay writable inside the assembly.
 */
using System;
namespace Support
{
	internal class ErrorContextEventArgs : System.EventArgs
	{
		internal System.Collections.Generic.Dictionary<string, string> ContextValues;
		internal System.Exception ErrorValue;
		internal ErrorContextEventArgs(System.Collections.Generic.Dictionary<string, string> contextValues, System.Exception error)
		{
			this.ContextValues = contextValues;
			ErrorValue = error;
		}
		public System.Collections.Generic.Dictionary<string, string> Context
		{
			get
			{
				return ContextValues;
			}
		}
		public System.Exception Error
		{
			get
			{
				return ErrorValue;
			}
		}
	}
}
