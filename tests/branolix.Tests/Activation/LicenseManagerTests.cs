/*
 * Tests the licence manager's trial counting, its start checks and its activation wizard by
 * reaching into private state through reflection. The trial tests build a separate manager through
 * its non-public constructor and fill its private usage log and start date directly. The wizard
 * tests configure the shared Instance instead. Run shows the wizard on the UI thread and plays a
 * list of steps from a timer inside the modal loop, each step reading or clicking private controls
 * through Field. A step that fails or times out closes the forms, and its exception is rethrown on
 * the test thread once the wizard has returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using branolix.LicenseManager;
using branolix.Tests.Gui;
using DevComponents.DotNetBar;
using Xunit;

namespace branolix.Tests.Activation
{
    using LicenseManager = global::branolix.LicenseManager.LicenseManager;

    /// <summary>
    /// The licence rules and the activation wizard. Nothing here can pass a licence or trial check:
    /// the hidden-string stand-in gives no usage-data key and no signature key, so every path that
    /// needs one refuses, and the activation service's stand-in declines every key.
    /// </summary>
    [Collection("WinForms")]
    public class LicenseManagerTests
    {
        /// <summary>
        /// Used for every reflective read or write of a private instance field, on the manager and
        /// on the wizard form.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        [Fact]
        public void A_first_start_counts_its_day_and_refuses_to_run_on_when_the_usage_data_cannot_be_stored()
        {
            LicenseManager lm = NewLicenseManager();

            Exception e = Assert.ThrowsAny<Exception>(() => lm.StartSession());

            Assert.Equal("IsolatedStorageAccessException", e.GetType().Name);
            Assert.Equal(LicenseState.Unlicensed, lm.State);
            // The failed start leaves the whole trial period remaining, as no stored usage is read
            // back.
            Assert.Equal(lm.TrialPeriodLength, lm.RemainingTrialPeriodLength);
        }

        [Fact]
        public void The_trial_counts_down_the_days_of_use_or_the_calendar_days_and_ends_at_zero()
        {
            // The usage file cannot be stored here, so the days of use go straight into the log
            // the manager reads it into.
            LicenseManager lm = NewLicenseManager();
            List<DateTime> daysOfUse = UsageLog(lm);
            // Ten entries, three days apart, from 27 days ago up to today (i = 9 gives -27 days, i
            // = 0 gives now).
            for (int i = 9; i >= 0; i--)
                daysOfUse.Add(DateTime.Now.AddDays(-3 * i));
            Assert.Equal(21, lm.RemainingTrialPeriodLength);

            lm.CountEffectiveUseDaysOnly = false;
            // In calendar mode only the private start date matters: 27 days back leaves 3 days, 40
            // days back leaves 0 and expires. This fits a 30-day period.
            typeof(LicenseManager).GetField("startDate", Private).SetValue(lm, DateTime.Now.AddDays(-27));
            Assert.Equal(3, lm.RemainingTrialPeriodLength);
            Assert.False(lm.IsExpired);
            typeof(LicenseManager).GetField("startDate", Private).SetValue(lm, DateTime.Now.AddDays(-40));
            Assert.Equal(0, lm.RemainingTrialPeriodLength);
            Assert.True(lm.IsExpired);

            lm.CountEffectiveUseDaysOnly = true;
            // Back in days-of-use mode, 25 more entries one to twenty-five hours ahead bring the
            // log to 35 entries, and the remaining trial to 0.
            for (int i = 1; i <= 25; i++)
                daysOfUse.Add(DateTime.Now.AddHours(i));
            Assert.Equal(0, lm.RemainingTrialPeriodLength);
        }

        [Fact]
        public void A_clock_set_back_behind_a_day_of_use_stops_the_start()
        {
            LicenseManager lm = NewLicenseManager();
            // The newest entry lies two days before the one logged ahead of it. With this log,
            // StartSession fails with ClockInconsistencyException rather than the storage error of
            // the first test.
            UsageLog(lm).Add(DateTime.Now.AddDays(-1));
            UsageLog(lm).Add(DateTime.Now.AddDays(-3));

            Exception e = Assert.ThrowsAny<Exception>(() => lm.StartSession());

            Assert.Equal("ClockInconsistencyException", e.GetType().Name);
            Assert.Equal(LicenseState.Unlicensed, lm.State);
        }

        [Fact]
        public void Without_a_trial_a_declined_activation_leaves_the_start_refused()
        {
            LicenseManager lm = SharedLicenseManager();
            // As the default user interface hands it over: no trial.
            lm.TrialAvailable = false;
            string result = null;
            bool errorShown = false;

            Run(lm, false, false,
                wizard => { Field<CheckBox>(wizard, "activateOption").Checked = true; return Next(wizard); },
                wizard => Next(wizard),
                wizard => { Field<TextBox>(wizard, "productKeyBox").Text = "TEST-KEY"; return Next(wizard); },
                wizard =>
                {
                    // Returning false here makes Run retry on the next tick, until the posted
                    // reply has moved the wizard to the activation page.
                    if (Field<Wizard>(wizard, "wizard").SelectedPage != Field<WizardPage>(wizard, "activationPage"))
                        return false;
                    result = Field<object>(wizard, "activationResult").ToString();
                    errorShown = Field<PictureBox>(wizard, "errorPictureBox").Visible;
                    return WizardButton(wizard, "finishButton");
                });

            Assert.Equal("Declined", result);
            Assert.True(errorShown);
            Assert.Equal(LicenseState.Unlicensed, lm.State);
            // With TrialAvailable false, a refused activation leaves the manager expired as well
            // as unlicensed.
            Assert.True(lm.IsExpired);
        }

        [Fact]
        public void A_licence_file_with_a_broken_signature_is_not_installed()
        {
            LicenseManager lm = SharedLicenseManager();
            string file = Path.GetTempFileName();
            // The signature element has an empty SignedInfo, so no valid signature can match it.
            File.WriteAllText(file, "<License><Key>TEST-KEY</Key><Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">"
                + "<SignedInfo /><SignatureValue>AAAA</SignatureValue></Signature></License>");
            Exception refused = null;
            bool successShown = true;

            try
            {
                Run(lm, false, false,
                    wizard => { Field<CheckBox>(wizard, "importCheckBox").Checked = true; return Next(wizard); },
                    wizard =>
                    {
                        Field<TextBox>(wizard, "keyEntryBox").Text = file;
                        // The file is stored and then checked on the way to the result page; the
                        // stand-in gives no signature key, so the check throws there.
                        refused = Record.Exception(() => Next(wizard));
                        // Read after the refused Next: the success logo stays hidden.
                        successShown = Field<PictureBox>(wizard, "completeLogo").Visible;
                        return WizardButton(wizard, "finishButton");
                    });
            }
            finally
            {
                // Deleted in finally, so the temporary file is removed even when Run throws.
                File.Delete(file);
            }

            Assert.NotNull(refused);
            Assert.False(successShown);
            Assert.Equal(LicenseState.Unlicensed, lm.State);
            // The key in the refused file is never taken over as the manager's key.
            Assert.NotEqual("TEST-KEY", lm.LicenseKey);
        }

        [Fact]
        public void The_billboard_keeps_Next_disabled_until_its_wait_is_over()
        {
            LicenseManager lm = SharedLicenseManager();
            bool nextAtFirst = true, nextAfterTheWait = false;
            // A 10 by 10 bitmap and a wait of 1 make the billboard show, with its wait, when Run
            // passes showBillboard true.
            lm.BillboardImage = new System.Drawing.Bitmap(10, 10);
            lm.BillboardWaitTime = 1;

            try
            {
                Run(lm, false, true,
                    wizard => { nextAtFirst = Field<Button>(Field<Wizard>(wizard, "wizard"), "nextButton").Enabled; return true; },
                    wizard => (nextAfterTheWait = Field<Button>(Field<Wizard>(wizard, "wizard"), "nextButton").Enabled) && Next(wizard),
                    wizard => WizardButton(wizard, "cancelButton"));
            }
            finally
            {
                // Reset in finally because this is the shared Instance, which the other wizard
                // tests reuse.
                lm.BillboardImage = null;
                lm.BillboardWaitTime = 0;
            }

            Assert.False(nextAtFirst);
            Assert.True(nextAfterTheWait);
        }

        /// <summary>An instance of its own, with a product id of its own: its own usage and licence files.</summary>
        private static LicenseManager NewLicenseManager()
        {
            // The constructor is not public, hence CreateInstance with nonPublic true.
            LicenseManager lm = (LicenseManager)Activator.CreateInstance(typeof(LicenseManager), true);
            // A fresh Guid in "N" format, 32 hex digits, gives each test a product id no other run
            // shares.
            lm.ApplicationId = Guid.NewGuid().ToString("N");
            lm.ProductName = "Licence test";
            lm.SetProductVersion(1, 0, 0);
            return lm;
        }

        /// <summary>The instance the wizard works with, set up for a test product.</summary>
        private static LicenseManager SharedLicenseManager()
        {
            // Every call returns the same Instance, so the settings below overwrite whatever an
            // earlier test left.
            LicenseManager lm = LicenseManager.Instance;
            lm.ApplicationId = "branolix.Tests";
            lm.ProductName = "Licence test";
            lm.SetProductVersion(1, 0, 0);
            lm.PurchasingUrl = "http://localhost/shop";
            lm.PromptUserForRestartAfterActivate = false;
            return lm;
        }

        private static List<DateTime> UsageLog(LicenseManager lm)
        {
            // Returns the manager's own list object, so entries a test adds are exactly what the
            // manager counts.
            return (List<DateTime>)typeof(LicenseManager).GetField("updateCheckLog", Private).GetValue(lm);
        }

        private static T Field<T>(object owner, string name)
        {
            // Searches only the owner's runtime type. A field declared private in a base class is
            // not found, and the cast of the null result then throws.
            return (T)owner.GetType().GetField(name, Private).GetValue(owner);
        }

        private static bool Next(Form wizard)
        {
            return WizardButton(wizard, "nextButton");
        }

        private static bool WizardButton(Form wizard, string name)
        {
            // Returns true so that a step ending in a click counts as done at once.
            Field<Button>(Field<Wizard>(wizard, "wizard"), name).PerformClick();
            return true;
        }

        /// <summary>
        /// Shows the licence wizard and takes the steps in it, one a timer tick from within its
        /// modal loop; a step that returns false is tried again on the next tick. A failing or
        /// hanging step cancels the wizard and fails the test.
        /// </summary>
        private static void Run(LicenseManager lm, bool canTerminateApplication, bool showBillboard, params Func<Form, bool>[] steps)
        {
            // Captured inside the UI-thread closure and rethrown after UiThread.Run has returned.
            Exception failure = null;
            UiThread.Run(() =>
            {
                int step = 0, ticks = 0;
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    // Ticks before the wizard form is visible are skipped and do not count toward
                    // the timeout.
                    Form wizard = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "ActivationWizardForm" && f.Visible);
                    if (wizard == null)
                        return;
                    try
                    {
                        // One counter for all steps: 200 ticks of 50 ms give the whole run about
                        // 10 seconds.
                        if (++ticks > 200)
                            throw new TimeoutException("The wizard hung at step " + step);
                        // Advances only when a step returns true. After the last step the timer is
                        // disposed and the wizard is left to close itself.
                        if (steps[step](wizard) && ++step == steps.Length)
                            timer.Dispose();
                    }
                    catch (Exception e)
                    {
                        timer.Dispose();
                        failure = e;
                        // Forms opened on top of the wizard are closed first, then the wizard
                        // itself, so the modal loop can end.
                        foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != wizard).ToList())
                            other.Close();
                        wizard.GetType().GetField("finished", Private).SetValue(wizard, true);
                        wizard.Close();
                    }
                };
                timer.Start();
                // Blocks in the wizard's modal loop, so the timer must be started before this
                // call, and all steps run inside it.
                lm.ShowLicenseWizard(canTerminateApplication, showBillboard);
            });
            if (failure != null)
                throw new Exception("In the wizard: " + failure.Message, failure);
        }
    }
}
