/*
 * Runs the activation step of the licence wizard. A request goes either to the activation web
 * service, which answers asynchronously, or to an external handler registered with the licence
 * manager. Both routes end in the same completion handler. That handler maps the returned code to
 * an ActivationResult, stores a returned key, and switches the wizard to the activation page with
 * success or error visuals. Other handlers finish the wizard and may request an application quit
 * or restart, count down a wait before enabling Next, draw the status text over the progress
 * picture, and open support or purchase links.
 */
using System;
using System.Drawing;
using DevComponents.DotNetBar;
using System.Windows.Forms;
using branolix.Common.Gui;
using branolix.LicenseManager;
using branolix.LicenseManager.ActivateProductOverTheWeb;
using System.Web.Services.Protocols;
using System.Net;

namespace Activation
{
    internal partial class ActivationWizardForm : Office2007Form
    {
        /// <summary>
        /// Chooses between the built-in web service and an external handler; either way the outcome
        /// reaches OnActivationCompleted, so all result handling lives there.
        /// </summary>
        private void ActivateLicense(string companyName)
        {
            if (this.licenseManager.HasExternalActivationHandler() == false)
            {
                // A new service object and a new subscription are made on each call; the
                // completion event, not this method, delivers the result.
                this.productActivation = new ProductActivation();
                this.productActivation.ActivateProductCompleted += new ActivateProductCompletedEventHandler(OnActivationCompleted);

                // Proxy settings are only assigned when online activation is chosen; otherwise no
                // proxy is set here.
                if (this.activateOnlineCheckBox.Checked == true)
                {
                    if (this.phoneOptionCheckBox.Checked == true)
                    {
                        // Uses the system proxy resolved for the service URL, together with the
                        // system proxy's credentials.
                        WebProxy wp = new WebProxy();

                        wp.Address = WebRequest.GetSystemWebProxy().GetProxy(new Uri(this.productActivation.Url));
                        wp.Credentials = WebRequest.GetSystemWebProxy().Credentials;

                        this.productActivation.Proxy = wp;
                    }
                    else if (this.manualEntryOption.Checked == true)
                    {
                        try
                        {
                            // Host comes from firstKeyTextBox and port from emailBox, credentials
                            // from companyBox and productKeyBox2; a port that is not an integer
                            // makes int.Parse throw, and the catch below falls back to the system
                            // proxy.
                            WebProxy wp = new WebProxy(this.firstKeyTextBox.Text, int.Parse(this.emailBox.Text));

                            wp.Credentials = new NetworkCredential(this.companyBox.Text, this.productKeyBox2.Text);

                            this.productActivation.Proxy = wp;
                        }
                        catch
                        {
                            WebProxy wp = new WebProxy();

                            wp.Address = WebRequest.GetSystemWebProxy().GetProxy(new Uri(this.productActivation.Url));
                            wp.Credentials = WebRequest.GetSystemWebProxy().Credentials;

                            this.productActivation.Proxy = wp;
                        }
                    }
                }

                // Returns at once; the reply arrives later through OnActivationCompleted.
                this.productActivation.ActivateProductAsync(companyName, this.licenseManager.GetMachineId(), EmbeddedStringTable.ReadPrefixedString(3410));

                return;
            }

            // External route: Result, Error and Cancel on these arguments are read as soon as
            // OnExternalLicenseActivation returns.
            ExternalLicenseActivationEventArgs licenseActivationEventArgs = new ExternalLicenseActivationEventArgs(companyName, this.licenseManager.GetMachineId());

            this.licenseManager.OnExternalLicenseActivation(licenseActivationEventArgs);

            // A receiver that denies the activation declines it, as the licence server does.
            if (licenseActivationEventArgs.Cancel)
            {
                licenseActivationEventArgs.Result = LicenseManager.MWSRV_LICENSE_KEY_DEACITAVTED.ToString();
            }

            // The external outcome is wrapped in a one-element array with cancelled set to false,
            // so it passes through the same code mapping as a server reply.
            this.OnActivationCompleted(this, new ActivateProductCompletedEventArgs(new string[] { licenseActivationEventArgs.Result }, licenseActivationEventArgs.Error, false, null));
        }

