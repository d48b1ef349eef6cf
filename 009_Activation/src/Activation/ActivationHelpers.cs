using branolix.LicenseManager;

namespace Activation
{
	/// <summary>Whether this user already holds an activated licence.</summary>
	internal static class UserActivation
	{
		internal static bool AlreadyRegistered(LicenseManager licenseManager)
		{
			return licenseManager.State == LicenseState.Activated && licenseManager.LicenseKey != string.Empty;
		}
	}

	internal static class ActivationTexts
	{
		internal const string AlreadyActivatedHint = "This product is already activated on this computer.";
	}

	/// <summary>
	/// The maker's name in the wizard's texts (DefaultName) and the name it is shown under (Name);
	/// with no other brand they are the same.
	/// </summary>
	internal static class Brand
	{
		internal const string DefaultName = "Branolix";
		internal const string Name = DefaultName;
	}

	internal static class ReturnCodes
	{
		/// <summary>The licence server's return code, as the wizard shows it beside the result.</summary>
		internal static string ReturnCodeToString(ref int returnCode)
		{
			return string.Format(Resources2.strErrorCode, returnCode);
		}
	}
}
