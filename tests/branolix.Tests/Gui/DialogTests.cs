/*
 * These tests drive WorkerDialog, TaskDialog and ucFormManagement on a UI thread through
 * UiThread.Run. The "WinForms" collection keeps them from running in parallel with the other
 * WinForms tests. ShowDialog and ShowCommandBox block in a modal loop, so WhenShown arms a
 * WinForms timer before each call, and the timer clicks a button from inside that loop.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using branolix.Common.Gui;
using Xunit;

namespace branolix.Tests.Gui
{
    [Collection("WinForms")]
    public class DialogTests
    {
        [Fact]
        public void WorkerDialog_runs_the_work_with_its_argument_and_hands_back_the_result()
        {
            object result = null;
            bool done = false;
            // ShowDialog returns true when the work completes and copies e.Result into result, so
            // the argument 21 becomes 42. ReportProgress throws unless the worker reports
            // progress, so that call must pass too.
            UiThread.Run(() => done = WorkerDialog.ShowDialog("Title", "Working", false, true,
                (s, e) => { ((BackgroundWorker)s).ReportProgress(50); e.Result = (int)e.Argument * 2; }, 21, ref result));

            Assert.True(done);
            Assert.Equal(42, result);
        }

        [Fact]
        public void WorkerDialog_reports_false_and_no_result_when_cancelled_or_failed()
        {
            object result = "unset";
            bool done = true;
            UiThread.Run(() =>
            {
                // Armed before ShowDialog, because ShowDialog does not return until the dialog
                // closes.
                WhenShown<WorkerDialog>(dialog => dialog.CancelButton.PerformClick());
                done = WorkerDialog.ShowDialog("Title", "Working", true, false, (s, e) =>
                {
                    // Polls every 10 ms for up to 500 rounds, about five seconds, then marks the
                    // run cancelled, so the result of 1 is dropped: done is false and result null.
                    for (int i = 0; i < 500 && !WorkerDialog.CancellationPending; i++)
                        Thread.Sleep(10);
                    e.Cancel = WorkerDialog.CancellationPending;
                    e.Result = 1;
                }, ref result);
            });
            Assert.False(done);
            Assert.Null(result);

            result = "unset";
            // An exception in the work gives false and a null result instead of reaching the
            // caller.
            UiThread.Run(() => done = WorkerDialog.ShowDialog("Title", "Working", false, false, (s, e) => { throw new InvalidOperationException(); }, ref result));
            Assert.False(done);
            Assert.Null(result);
        }

        [Fact]
        public void TaskDialog_returns_the_index_of_the_chosen_command_or_minus_one_on_cancel()
        {
            int chosen = -2, cancelled = -2;
            UiThread.Run(() =>
            {
                // Commands are split at '|', so "Re-activate" has index 1, and the cancel button
                // gives -1.
                WhenShown<TaskDialog>(dialog => ButtonOf(dialog, "Re-activate").PerformClick());
                chosen = TaskDialog.ShowCommandBox(null, "Title", "Updates expired", "Until today", "Renew and quit|Re-activate", true);
                WhenShown<TaskDialog>(dialog => dialog.CancelButton.PerformClick());
                cancelled = TaskDialog.ShowCommandBox(null, "Title", "Updates expired", "Until today", "Renew and quit|Re-activate", true);
            });
            Assert.Equal(1, chosen);
            Assert.Equal(-1, cancelled);
        }

        [Fact]
        public void ucFormManagement_brings_a_form_back_where_and_as_big_as_it_was_closed()
        {
            // Both forms share this name, which is all that links the second form to the bounds
            // the first one left.
            const string name = "ucFormManagementTestForm";
            var restored = System.Drawing.Rectangle.Empty;
            UiThread.Run(() =>
            {
                using (Form form = FormWithManagement(name))
                {
                    form.Show();
                    // Set after Show, so these are the bounds in place when the form closes.
                    form.SetBounds(40, 50, 320, 240);
                    form.Close();
                }
                using (Form form = FormWithManagement(name))
                {
                    form.Show();
                    restored = form.Bounds;
                    form.Close();
                }
            });
            Assert.Equal(new System.Drawing.Rectangle(40, 50, 320, 240), restored);
        }

        private static Form FormWithManagement(string name)
        {
            // A manual start position keeps Windows from placing the form itself in place of the
            // restored bounds.
            Form form = new Form { Name = name, StartPosition = FormStartPosition.Manual };
            form.Controls.Add(new ucFormManagement());
            return form;
        }

        private static Button ButtonOf(Form form, string text)
        {
            // Finds the button by its text among the form's child controls.
            return FormFont.GetChildControls(form, null).OfType<Button>().First(b => b.Text == text);
        }

        /// <summary>Acts on the first visible dialog of the type, from within its modal loop.</summary>
        private static void WhenShown<T>(Action<T> act) where T : Form
        {
            // A WinForms timer ticks on the UI thread, which the modal loop keeps pumping, so the
            // tick runs while ShowDialog waits.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // Until a visible dialog of the type exists, the tick returns and the next tick
                // tries again.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // Disposed before acting, so it fires only once even if the act starts another
                // loop.
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }
    }
}
