/*
 * Code-behind for an about window whose bindings read the passed interface's Main object; its
 * buttons close it, send an activation message, or open a URL filled from a stored format string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using branolix.m.Sdk;
using App;

namespace branolix.FrontFace.Default
{
	public partial class AboutDialog : Window
	{
		/// <summary>
		/// Kept so the click handlers can reach Main after construction.
		/// </summary>
		private MainUserInterface _muif;

		public AboutDialog(MainUserInterface mainUserInterface)
		{
			InitializeComponent();
			this._muif = mainUserInterface;
			DataContext = mainUserInterface.Main;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnManageLicense_Click(object sender, RoutedEventArgs e)
		{
			Close();
			this._muif.Main.SendMessage("admin/activation", StringTable.ReadString(28), "", null, true);
		}

		private void btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			string branch = Settings.Applications["Application"].UserSettings["VersionManagement.Branch"].GetValue<string>();
			string versionCheck = Settings.Applications["InternalAppData"].UserSettings[null].GetValue<string>();

			// With a blank template, nothing happens and the window stays open.
			if (!string.IsNullOrWhiteSpace(versionCheck))
			{
				Close();
				if (!this._muif.Main.ApplicationInfo.IsUserInterface)
				{
					// Fills {0} to {4}: the version cut to three parts (e.g. 2.6.1), the
					// two-letter UI language, branch, name and ID.
					versionCheck = string.Format(versionCheck, this._muif.Main.ApplicationInfo.Version.ToString(3), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, branch, this._muif.Main.Name, this._muif.Main.ID);
				}
				else
				{
					versionCheck = string.Format(versionCheck, this._muif.Main.ApplicationInfo.Version.ToString(3), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, branch, this._muif.Main.Name);
				}

				this._muif.Main.OpenURL(versionCheck, true);
			}
		}
	}
}
