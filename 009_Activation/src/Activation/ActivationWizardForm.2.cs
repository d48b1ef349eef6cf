using System;

using DevComponents.DotNetBar;

using branolix.LicenseManager;
using branolix.LicenseManager.Properties;

namespace Activation
{
	internal partial class ActivationWizardForm : Office2007Form
	{
		/// <summary>
		/// Later blocks overwrite captions and button layout set by earlier ones, so the order of
		/// these checks decides what is shown.
		/// </summary>
		private void RefreshWizard()
		{
			this.progressPictureBox.Image = licenseManager.TrialImage;
			this.progressLogo.Image = licenseManager.LogoImage;
			if (licenseManager.TrialImage == null || !enableActivation)
			{
				this.wizard.SelectedPage = this.welcomePage;
				this.welcomePage.BackButtonVisible = eWizardButtonState.True;
			}
			else
			{
				this.wizard.SelectedPage = this.waitPage;
			}
			if (licenseManager.WaitSeconds > 0)
			{
				this.waitPage.NextButtonEnabled = eWizardButtonState.True;
				this.elapsedTimer.Enabled = true;
			}
			else
			{
				this.statusLabel.Text = string.Empty;
			}
			this.welcomeLabel.Text = licenseManager.RegisteredNameFirst;
			// These replacements must run before the day count is inserted below. At zero days the
			// whole footer is replaced, which discards them.
			if (licenseManager.TrialPeriodDaysRemaining <= 7)
			{
				this.infoFooterLabel.Text = this.infoFooterLabel.Text.Replace(EmbeddedStringTable.ReadPrefixedString(3208), EmbeddedStringTable.ReadPrefixedString(3215));
				this.infoFooterLabel.Text = this.infoFooterLabel.Text.Replace(EmbeddedStringTable.ReadPrefixedString(3258), EmbeddedStringTable.ReadPrefixedString(3267));
			}
			if (licenseManager.TrialPeriodDaysRemaining == 0)
			{
				this.infoFooterLabel.Text = Resources.TrialExpiresToday;
			}
			else
			{
				// A negative count also takes this branch, and its number is inserted as is.
				this.infoFooterLabel.Text = this.infoFooterLabel.Text.Replace(EmbeddedStringTable.ReadPrefixedString(3290), licenseManager.TrialPeriodDaysRemaining.ToString());
			}

			this.infoFooterLabel.Visible = (licenseManager.TrialPeriodDays > 0);

			// When the trial cannot continue, the exit choice is removed and activation is
			// preselected.
			if (licenseManager.LicenseState == LicenseState.Activated || licenseManager.TrialPeriodDays == 0 || licenseManager.TrialPeriodDaysRemaining <= 0)
			{
				if (licenseManager.LicenseState == LicenseState.Activated)
				{
					this.infoFooterLabel.Hide();
				}
				this.exitOption.Hide();
				this.activateOption.Checked = true;
			}
			this.registerOption.Visible = ((licenseManager.LicenseState == LicenseState.Activated) && licenseManager.WizardCompleted);
			
			if (licenseManager.LicenseState == LicenseState.Activated || (licenseManager.LicenseState == LicenseState.Trial && licenseManager.TrialActive))
			{
				this.importCheckBox.Text = Resources.WizardUpgradeSupport;
				this.productKeyBox.Text = licenseManager.ProductKey;
			}
			if (licenseManager.Serialnumber == string.Empty)
			{
				this.checkButton.Hide();
				// This centres the remaining button, e.g. a width of 500 and a button of 100 give
				// Left = 200.
				this.cancelButton.Left = ((this.wizard.Width - this.cancelButton.Width) / 2);
				if (licenseManager.RegisteredNameLast != string.Empty)
				{
					this.activateOption.Text = Resources.ActivateOptionNameOnly;
				}
			}
			else
			{
				if (licenseManager.RegisteredNameLast != string.Empty)
				{
					this.subtitleLabel.Text = Resources.WizardActivationInfo;
				}
				else
				{
					this.subtitleLabel.Text = Resources.WizardActivationInfoSerial;
				}
				if (licenseManager.RegisteredNameLast == string.Empty)
				{
					this.activateOption.Text = Resources.ActivateOptionSerialOnly;
				}
				else
				{
					this.activateOption.Text = Resources.ActivateOption;
				}
			}
			// Because this runs after the serial-number block, its subtitle and caption take
			// precedence.
			if (licenseManager.RegisteredNameLast == string.Empty)
			{
				this.cancelButton.Hide();
				this.checkButton.Left = ((this.wizard.Width - this.checkButton.Width) / 2);
				if (licenseManager.Serialnumber != string.Empty)
				{
					this.activateOption.Text = Resources.ActivateOptionSerialOnly;
				}
			}
			else
			{
				if (licenseManager.Serialnumber != string.Empty)
				{
					this.subtitleLabel.Text = Resources.WizardActivationInfo;
				}
				else
				{
					this.subtitleLabel.Text = Resources.WizardActivationInfoName;
				}
				if (licenseManager.Serialnumber == string.Empty)
				{
					this.activateOption.Text = Resources.ActivateOptionNameOnly;
				}
				else
				{
					this.activateOption.Text = Resources.ActivateOption;
				}
			}
			// With no serial and no name, activation is hidden and import is preselected. Both
			// buttons end up hidden.
			if (licenseManager.Serialnumber == string.Empty)
			{
				if (licenseManager.RegisteredNameLast == string.Empty)
				{
					this.activateOption.Hide();
					this.importCheckBox.Checked = true;
				}
			}
			// The activated state overrides the earlier caption and button choices.
			if (licenseManager.LicenseState == LicenseState.Activated)
			{
				if (licenseManager.RegisteredNameLast == string.Empty)
				{
					this.activateOption.Hide();
				}
				else
				{
					this.cancelButton.Hide();
					this.checkButton.Left = ((this.wizard.Width - this.checkButton.Width) / 2);
					this.activateOption.Text = Resources.ActivateOptionSerialOnly;
				}
				this.activatedCheckBox.Visible = true;
				this.activatedCheckBox.Checked = false;
			}
		}
	}
}
