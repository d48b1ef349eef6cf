/*
 * Runs a WPF dispatcher loop on a background STA thread and offers a TaskScheduler whose tasks run
 * on that thread. The constructor blocks until the thread has made its window, then captures the
 * scheduler on the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace branolix.Dev.AppStarter
{
    public class StaTaskSchedulerSource
    {
        private Window staWindow;
        private Thread staThread;
        private TaskScheduler taskScheduler;

        public StaTaskSchedulerSource()
        {
           
            // The event holds the constructor until staWindow is set. Without it,
            // staWindow.Dispatcher could be read while still null.
            using (var ev = new ManualResetEvent(false))
            {
                staThread = new Thread(() =>
                {
                    staWindow = new Window();
                    ev.Set();
                    Dispatcher.Run();
                });
                // As a background thread it doesn't keep the process alive once foreground threads
                // end.
                staThread.IsBackground = true;
                staThread.SetApartmentState(ApartmentState.STA);
                staThread.Start();
                ev.WaitOne();
            }

            // FromCurrentSynchronizationContext must run on the dispatcher thread, where the
            // dispatcher's context is current. Invoke is synchronous, so taskScheduler is set
            // before the constructor returns.
            staWindow.Dispatcher.Invoke(
                new Action(() =>
                {
                    taskScheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext();
                }
                    ));

        }

        public TaskScheduler TaskScheduler
        {
            get
            {
                return taskScheduler;
            }
        }
    }
}