        /// <summary>
        /// A transport error takes precedence over any result. Otherwise the trimmed reply is
        /// matched against known codes, and any other text counts as the issued activation key. For
        /// example, "22" gives ActivationLimitExceeded, while a reply such as a key string is saved
        /// and gives Success.
        /// </summary>
        private void OnActivationCompleted(object sender, ActivateProductCompletedEventArgs e)
        {
            if ((e.Error) != null)
            {
                this.activationResult = ActivationResult.ConnetionError;
                // On error, activationKey carries the error message instead of a key.
                this.activationKey = (e.Error).Message;
            }
            else
            {
                string info = e.Result.Trim();

                if (info == "1" || info == "2")
                {
                    this.activationResult = ActivationResult.ServerError;
                }
                else if (info == "1000")
                {
                    this.activationResult = ActivationResult.ServerError;
                }
                else if (info == "3")
                {
                    this.activationResult = ActivationResult.TemporaryOffline;
                }
                else if (info == "7")
                {
                    // Codes 7 and 23 both map to None, which is not Success, so the page shows the
                    // error state.
                    this.activationResult = ActivationResult.None;
                }
                else if (info == "22")
                {
                    this.activationResult = ActivationResult.ActivationLimitExceeded;
                }
                else if (info == "21")
                {
                    this.activationResult = ActivationResult.Declined;
                }
                else if (info == "23")
                {
                    this.activationResult = ActivationResult.None;
                }
                else if (info == "25")
                {
                    this.activationResult = ActivationResult.ProductKeyInvalid;
                }
                else if (info == "24")
                {
                    this.activationResult = ActivationResult.ProductKeyInvalid;
                }
                else
                {
                    // Stores the key under the activation hash plus a fixed suffix; the result is
                    // Success whether or not the save returns true.
                    bool saved = this.licenseManager.TrySaveToStorage(this.licenseManager.GetActivationHash(false) + EmbeddedStringTable.ReadPrefixedString(396), info);

                    this.activationResult = ActivationResult.Success;
                }

                // Keeps the untrimmed reply, for failure codes as well.
                this.activationKey = e.Result;
            }

            this.wizard.SelectedPage = this.activationPage;

            // A licence manager that reports deactivation is shown as failed even after a
            // successful reply; Back stays enabled so the user can go back and try again.
            if (this.activationResult != ActivationResult.Success || this.licenseManager.IsDeactivated)
            {
                this.completeLogo.Hide();
                this.errorPictureBox.Show();
                this.activationPage.BackButtonEnabled = eWizardButtonState.True;
                this.activationPage.FinishButtonEnabled = eWizardButtonState.Auto;
                this.activationPage.CancelButtonEnabled = eWizardButtonState.Auto;

                return;
            }

            this.errorPictureBox.Hide();
            this.completeLogo.Show();
            this.activationPage.BackButtonEnabled = eWizardButtonState.Auto;
            this.activationPage.FinishButtonEnabled = eWizardButtonState.True;
            this.activationPage.CancelButtonEnabled = eWizardButtonState.True;
        }

        /// <summary>
        /// Closes the dialog with OK first. While activating, the user is told the application will
        /// shut down and a quit is requested; otherwise a restart is offered only when the licence
        /// manager asks for that prompt.
        /// </summary>
        private void OnWizardFinish(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.finished = true;

            this.Close();

            if (this.isActivating == true)
            {
                System.Windows.Forms.DialogResult envokingResult = MessageBox.Show(this, Resources2.strShutDownApplication, Resources2.strLicenseManager, MessageBoxButtons.OK, MessageBoxIcon.Information);

                this.licenseManager.OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Quit));

                return;
            }

            if (this.licenseManager.PromptUserForRestartAfterActivate == true)
            {
                if (MessageBox.Show(this, Resources2.strRestartApplication, Resources2.strLicenseManager, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    this.licenseManager.OnApplicationRestartRequested(new ApplicationRestartRequestedEventArgs(RestartMode.Restart));
                }
            }
        }

        /// <summary>
        /// Each tick counts one unit toward BillboardWaitTime. With a wait time of 10, the third
        /// tick shows 7 in the label, and the tenth stops the timer, clears the label and returns
        /// the Next button to automatic state.
        /// </summary>
        private void OnWaitTimerTick(object sender, EventArgs e)
        {
            this.retryCount++;

            int time = licenseManager.BillboardWaitTime - retryCount;

            this.statusLabel.Text = Resources2.strBillboardWaitLabel.Replace(EmbeddedStringTable.ReadPrefixedString(3290), time.ToString());

            if (time > 0)
            {
                progressPictureBox.Invalidate();
            }

            if (retryCount >= licenseManager.BillboardWaitTime)
            {
                this.elapsedTimer.Enabled = false;
                this.statusLabel.Text = "";
                this.waitPage.NextButtonEnabled = eWizardButtonState.Auto;
                progressPictureBox.Invalidate();
            }
        }

        /// <summary>
        /// Hides the real label and draws its text onto the painted surface, offset by the progress
        /// picture's position and centred horizontally: a label 200 wide with text 80 wide starts
        /// 60 pixels in. Empty text, as set when the wait ends, draws nothing.
        /// </summary>
        private void OnStatusLabelPaint(object sender, PaintEventArgs e)
        {
            if (statusLabel.Text != string.Empty)
            {
                LabelX label = this.statusLabel;

                label.Visible = false;

                SizeF stringSize = e.Graphics.MeasureString(label.Text, label.Font);

                e.Graphics.DrawString(label.Text, label.Font, new SolidBrush(label.ForeColor), label.Left - progressPictureBox.Left + ((label.Width - stringSize.Width) / 2f), label.Top - progressPictureBox.Top);
            }
        }

        /// <summary>
        /// The hardware-key link opens the support URL; the shop link opens the purchasing URL with
        /// the licence key appended. An empty URL makes either link do nothing.
        /// </summary>
        private void OnMarkupLinkClick(object sender, DevComponents.DotNetBar.MarkupLinkClickEventArgs e)
        {
            if (string.Equals(e.HRef, "getNewTemporaryHardwareKey") == true)
            {
                if (licenseManager.SupportUrl != string.Empty)
                {
                    System.Diagnostics.Process.Start(licenseManager.SupportUrl);

                    return;
                }
            }

            if (string.Equals(e.HRef, "getLicenseShop") == true)
            {
                if (licenseManager.PurchasingUrl != string.Empty)
                {
                    System.Diagnostics.Process.Start(licenseManager.PurchasingUrl + EmbeddedStringTable.ReadPrefixedString(2355) + licenseManager.LicenseKey);
                }
            }
        }

        /// <summary>
        /// Designer components are released only when called with disposing true, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
