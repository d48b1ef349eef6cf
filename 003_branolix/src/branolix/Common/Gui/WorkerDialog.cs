using System;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;
using DevComponents.DotNetBar;

namespace branolix.Common.Gui
{
    /// <summary>
    /// This dialog is a simple UI interface to show the progress of a blocking operation.
    /// </summary>
    public partial class WorkerDialog : Office2007Form
    {
        /// <summary>
        /// Holds the most recently created dialog; CancellationPending reads through it, so only
        /// one dialog should run at a time or the property reports the newest one.
        /// </summary>
        private static WorkerDialog dialog;

        /// <summary>
        /// Starts true, but RunWorkerCompleted always overwrites it before the modal loop ends.
        /// </summary>
        private bool result = true;
        private object resultObj;

        /// <summary>
        /// Static and shared by every caller; each ShowDialog call overwrites it with the UI
        /// culture of its own calling thread.
        /// </summary>
        private static CultureInfo uicu;

        /// <summary>
        /// Constructor
        /// </summary>
        public WorkerDialog()
        {
            InitializeComponent();
            // Being the form's CancelButton gave the button the Cancel result, which would close the
            // dialog at once; it only asks the worker to stop, and the worker's completion closes it.
            buttonCancel.DialogResult = DialogResult.None;
            // Runs after InitializeComponent so the designer-created controls already exist when
            // the form is mirrored.
            RtlUtils.MirrorControl(this);
        }

        /// <summary>
        /// Returns the UI culture of the thread that last opened the dialog.
        /// </summary>
        public static CultureInfo GetUiCulture
        {
            get
            {
                // Null until the first ShowDialog call has run.
                return uicu;
            }
        }

        /// <summary>
        /// Calling this shows a small modal dialog with the passed
        /// title and text and starts the passed DoWorkEventHandler method
        /// on a background thread.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="text">Text that appears above the progress bar</param>
        /// <param name="canCancel">User interface button to cancel the blocking operation</param>
        /// <param name="reportProgress">If you set this to true you can report progress from inside your DoWorkEventHandler method by calling ReportProgress(int) on the BackgroundWorker passed as sender.</param>
        /// <param name="workerMethod">This method will be called on the background thread to do the blocking work.</param>
        /// <returns>True if the worker method completed, false if the blocking operation was canceled.</returns>
        public static bool ShowDialog(string title, string text,
                bool canCancel, bool reportProgress,
                DoWorkEventHandler workerMethod)
        {
            object result = null;
            // The local only fills the ref parameter; the result value is discarded.
            return ShowDialog(title, text, canCancel, reportProgress, workerMethod, ref result);
        }

        /// <summary>
        /// Calling this shows a small modal dialog with the passed
        /// title and text and starts the passed DoWorkEventHandler method
        /// on a background thread.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="text">Text that appears above the progress bar</param>
        /// <param name="canCancel">User interface button to cancel the blocking operation</param>
        /// <param name="reportProgress">If you set this to true you can report progress from inside your DoWorkEventHandler method by calling ReportProgress(int) on the BackgroundWorker passed as sender.</param>
        /// <param name="workerMethod">This method will be called on the background thread to do the blocking work.</param>
        /// <param name="result">If the worker method completed successfully this is the result value.</param>
        /// <returns>True if the worker method completed, false if the blocking operation was canceled.</returns>
        public static bool ShowDialog(string title, string text,
                bool canCancel, bool reportProgress,
                DoWorkEventHandler workerMethod, ref object result)
        {
            // A null argument makes the full overload start the worker through the parameterless
            // RunWorkerAsync.
            return ShowDialog(title, text, canCancel, reportProgress, workerMethod, null, ref result);
        }

        /// <summary>
        /// Calling this shows a small modal dialog with the passed
        /// title and text and starts the passed DoWorkEventHandler method
        /// on a background thread and passes it the argument object.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="text">Text that appears above the progress bar</param>
        /// <param name="canCancel">User interface button to cancel the blocking operation</param>
        /// <param name="reportProgress">If you set this to true you can report progress from inside your DoWorkEventHandler method by calling ReportProgress(int) on the BackgroundWorker passed as sender.</param>
        /// <param name="workerMethod">This method will be called on the background thread to do the blocking work.</param>
        /// <param name="arguments">User defined object that is passed to the worker methods argument property.</param>
        /// <returns>True if the worker method completed, false if the blocking operation was canceled.</returns>
        public static bool ShowDialog(string title, string text,
                bool canCancel, bool reportProgress,
                DoWorkEventHandler workerMethod, object arguments)
        {
            object result = null;
            // A null arguments value here behaves exactly like the overload without arguments.
            return ShowDialog(title, text, canCancel, reportProgress, workerMethod, arguments, ref result);
        }

