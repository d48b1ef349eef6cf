using System;
using System.Threading;
using System.Windows.Forms;

namespace branolix.Tests.Gui
{
    /// <summary>
    /// The one thread on which the WinForms tests run, as a WinForms program runs its user
    /// interface: an STA thread with a message loop and WinForms' synchronization context (a test's
    /// own thread has xunit's, and Mono's WinForms wants a single UI thread).
    /// </summary>
    internal static class UiThread
    {
        private static readonly Control Marshaller = Start();

        private static Control Start()
        {
            Control control = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                IntPtr handle = control.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return control;
        }

        public static void Run(Action action)
        {
            Exception error = null;
            Marshaller.Invoke((MethodInvoker)delegate
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            if (error != null)
                throw new Exception("On the UI thread: " + error.Message, error);
        }
    }
}
