/*
 * Carries a UserInterface reference as event data, with two subclasses that add an old and new
 * value pair, one for window mode and one for application options. Every value is a plain settable
 * property with no checks, so whoever raises the event fills it in after construction.
 */
using System;

namespace branolix.m.UI
{
	public class UserInterfaceEventArgs : EventArgs
	{
		private UserInterface userInterface;
		public UserInterfaceEventArgs()
		{
		}
		public UserInterfaceEventArgs(UserInterface userInterface)
		{
			this.UserInterface = userInterface;
		}
		public UserInterface UserInterface
		{
			get { return userInterface; }
			set { userInterface = value; }
		}
	}
	public class WindowModeChangedEventArgs : UserInterfaceEventArgs
	{
		private WindowMode oldWindowMode;
		private WindowMode newWindowMode;
		/// <summary>
		/// Only a parameterless constructor exists here, so the UserInterface and both mode values
		/// must be assigned through the setters.
		/// </summary>
		public WindowModeChangedEventArgs()
		{
		}
		public WindowMode OldWindowMode
		{
			get { return oldWindowMode; }
			set { oldWindowMode = value; }
		}
		public WindowMode NewWindowMode
		{
			get { return newWindowMode; }
			set { newWindowMode = value; }
		}
	}
	public class ApplicationOptionsChangedEventArgs : UserInterfaceEventArgs
	{
		private ApplicationOptions oldApplicationOptions;
		private ApplicationOptions newApplicationOptions;
		/// <summary>
		/// Likewise, both option values and the UserInterface can only be set through the
		/// properties.
		/// </summary>
		public ApplicationOptionsChangedEventArgs()
		{
		}
		public ApplicationOptions OldApplicationOptions
		{
			get { return oldApplicationOptions; }
			set { oldApplicationOptions = value; }
		}
		public ApplicationOptions NewApplicationOptions
		{
			get { return newApplicationOptions; }
			set { newApplicationOptions = value; }
		}
	}
}
