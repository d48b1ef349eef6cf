/*
 * Handles the wizard's page changes, cancel and closing, and the round trip that deactivates a
 * licence. Entering productKeyPage starts ActivateLicense, or BeginActivation when isActivating is
 * set; BeginActivation calls DeactivateProductAsync, and its completion handler maps the numeric
 * return code to an ActivationResult, selects activationPage and may save the licence number to
 * the registry. Entering activationPage turns activationResult and activationKey into the title
 * shown to the user. The finished flag gates OnFormClosing, so the form stays open until a cancel
 * or finish path sets it. isActivating is cleared once the deactivation reply has been handled.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;
using branolix.LicenseManager;
using branolix.LicenseManager.ActivateProductOverTheWeb;
using System.Net;


namespace Activation
{
    /// <summary>
    /// Form which can be used to activate and install the license.
    /// </summary>
    internal partial class ActivationWizardForm : Office2007Form
    {
        #region Events

        private void OnWizardPageChanged(object sender, WizardPageChangeEventArgs e)
        {
            if (e.NewPage == licensePage)
            {
                // The placeholders become the machine ID and the machine name. After the first
                // visit they are gone from the text, so later visits leave it unchanged.
                this.proxyInfoLabel.Text = this.proxyInfoLabel.Text.Replace("<NUM_USER>", this.licenseManager.GetMachineId());
                this.proxyInfoLabel.Text = this.proxyInfoLabel.Text.Replace("<NUM_DAYS>", Environment.MachineName);
            }
            else if (e.NewPage == productKeyPage)
            {
                // Pending messages are processed first, such as painting of the newly shown page,
                // before the request is started.
                Application.DoEvents();
                if (!isActivating)
                {
                    // The trimmed product key becomes ActivateLicense's companyName argument.
                    this.ActivateLicense(this.productKeyBox.Text.Trim());
                }
                else
                    this.BeginActivation();
            }
            else if (e.NewPage == activationPage)
            {
                // The error picture is the default. Only the Success branch below, with updates
                // allowed, swaps it for the logo.
                this.errorPictureBox.Visible = true;
                this.completeLogo.Visible = false;
                if (this.activationResult == ActivationResult.Success)
                {
                    // A success reply is checked again locally. A failed ValidateLicense turns it
                    // into LicenseInvalid, with the validation error as the detail text. Only a
                    // valid licence gets its activation number written to the registry.
                    if (!this.licenseManager.ValidateLicense())
                    {
                        this.activationResult = ActivationResult.LicenseInvalid;
                        this.activationKey = this.licenseManager.validationError;
                    }
                    else
                        this.licenseManager.AddActivationNumberToRegistry();
                }
                switch (this.activationResult)
                {
                    case ActivationResult.Success:
                        // If IsUpdateAllowed is false, the update-expired title and the error
                        // picture are shown. activationResult stays Success, though, so no detail
                        // is appended below.
                        if (this.licenseManager.IsUpdateAllowed())
                        {
                            this.completeTitleLabel.Text = Resources2.strActResultSuccess;
                            this.completeLogo.Visible = true;
                            this.errorPictureBox.Visible = false;
                        }
                        else
                        {
                            this.completeTitleLabel.Text = Resources2.strActResultUpdateExpired;
                            this.completeLogo.Visible = false;
                            this.errorPictureBox.Visible = true;
                        }

                        break;
                    // None is the result for codes 7 and 23 in both completion handlers.
                    case ActivationResult.None:
                        this.completeTitleLabel.Text = Resources2.strActResultInternalError;
                        break;
                    case ActivationResult.ProductKeyInvalid:
                        this.completeTitleLabel.Text = Resources2.strActResultInvalidProductKey;
                        break;
                    case ActivationResult.ActivationLimitExceeded:
                        this.completeTitleLabel.Text = Resources2.strActResultLimitExceeded;
                        break;
                    case ActivationResult.ServerError:
                        this.completeTitleLabel.Text = Resources2.strActResultServerError;
                        break;
                    case ActivationResult.Declined:
                        this.completeTitleLabel.Text = Resources2.strActResultDeclined;
                        break;
                    case ActivationResult.TemporaryOffline:
                        this.completeTitleLabel.Text = Resources2.strActResultMaintenance;
                        break;
                    case ActivationResult.ConnetionError:
                        this.completeTitleLabel.Text = Resources2.strActResultConnectionError;
                        break;
                    case ActivationResult.LicenseInvalid:
                        this.completeTitleLabel.Text = Resources2.strActResultLicenseInvalid;
                        break;
                    case ActivationResult.ActivationNumberMismatch:
                        this.completeTitleLabel.Text = Resources2.strActResultActivationNumberMismatch;
                        break;
                }

                // Only failures get the detail text, which is the exception message, the formatted
                // return code or the validation error.
                if (this.activationResult != ActivationResult.Success)
                {
                    if (!string.Empty.Equals(this.activationKey))
                    {
                        // Example: after a connection error, the title is followed by a blank line
                        // and then the exception message in square brackets.
                        this.completeTitleLabel.Text = this.completeTitleLabel.Text
                            + " \r\n"
                            + Environment.NewLine
                            + " [ "
                            + this.activationKey
                            + " ]";
                    }
                }

                // Both labels pass through NormalizeText only while isActivating is still set.
                if (this.isActivating)
                {
                    this.completeBodyLabel.Text = this.NormalizeText(this.completeBodyLabel.Text);
                    this.completeTitleLabel.Text = this.NormalizeText(this.completeTitleLabel.Text);
                }
            }
        }


        private void OnWizardCancel(object sender, CancelEventArgs e)
        {
            // On productKeyPage a request may be pending. The dialog result is set before
            // CancelAsync, and its exceptions are swallowed, so the cancel still goes through.
            if (this.wizard.SelectedPage == productKeyPage)
            {
                this.finished = true;
                this.DialogResult = DialogResult.Cancel;
                try
                {
                    if (this.productActivation != null)
                        this.productActivation.CancelAsync(null);
                }
                catch (Exception)
                {

                }
            }
            else
            {
                this.finished = true;

                if (this.wizard.SelectedPage == welcomePage)
                {
                    // On the welcome page a licence state above zero counts as OK, so closing an
                    // already licensed wizard is not reported as a cancel.
                    if (this.licenseManager.State > 0)
                    {
                        this.DialogResult = DialogResult.OK;
                        return;
                    }
                }

                this.DialogResult = DialogResult.Cancel;
            }
        }


        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Every close is cancelled until finished has been set by the cancel or finish
            // handlers.
            e.Cancel = !this.finished;
        }

        /// <summary>
        /// Asks the licence server to deactivate the installed licence.
        /// </summary>
        private void BeginActivation()
        {
            // A new client is created for each request, and the completion handler is attached
            // before the call is made.
            this.productActivation = new ProductActivation();
            // The delegate type selects the OnActivationCompleted overload that takes
            // DeactivateProductCompletedEventArgs, not the one used for activation.
            this.productActivation.DeactivateProductCompleted +=
                new DeactivateProductCompletedEventHandler(
                    this.OnActivationCompleted);
            // Without online activation checked, no proxy is assigned and the client keeps its
            // default setting.
            if (this.activateOnlineCheckBox.Checked)
            {
                if (this.phoneOptionCheckBox.Checked)
                {
                    WebProxy proxy = new WebProxy();
                    // The default proxy is resolved for the service Url itself, so per-host bypass
                    // rules apply.
                    proxy.Address =
                        WebRequest.DefaultWebProxy.GetProxy(
                            new Uri(this.productActivation.Url));
                    proxy.Credentials = WebRequest.DefaultWebProxy.Credentials;
                    this.productActivation.Proxy = proxy;
                }
                else if (this.manualEntryOption.Checked)
                {
                    // firstKeyTextBox gives the host and emailBox the port. There is no catch
                    // here, so a non-numeric port makes int.Parse throw before any request is
                    // sent.
                    WebProxy proxy = new WebProxy(this.firstKeyTextBox.Text, int.Parse(this.emailBox.Text));
                    proxy.Credentials =
                        new NetworkCredential(
                            this.companyBox.Text,
                            this.productKeyBox2.Text);
                    this.productActivation.Proxy = proxy;
                }
            }
            // The licence key and machine ID identify what to deactivate; the third argument is an
            // empty string.
            this.productActivation.DeactivateProductAsync(
                this.licenseManager.LicenseKey,
                this.licenseManager.GetMachineId(),
                "");
        }

        /// <summary>
        /// Handles the completion of the activation request.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="branolix.LicenseManager.ActivateProductOverTheWeb.DeactivateProductCompletedEventArgs"/> instance containing the event data.</param>
        private void OnActivationCompleted(object sender, DeactivateProductCompletedEventArgs e)
        {
            // A transport error puts the exception message in activationKey, and the return code
            // is not read.
            if (e.Error != null)
            {
                this.activationResult = ActivationResult.ConnetionError;
                this.activationKey = e.Error.Message;
            }
            else
            {
                // 28 is the only return code that counts as success here.
                if (e.ReturnCode == 28)
                {
                    this.activationResult = ActivationResult.Success;
                }
                else if (e.ReturnCode == 1
                    || e.ReturnCode == 2)
                {
                    this.activationResult = ActivationResult.ServerError;
                }
                else if (e.ReturnCode == 1000)
                {
                    this.activationResult = ActivationResult.ServerError;
                }
                else if (e.ReturnCode == 3)
                {
                    this.activationResult = ActivationResult.TemporaryOffline;
                }
                else if (e.ReturnCode == 7)
                {
                    this.activationResult = ActivationResult.None;
                }
                else if (e.ReturnCode == 22)
                {
                    this.activationResult = ActivationResult.ActivationLimitExceeded;
                }
                else if (e.ReturnCode == 21)
                {
                    this.activationResult = ActivationResult.Declined;
                }
                else if (e.ReturnCode == 23)
                {
                    this.activationResult = ActivationResult.None;
                }
                else if (e.ReturnCode == 25)
                {
                    this.activationResult = ActivationResult.ProductKeyInvalid;
                }
                else if (e.ReturnCode == 24)
                {
                    this.activationResult = ActivationResult.ProductKeyInvalid;
                }
                else if (e.ReturnCode == 26)
                {
                    // Codes 26 and 27 map to ActivationNumberMismatch and ActivationLimitExceeded.
                    this.activationResult = ActivationResult.ActivationNumberMismatch;
                }
                else if (e.ReturnCode == 27)
                {
                    this.activationResult = ActivationResult.ActivationLimitExceeded;
                }

                // A code not listed above, such as 4, leaves activationResult as it was before the
                // request. activationKey is still set to the formatted code, on success as well.
                int returnCode = e.ReturnCode;
                // ref hands over the local copy; ReturnCodeToString formats it with strErrorCode.
                this.activationKey = ReturnCodes.ReturnCodeToString(ref returnCode);
            }

            this.wizard.SelectedPage = this.activationPage;

            // The button states match those used after an activation reply: Back enabled on
            // failure, Finish and Cancel enabled on success.
            if (this.activationResult != ActivationResult.Success)
            {
                this.completeLogo.Visible = false;
                this.errorPictureBox.Visible = true;
                this.activationPage.BackButtonEnabled = eWizardButtonState.True;
                this.activationPage.FinishButtonEnabled = eWizardButtonState.Auto;
                this.activationPage.CancelButtonEnabled = eWizardButtonState.Auto;

                // Only Yes calls SaveLicenseSafely on failure; No and Cancel both skip it.
                if (
                    MessageBox.Show(
                    this,
                    Resources2.strClearLicenseQueryError,
                    Resources2.strNotice,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Error) == DialogResult.Yes)
                {
                    this.SaveLicenseSafely();
                }

            }
            else
            {
                this.completeLogo.Visible = true;
                this.errorPictureBox.Visible = false;
                this.activationPage.BackButtonEnabled = eWizardButtonState.Auto;
                this.activationPage.FinishButtonEnabled = eWizardButtonState.True;
                this.activationPage.CancelButtonEnabled = eWizardButtonState.True;

                // On success the licence number is always written.
                this.SaveLicenseSafely();
            }

            // isActivating is cleared after either outcome, so a later entry to productKeyPage
            // runs ActivateLicense instead of another deactivation.
            this.isActivating = false;
        }

        /// <summary>
        /// Adds the license number.
        /// </summary>
        private void SaveLicenseSafely()
        {
            try
            {
                // A failure is shown in a message box and not rethrown, so the completion handler
                // goes on to clear isActivating.
                this.licenseManager.AddLicenseNumberToRegistry();
            }
            catch (Exception e)
            {
                DialogResult dr = MessageBox.Show(
                    this,
                    e.Message,
                    Resources2.strError,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        #endregion
    }
}
