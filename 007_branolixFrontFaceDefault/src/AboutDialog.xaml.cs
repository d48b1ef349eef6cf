using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using branolix.m.UI.Api;
using branolix.m.Applications.Api.ConfigClient;
using App;

namespace branolix.FrontFace.Default
{
	public partial class AboutDialog : Window
	{
		private MainUserInterface _muif;

		public AboutDialog(MainUserInterface mainUserInterface)
		{
			InitializeComponent();
			this._muif = mainUserInterface;
			DataContext = mainUserInterface.Api;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void btnManageLicense_Click(object sender, RoutedEventArgs e)
		{
			Close();
			this._muif.Api.ShowLicenseManager("admin/activation", StringTable.ReadString(28), "", null, true);
		}

		private void btnUpdate_Click(object sender, RoutedEventArgs e)
		{
			string branch = this._muif.Api.ConfigClient.Configuration.GetSection("Application").GetValue<string>("VersionManagement.Branch");
			string versionCheck = this._muif.Api.ConfigClient.Configuration.GetSection("InternalAppData").GetValue<string>(null);

			// A blank or missing link does nothing and leaves the dialog open.
			if (!string.IsNullOrWhiteSpace(versionCheck))
			{
				Close();
				if (this._muif.Api.Options.FrontfaceType == EFrontfaceType.Widget)
				{
					versionCheck = string.Format(versionCheck, this._muif.Api.Version.ToString(3), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, branch, this._muif.Api.Options.FrontfaceType, this._muif.Api.InstallationGuid);
				}
				else
				{
					versionCheck = string.Format(versionCheck, this._muif.Api.Version.ToString(3), CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, branch, this._muif.Api.Options.FrontfaceType);
				}

				this._muif.Api.OpenUrl(versionCheck, true);
			}
		}
	}
}
