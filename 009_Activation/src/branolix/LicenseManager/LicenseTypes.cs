using branolix.Common;
using branolix.Common.Gui;
using System;
using System.IO.IsolatedStorage;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace branolix.LicenseManager
{
	/// <summary>
	/// Passed to code outside this component when a licence key is activated. LicenseKey and
	/// ActivationNumber start as the constructor arguments but stay writable.
	/// </summary>
	public class ExternalLicenseActivationEventArgs : EventArgs
	{
		private string _licenseKey;
		private string _activationNumber;
		/// <summary>
		/// Null means no error has been recorded. Receivers can set Error and Result.
		/// </summary>
		private Exception _error = null;
		private string _result;

		public ExternalLicenseActivationEventArgs(string licenseKey, string activationNumber)
		{
			_licenseKey = licenseKey;
			_activationNumber = activationNumber;
		}

		public string LicenseKey
		{
			get { return _licenseKey; }
			set { _licenseKey = value; }
		}
		public string ActivationNumber
		{
			get { return _activationNumber; }
			set { _activationNumber = value; }
		}
		public Exception Error
		{
			get { return _error; }
			set { _error = value; }
		}

		public string Result
		{
			get { return _result; }
			set { _result = value; }
		}

		/// <summary>
		/// Set by a receiver that denies the activation; the wizard then takes it as declined.
		/// </summary>
		public bool Cancel { get; set; }
	}

	public delegate void ExternalLicenseActivationHandler(object sender, ExternalLicenseActivationEventArgs e);

	public class ApplicationRestartRequestedEventArgs : EventArgs
	{
		private RestartMode _restartMode;
		public ApplicationRestartRequestedEventArgs(RestartMode restartMode)
		{
			_restartMode = restartMode;
		}
		/// <summary>
		/// Has no setter, so the mode given at construction cannot change.
		/// </summary>
		public RestartMode RestartMode
		{
			get { return _restartMode; }
		}
	}

	public delegate void ApplicationRestartRequestedHandler(object sender, ApplicationRestartRequestedEventArgs e);

	/// <summary>
	/// Restart: the application is to start again (after a licence change); Quit: it is to end.
	/// </summary>
	public enum RestartMode
	{
		Restart,
		Quit
	}

	/// <summary>
	/// Unlicensed (the trial runs in this state) must stay first: the wizard tests State &gt; 0.
	/// </summary>
	public enum LicenseState
	{
		Unlicensed,
		Activated,
		Expired,
		Trial
	}

	/// <summary>
	/// The outcome of an activation in the wizard; None, the default, is no success.
	/// </summary>
	public enum ActivationResult
	{
		None,
		Success,
		ProductKeyInvalid,
		ActivationLimitExceeded,
		ServerError,
		Declined,
		TemporaryOffline,
		ConnetionError,
		LicenseInvalid,
		ActivationNumberMismatch
	}



	#region Custom Exception classes

	#region MachineIdentificationException Class

	/// <summary>
	/// These exceptions have no access modifier, so they are internal. Other assemblies can only
	/// catch them as ApplicationException or Exception.
	/// </summary>
	[Serializable]
	class MachineIdentificationException : ApplicationException
	{
		public MachineIdentificationException(string message)
			: base(message)
		{
		}
	}

	#endregion

	#region WrongImageSizeException Class

	[Serializable]
	class WrongImageSizeException : ApplicationException
	{
		public WrongImageSizeException(string message)
			: base(message)
		{
		}
	}

	#endregion

	#region ClockInconsistencyException Class

	[Serializable]
	class ClockInconsistencyException : ApplicationException
	{
		public ClockInconsistencyException(string message)
			: base(message)
		{
		}
	}

	#endregion

	#region InvalidInitializationException Class

	[Serializable]
	class InvalidInitializationException : ApplicationException
	{
		public InvalidInitializationException(string message)
			: base(message)
		{
		}
	}

	#endregion

	#region IsolatedStorageAccessException Class

	[Serializable]
	class IsolatedStorageAccessException : ApplicationException
	{
		public IsolatedStorageAccessException(string message)
			: base(message)
		{
		}
	}

	#endregion

	#endregion

} ////// End of Namespace branolix.LicenseManager
