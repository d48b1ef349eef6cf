using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace branolix.LicenseManager
{
	/// <summary>
	/// Helpers of the licence manager: its web addresses, the dates of licence and usage files, and
	/// the browser.
	/// </summary>
	internal static class Common
	{
		/// <summary>The date that stands for "never" where a licence sets no end.</summary>
		internal const string NeverXpiredDateString = "9999-12-31T00:00:00Z";

		/// <summary>
		/// The address with the language as its "lang" query parameter; an address relative to the
		/// server's root path is made absolute first. An empty address stays empty.
		/// </summary>
		internal static string FormUrlWithLanguageParam(string url, string lang, string serverRootPath)
		{
			if (string.IsNullOrEmpty(url))
			{
				return string.Empty;
			}

			if (serverRootPath != null && !Uri.IsWellFormedUriString(url, UriKind.Absolute))
			{
				url = serverRootPath.TrimEnd('/') + "/" + url.TrimStart('/');
			}

			return url + (url.Contains("?") ? "&" : "?") + "lang=" + Uri.EscapeDataString(lang);
		}

		/// <summary>A date of a licence or usage file, read as universal time.</summary>
		internal static DateTime ParseDateString(string date)
		{
			return DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}

		/// <summary>Opens the address in the browser; a failure is shown only when reportError is set.</summary>
		internal static void OpenUrl(string url, bool reportError = true)
		{
			try
			{
				Process.Start(url);
			}
			catch (Exception ex)
			{
				if (reportError)
				{
					MessageBox.Show(ex.Message, Messages.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
	}

	/// <summary>Names in the licence file, and the licence file an administrator puts beside the program.</summary>
	internal static class MachineIdentification
	{
		internal const string XMLSIG = "Signature";
		internal const string XMLSIG_NS = "http://www.w3.org/2000/09/xmldsig#";
		internal const string APP_LIC = "license.lic";
	}
}
