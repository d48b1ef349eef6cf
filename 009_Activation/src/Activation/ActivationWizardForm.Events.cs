/*
 * Drives page-to-page movement in the activation wizard: the before-change handler rewrites the
 * target page based on which welcome-page option is chosen and which license-page inputs are
 * filled. Three flags shared with the rest of the form steer it. isWizardShown is set and cleared
 * by the open and close handlers and gates most routing. isNavigatingViaLink is raised only around
 * the link handler's direct page jump so that jump skips routing. isActivating is set by the
 * register and import paths. The other handlers open web pages, put a chosen license file path
 * into the key entry box, and tick auto-activate when the file option is checked.
 */
using System;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using branolix.LicenseManager;

namespace Activation
{
    internal partial class ActivationWizardForm : Office2007Form
    {
        /// <summary>
        /// Each branch redirects by setting e.NewPage, stays put by setting e.Cancel, or returns
        /// and leaves the wizard's default target. The first two checks run even before
        /// isWizardShown is set, so leaving the file import or activation page goes back to the
        /// license page unless a link jump is in progress.
        /// </summary>
        private void OnWizardBeforePageChange(object sender, WizardCancelPageChangeEventArgs e)
        {
            if (e.OldPage == fileImportPage && !isNavigatingViaLink)
            {
                e.NewPage = licensePage;
                productKeyBox.Focus();
                return;
            }
            if (e.OldPage == activationPage && !isNavigatingViaLink)
            {
                e.NewPage = licensePage;
                productKeyBox.Focus();
                return;
            }
            if (isWizardShown && !isNavigatingViaLink)
            {
                // Check scenario in which we display the very first wizard page
                if (e.OldPage == welcomePage)
                {
                    // When the activated box is visible and differs from the stored flag, the flag
                    // is updated and the form closes with DialogResult.Retry instead of changing
                    // page.
                    if (activatedCheckBox.Visible)
                    {
                        if (isActivated != activatedCheckBox.Checked)
                        {
                            isActivated = activatedCheckBox.Checked;
                            e.Cancel = true;
                            this.DialogResult = DialogResult.Retry;

                            this.finished = true;

                            this.Close();
                            return;
                        }
                    }

                    // Options are tested in this order, and each must be both checked and visible,
                    // so a hidden option that is still checked is skipped and the first match
                    // wins.
                    if (activateOption.Checked)
                    {
                        if (activateOption.Visible)
                        {
                            // The status label appears only when no internet connection is
                            // detected.
                            this.statusMessageLabel.Visible = !LicenseManager.IsInternetConnected();
                            e.NewPage = entryKeyPage;
                            return;
                        }
                    }

                    if (importCheckBox.Checked)
                    {
                        if (importCheckBox.Visible)
                        {
                            isActivating = false;
                            e.NewPage = licensePage;
                            productKeyBox.Focus();
                            return;
                        }
                    }
                    if (exitOption.Checked)
                    {
                        if (exitOption.Visible)
                        {
                            e.Cancel = true;
                            this.DialogResult = DialogResult.OK;
                            this.finished = true;
                            this.Close();
                            return;
                        }
                    }
                    if (registerOption.Checked)
                    {
                        if (registerOption.Visible)
                        {
                            isActivating = true;
                            // Both labels pass through NormalizeText before the product key page
                            // shows them.
                            productKeyLabel.Text = NormalizeText(productKeyLabel.Text);
                            licenseTypeLabel.Text = NormalizeText(licenseTypeLabel.Text);
                            e.NewPage = productKeyPage;
                            return;
                        }
                    }

                    // Reached only when no visible option is checked; cancelling keeps the user on
                    // the welcome page.
                    MessageBox.Show(this, "Please select one of the options to continue.", "Product Registration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    e.Cancel = true;
                    return;
                }
                else if (e.OldPage == entryKeyPage)
                {
                    e.NewPage = licensePage;
                    productKeyBox.Focus();
                    return;
                }
                else if (e.OldPage == licensePage)
                {
                    // These checks form one else-if chain, so at most one message appears. Without
                    // a connection the key option is blocked only when no proxy is configured;
                    // with a proxy, the chain ends here and navigation continues.
                    if (keyOption.Checked && !LicenseManager.IsInternetConnected())
                    {
                        if (!licenseManager.UseProxy)
                        {
                            MessageBox.Show(this, "No internet connection is available. Please check your connection settings.", "Product Registration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            e.Cancel = true;
                        }
                    }
                    else if (keyOption.Checked && productKeyBox.Text == "")
                    {
                        MessageBox.Show(this, Resources2.strProvideProductKey, "Product Registration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        e.Cancel = true;
                    }
                    else if (autoActivateCheckBox.Checked && !File.Exists(keyEntryBox.Text))
                    {
                        MessageBox.Show(this, Resources2.strProvideLicenseFile, "Product Registration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        e.Cancel = true;
                    }
                    else if (autoActivateCheckBox.Checked)
                    {
                        // The storage key is the activation hash joined with an embedded string. A
                        // true save result marks Success and anything else resets the result to
                        // None; either way the wizard moves to the activation page.
                        if (licenseManager.TrySaveToStorage(licenseManager.GetActivationHash(false) + EmbeddedStringTable.ReadPrefixedString(396), keyEntryBox.Text))
                        {
                            activationResult = ActivationResult.Success;
                        }
                        else
                        {
                            activationResult = ActivationResult.None;
                        }
                        e.NewPage = activationPage;
                    }

                    // Without auto-activate, checking online activation routes through the
                    // customer info page; otherwise the user goes straight to the product key
                    // page.
                    if (!autoActivateCheckBox.Checked)
                    {
                        if (activateOnlineCheckBox.Checked)
                        {
                            e.NewPage = customerInfoPage;
                            return;
                        }
                        e.NewPage = productKeyPage;
                        return;
                    }
                }
                else
                {
                    if (e.OldPage == customerInfoPage)
                    {
                        if (manualEntryOption.Checked)
                        {
                            // With manual entry, both the first key box and the email box must be
                            // non-empty, or the change is cancelled and the user stays on the
                            // customer info page.
                            if (firstKeyTextBox.Text == "" || emailBox.Text == "")
                            {
                                MessageBox.Show(this, Resources2.strFillOutProxyConfiguration
                                , "Product Registration", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                e.Cancel = true;
                                return;
                            }
                        }

                        e.NewPage = productKeyPage;
                        return;
                    }
                    if (e.OldPage == productKeyPage)
                    {
                        e.NewPage = activationPage;
                        return;
                    }
                }
            }
        }

        private void OnWizardOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // isWizardShown is true only between opening and closing, which enables the routing in
            // the before-change handler.
            this.isWizardShown = true;
        }

        private void OnWizardClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.isWizardShown = false;
        }

        private void OnMarkupLinkClick2(object sender, MarkupLinkClickEventArgs e)
        {
            // Only this one link target triggers the jump. The flag is raised just for the
            // SelectedPage assignment so the before-change handler leaves the move to the file
            // import page unchanged. It is then lowered so later page changes route normally.
            if (e.HRef == "http://www.branolix.example/activatelicense.asp")
            {
                isNavigatingViaLink = true;
                wizard.SelectedPage = fileImportPage;
                isNavigatingViaLink = false;
            }
        }

        private void OnShowInfoMessage(object sender, EventArgs e)
        {
            // The resource id appended to the support page is the proxy info label's text with its
            // markers stripped. The firewall hint appears after the browser has been launched.
            Process.Start("http://www.branolix.example/supportcenter.asp?resourceId=" + StripResourceMarkers(proxyInfoLabel.Text));
            MessageBox.Show(this, "If you are using a firewall, make sure your internet access is authorized by the firewall.", "Let's take a look at the Knowledgebase", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
        private void OnBrowseLicenseFile(object sender, EventArgs e)
        {
            // Only a confirmed dialog replaces the path; cancelling keeps the box's existing text.
            if (licenseFileDialog.ShowDialog() == DialogResult.OK)
            {
                keyEntryBox.Text = licenseFileDialog.FileName;
            }
        }
        private void OnLicenseStatusCheck(object sender, EventArgs e)
        {
            // Opens the license manager's RegistrationUrl through Common.OpenUrl.
            Common.OpenUrl(licenseManager.RegistrationUrl);
        }

        private void OnLicenseStatusRefresh(object sender, EventArgs e)
        {
            // Opens the license manager's PurchasingUrl through Common.OpenUrl.
            Common.OpenUrl(licenseManager.PurchasingUrl);
        }

        private void OnFileOptionChecked(object sender, EventArgs e)
        {
            // Forcing auto-activate on makes the license page check for and save the selected file
            // instead of routing on to product key entry.
            autoActivateCheckBox.Checked = true;
        }
    }
}