        /// <summary>
        /// Calling this shows a small modal dialog with the passed
        /// title and text and starts the passed DoWorkEventHandler method
        /// on a background thread and passes it the argument object.
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="text">Text that appears above the progress bar</param>
        /// <param name="canCancel">User interface button to cancel the blocking operation</param>
        /// <param name="reportProgress">If you set this to true you can report progress from inside your DoWorkEventHandler method by calling ReportProgress(int) on the BackgroundWorker passed as sender.</param>
        /// <param name="workerMethod">This method will be called on the background thread to do the blocking work.</param>
        /// <param name="arguments">User defined object that is passed to the worker methods argument property.</param>
        /// <param name="result">If the worker method completed successfully this is the result value.</param>
        /// <returns>True if the worker method completed, false if the blocking operation was canceled.</returns>
        public static bool ShowDialog(string title, string text,
                bool canCancel, bool reportProgress,
                DoWorkEventHandler workerMethod, object arguments, ref object result)
        {
            // Create a new dialog and set its properties.
            dialog = new WorkerDialog();
            dialog.SetTitle(title);
            dialog.SetText(text);
            // Must run before StartWorker, because ReportProgress throws unless
            // WorkerReportsProgress was set first.
            if (reportProgress) dialog.SetProgressType(eProgressItemType.Standard);
            else dialog.SetProgressType(eProgressItemType.Marquee);
            // Also overrides the designer default of WorkerSupportsCancellation, so a hidden
            // button also makes CancelAsync invalid for this worker.
            dialog.SetCancelButton(canCancel);
            dialog.SetWorkerMethod(workerMethod);
            // Captured before the worker starts so the worker thread can read it through
            // GetUiCulture and apply it to itself.
            uicu = CultureInfo.CurrentUICulture;
            // Null and a missing argument are treated the same; either way the worker sees a null
            // e.Argument.
            if (arguments == null)
            {
                // The worker starts before the dialog is shown; a very fast task can complete
                // while ShowDialog is still opening.
                dialog.StartWorker();
            }
            else
            {
                dialog.StartWorker(arguments);
            }

            // Show the dialog.
            DialogResult dr;
            try
            {
                // Blocks until RunWorkerCompleted calls Close; the ShowDialog return value is not
                // used.
                dr = dialog.ShowDialog();
            }
            catch
            {
                // If showing the dialog throws, the call reports false and leaves result
                // untouched, even though the worker may still be running.
                return false;
            }
            // Null whenever the worker was canceled or threw, so callers should check the return
            // value before using it.
            result = dialog.resultObj;
            return dialog.result;
        }

        /// <summary>
        /// Returns true if the backgroundworker has a pending cancel, false otherwise.
        /// You can use this to determine if your work method should stop working.
        /// </summary>
        public static bool CancellationPending
        {
            get
            {
                // Throws NullReferenceException if no dialog has ever been shown.
                return dialog.backgroundWorker1.CancellationPending;
            }
        }

        /// <summary>
        /// The result value of the worker method if it completed successfully, null otherwise.
        /// </summary>
        public object Result
        {
            get
            {
                return resultObj;
            }
        }

        /// <summary>
        /// Use this to change the dialog title.
        /// </summary>
        /// <param name="title">Title</param>
        public void SetTitle(string title)
        {
            this.Text = title;
        }

        /// <summary>
        /// Use this to change the dialog text.
        /// </summary>
        /// <param name="text">Text</param>
        public void SetText(string text)
        {
            this.labelX1.Text = text;
        }

        /// <summary>
        /// Sets the progressbar mode. Marquee displays a bar that runs back and forth and
        /// is used for operations of unknown length and progress; only Standard lets the
        /// worker report progress.
        /// </summary>
        public void SetProgressType(DevComponents.DotNetBar.eProgressItemType type)
        {
            progressBarX1.ProgressType = type;
            // Ties reporting to Standard mode; in Marquee mode any ReportProgress call from the
            // worker throws InvalidOperationException.
            backgroundWorker1.WorkerReportsProgress = type == eProgressItemType.Standard;
        }

        /// <summary>
        /// Call this to make the cancel button visible or invisible.
        /// </summary>
        public void SetCancelButton(bool visible)
        {
            this.buttonCancel.Visible = visible;
            backgroundWorker1.WorkerSupportsCancellation = visible;
        }

        /// <summary>
        /// Set this to the method you want to run in the background.
        /// </summary>
        /// <param name="method">DoWork EventHandler method</param>
        public void SetWorkerMethod(DoWorkEventHandler method)
        {
            // With a null method no DoWork handler is attached, so the worker finishes at once
            // with a null result and the dialog closes.
            if (method != null)
                backgroundWorker1.DoWork += method;
        }

        /// <summary>
        /// This starts the DoWorkEventHandler method with a null argument.
        /// Use this only if there is no need to pass arguments to your DoWorkers method.
        /// </summary>
        public void StartWorker()
        {
            // RunWorkerAsync throws InvalidOperationException if the worker is already busy, so
            // each dialog can start only once.
            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// This starts the DoWorkEventHandler method with the passed object
        /// as an argument.
        /// </summary>
        /// <param name="argument">Object that will be passed to the backgrounds worker methods "argument" property.</param>
        public void StartWorker(object argument)
        {
            backgroundWorker1.RunWorkerAsync(argument);
        }

        /// <summary>
        /// Event handler for the cancel button. There is no need to call this on your own.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Only requests cancellation; the worker method has to poll CancellationPending and
            // set e.Cancel for the dialog to report false.
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// When the backgroundWorker task completes or is canceled this event handler is called.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception from the worker counts as failure just like a cancel; it is swallowed
            // and never rethrown to the caller.
            result = !e.Cancelled && e.Error == null;
            // e.Result is read only on success, because reading it after an error or a cancel
            // throws.
            if (result)
                resultObj = e.Result;
            else
                resultObj = null;
            // Runs on the UI thread, which ends the modal loop in ShowDialog.
            Close();
        }

        /// <summary>
        /// This event is called when the ReportProgress() method of the backgroundWorker is called.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The value is passed straight through; the worker should keep reported percentages
            // within the bar's range, 0 to 100 for a percentage.
            progressBarX1.Value = e.ProgressPercentage;
        }
    }
}
