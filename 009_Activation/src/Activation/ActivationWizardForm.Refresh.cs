/*
 * Sets up the activation wizard's pages, labels, options and buttons from the license manager's
 * state, trial period and URLs. RefreshWizard only reads licenseManager and enableActivation and
 * writes to controls. Later blocks overwrite text and visibility set by earlier ones, so the order
 * of the blocks decides the final layout.
 */
using System;

using DevComponents.DotNetBar;

using branolix.LicenseManager;

namespace Activation
{
	internal partial class ActivationWizardForm : Office2007Form
	{
		private void RefreshWizard()
		{
			this.progressPictureBox.Image = licenseManager.BillboardImage;
			this.progressLogo.Image = licenseManager.ProductImage;
			// Without a billboard image, or with activation disabled, the wizard skips the wait
			// page and opens on the welcome page.
			if (licenseManager.BillboardImage == null || !enableActivation)
			{
				this.wizard.SelectedPage = this.welcomePage;
				this.welcomePage.BackButtonVisible = eWizardButtonState.True;
			}
			else
			{
				this.wizard.SelectedPage = this.waitPage;
			}
			// A positive wait time disables the wait page's Next button and starts elapsedTimer;
			// otherwise the status text is cleared.
			if (licenseManager.BillboardWaitTime > 0)
			{
				this.waitPage.NextButtonEnabled = eWizardButtonState.False;
				this.elapsedTimer.Enabled = true;
			}
			else
			{
				this.statusLabel.Text = string.Empty;
			}
			this.welcomeLabel.Text = licenseManager.ProductName;
			// With seven or fewer days left, two parts of the footer text are swapped for strings
			// from the embedded table before the day count is filled in below.
			if (licenseManager.RemainingTrialPeriodLength <= 7)
			{
				this.infoFooterLabel.Text = this.infoFooterLabel.Text.Replace(EmbeddedStringTable.ReadPrefixedString(3208), EmbeddedStringTable.ReadPrefixedString(3215));
				this.infoFooterLabel.Text = this.infoFooterLabel.Text.Replace(EmbeddedStringTable.ReadPrefixedString(3258), EmbeddedStringTable.ReadPrefixedString(3267));
			}
			// Zero days replaces the whole footer with the expired message; any other value,
			// negative included, is only filled into the count placeholder.
			if (licenseManager.RemainingTrialPeriodLength == 0)
			{
				this.infoFooterLabel.Text = Resources2.strTrialPeriodHasExpired;
			}
			else
			{
				this.infoFooterLabel.Text = this.infoFooterLabel.Text.Replace(EmbeddedStringTable.ReadPrefixedString(3290), licenseManager.RemainingTrialPeriodLength.ToString());
			}

			this.infoFooterLabel.Visible = (licenseManager.TrialPeriodLength > 0);

			// When the license is activated, has no trial, or has no days left, the exit choice is
			// removed and activation is preselected.
			if (licenseManager.State == LicenseState.Activated || licenseManager.TrialPeriodLength == 0 || licenseManager.RemainingTrialPeriodLength <= 0)
			{
				if (licenseManager.State == LicenseState.Activated)
				{
					this.infoFooterLabel.Hide();
				}
				this.exitOption.Hide();
				this.activateOption.Checked = true;
			}
			this.registerOption.Visible = ((licenseManager.State == LicenseState.Activated) && licenseManager.MachineBound);
			
			if (licenseManager.State == LicenseState.Activated || (licenseManager.State == LicenseState.Trial && licenseManager.RemainingTrialPeriodLength > 0))
			{
				this.importCheckBox.Text = Resources2.strCbActivateAgain;
				this.productKeyBox.Text = licenseManager.LicenseKey;
			}
			// With no registration URL, the check button is hidden and cancel is centred: a wizard
			// 500 wide and a button 100 wide give Left 200.
			if (licenseManager.RegistrationUrl == string.Empty)
			{
				this.checkButton.Hide();
				this.cancelButton.Left = ((this.wizard.Width - this.cancelButton.Width) / 2);
				if (licenseManager.PurchasingUrl != string.Empty)
				{
					this.activateOption.Text = Resources2.strCbPurchse;
				}
			}
			else
			{
				if (licenseManager.PurchasingUrl != string.Empty)
				{
					this.subtitleLabel.Text = Resources2.strTitleRegisterOrPurchase;
				}
				else
				{
					this.subtitleLabel.Text = Resources2.strTitleRegister;
				}
				if (licenseManager.PurchasingUrl == string.Empty)
				{
					this.activateOption.Text = Resources2.strCbRegister;
				}
				else
				{
					this.activateOption.Text = Resources2.strCbRegisterOrPurchase;
				}
			}
			// This block runs after the registration block and overwrites the subtitle and option
			// text set there, so its wording is what shows.
			if (licenseManager.PurchasingUrl == string.Empty)
			{
				this.cancelButton.Hide();
				this.checkButton.Left = ((this.wizard.Width - this.checkButton.Width) / 2);
				if (licenseManager.RegistrationUrl != string.Empty)
				{
					this.activateOption.Text = Resources2.strCbRegister;
				}
			}
			else
			{
				if (licenseManager.RegistrationUrl != string.Empty)
				{
					this.subtitleLabel.Text = Resources2.strTitleRegisterOrPurchase;
				}
				else
				{
					this.subtitleLabel.Text = Resources2.strTitlePurchse;
				}
				if (licenseManager.RegistrationUrl == string.Empty)
				{
					this.activateOption.Text = Resources2.strCbPurchse;
				}
				else
				{
					this.activateOption.Text = Resources2.strCbRegisterOrPurchase;
				}
			}
			// With neither URL there is nothing to register or buy, so the activate option is
			// hidden and import is checked.
			if (licenseManager.RegistrationUrl == string.Empty)
			{
				if (licenseManager.PurchasingUrl == string.Empty)
				{
					this.activateOption.Hide();
					this.importCheckBox.Checked = true;
				}
			}
			// An activated license overrides the text set earlier. The activated check box is
			// shown unchecked.
			if (licenseManager.State == LicenseState.Activated)
			{
				if (licenseManager.PurchasingUrl == string.Empty)
				{
					this.activateOption.Hide();
				}
				else
				{
					this.cancelButton.Hide();
					this.checkButton.Left = ((this.wizard.Width - this.checkButton.Width) / 2);
					this.activateOption.Text = Resources2.strCbRegister;
				}
				this.activatedCheckBox.Visible = true;
				this.activatedCheckBox.Checked = false;
			}
		}
	}
}
