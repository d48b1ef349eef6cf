/*
 * Supplies the licence manager's user-facing texts in two forms: const English strings compiled
 * into the assembly, and read-only properties that fetch the matching Resources2 entry each time
 * they are read, so callers get the resource text at the point of use rather than a copy taken
 * once.
 */
using Activation;

namespace branolix.LicenseManager
{
	/// <summary>
	/// The licence manager's messages: the texts Resources2 holds, and the few it has no entry for.
	/// </summary>
	internal static class Messages
	{
		/// <summary>Two hex digits a byte, for the hashes that name the licence and usage files.</summary>
		internal const string MachineIDHexFormat = "{0:x2}";

		/// <summary>
		/// The pixel limits here are wording only; nothing in this class enforces them, so a change
		/// to the allowed image size must be mirrored in these texts.
		/// </summary>
		internal const string WrongProductImageSizeException = "The product image may be at most 220 x 280 pixels.";
		internal const string WrongBillboardImageSizeException = "The billboard image may be at most 540 x 340 pixels.";
		internal const string MachineIDInvalidMachineData = "The licence was issued for another computer or user.";
		internal const string MachineIDInvalidApplicationId = "The licence was issued for another product or version.";
		internal const string MachineIDInvalidCoLicenseTargetApplicationConfiguration = "The licence of the other product does not cover this product.";
		internal const string MachineIDinvalidTimeStamp = "The licence was signed at a time that has not yet come.";
		internal const string MachineIDNoTimeStamp = "The licence carries no signing time.";
		internal const string LicenseWrongConfigError = "The licence was issued for another edition of this product.";
		/// <summary>
		/// Ends with a colon and a space so a detail can be appended, e.g. WizardErrorText +
		/// "timeout" reads "The licence wizard failed: timeout".
		/// </summary>
		internal const string WizardErrorText = "The licence wizard failed: ";
		internal const string UpdatesExpiredInstruction = "The update period of your licence has ended.";

		/// <summary>
		/// Each getter forwards straight to Resources2 with no caching, and the property and
		/// resource names differ, e.g. ErrorCaption reads strError.
		/// </summary>
		internal static string DefaultProdName { get { return Resources2.strUnknownProduct; } }
		internal static string ErrorCaption { get { return Resources2.strError; } }
		internal static string RestartRequiredText { get { return Resources2.strRestartApplication; } }
		internal static string RestartRequiredCaption { get { return Resources2.strLicenseManager; } }
		internal static string UpdatesExpiredTitle { get { return Resources2.strUpdatePeriodExpiredCaption; } }
		internal static string UpdatesExpiredContent { get { return Resources2.strUpdatePeriodExpired; } }
		internal static string UpdatesExpiredCommands { get { return Resources2.strUpdatePeriodExpiredCommands; } }
		internal static string MachineIdentificationError { get { return Resources2.strExIdentificationError; } }
		internal static string InvalidInitializationError { get { return Resources2.strExInitError; } }
		internal static string IsolatedStorageAccessError { get { return Resources2.strExIsoStoreError; } }
		internal static string ClockInconsistencyError { get { return Resources2.strExClockInconsistent; } }
		internal static string UnexpectedError { get { return Resources2.strExUnknownError; } }
	}
}
