/*
 * These tests check BackgroundService, which is built over a set of app proxies and calls each
 * proxy's BackgroundService on a timer whose period in milliseconds comes from
 * BackgroundServicePeriod and is re-read by UpdateService. Timers fire only after StartService,
 * and WidgetService starts its own at construction. RunBackgroundTask runs work on other threads
 * under a key and drops a second task for a key whose first task is still in runningTasks. A
 * cancelled service run ends in the app's cancel delegate. The tests wait on semaphores and
 * events, each bounded by Wait.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using branolix.m.AppLoader;
using branolix.m.Applications;
using Xunit;

namespace branolix.Tests.Applications
{
    /// <summary>
    /// The timers that run the background service of each loaded app or widget, and the tasks
    /// they hand over, as AppService and WidgetService drive them.
    /// </summary>
    public class BackgroundServiceTests
    {
        /// <summary>
        /// A loaded app seen through its proxy: counts the runs of its background service.
        /// </summary>
        private class CountingProxy : Proxy
        {
            /// <summary>
            /// Counted with Interlocked because the runs happen on service threads while the test
            /// thread reads the count.
            /// </summary>
            public int Runs;
            /// <summary>
            /// Starts at zero and is released once per run, so each successful Wait proves one more
            /// run without guessing a sleep.
            /// </summary>
            public readonly SemaphoreSlim Ran = new SemaphoreSlim(0);

            public override void BackgroundService()
            {
                Interlocked.Increment(ref Runs);
                Ran.Release();
            }
        }

        /// <summary>
        /// Bounds every wait, so a run that never comes fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        [Fact]
        public void A_period_runs_the_service_repeatedly_until_it_is_set_to_zero()
        {
            var apps = new ObservableCollection<Proxy>();
            var service = new BackgroundService(apps);
            service.StartService();
            var app = new CountingProxy();
            // The app joins the collection only after StartService, and its runs here follow from
            // the UpdateService call below.
            apps.Add(app);

            // A 20 ms period, and two successful waits below prove repeated runs rather than a
            // single one.
            app.BackgroundServicePeriod = 20;
            service.UpdateService(app);
            Assert.True(app.Ran.Wait(Wait));
            Assert.True(app.Ran.Wait(Wait));

            // Period zero stops the timer. The first 100 ms sleep lets a tick already in flight
            // finish before the count is taken, and the count must then hold over the next 100 ms.
            app.BackgroundServicePeriod = 0;
            service.UpdateService(app);
            Thread.Sleep(100);
            int runs = app.Runs;
            Thread.Sleep(100);
            Assert.Equal(runs, app.Runs);
        }

        [Fact]
        public void Nothing_runs_before_the_service_is_started_which_the_widget_service_does_at_once()
        {
            Assert.True(new WidgetService().BackgroundService.IsRunning);

            var app = new CountingProxy { BackgroundServicePeriod = 20 };
            // A plain array works as the app set. The 100 ms wait below spans five 20 ms periods,
            // so a running timer would surely have fired.
            var service = new BackgroundService(new[] { app });

            service.UpdateService(app);
            Assert.False(app.Ran.Wait(100));

            service.StartService();
            Assert.True(app.Ran.Wait(Wait));
            // Stopped so the timer does not keep firing after the test ends.
            service.StopService();
        }

        [Fact]
        public void A_task_is_dropped_while_the_same_task_of_the_same_app_runs()
        {
            var service = new BackgroundService(new Proxy[0]);
            var release = new ManualResetEventSlim();
            int runs = 0;
            // Each task blocks on release, for at most Wait, so it stays running while the later
            // calls arrive.
            Action<object> task = state => { Interlocked.Increment(ref runs); release.Wait(Wait); };

            // The third argument is the key: the second "app" call is dropped while the first
            // blocks, and "other" runs, so runs reaches 2, not 3.
            service.RunBackgroundTask(task, null, "app");
            service.RunBackgroundTask(task, null, "app");
            service.RunBackgroundTask(task, null, "other");
            Assert.True(SpinWait.SpinUntil(() => runs == 2, Wait));

            // The app's service ends while the app's task still runs, which stays known.
            var app = new CountingProxy { GUID = "app" };
            service.RunBackgroundTask(app.BackgroundService, app.GUID, CancellationToken.None, app);
            Assert.True(app.Ran.Wait(Wait));
            Thread.Sleep(50);
            // Still dropped, because the blocked "app" task keeps its key taken, so runs stays 2.
            service.RunBackgroundTask(task, null, "app");
            Thread.Sleep(50);
            Assert.Equal(2, runs);

            release.Set();
            // Once released, the ended task leaves runningTasks, after which a new "app" task is
            // accepted and runs becomes 3.
            Assert.True(SpinWait.SpinUntil(() => !service.runningTasks.Any(), Wait));
            service.RunBackgroundTask(task, null, "app");
            Assert.True(SpinWait.SpinUntil(() => runs == 3, Wait));
        }

        [Fact]
        public void A_cancelled_service_run_calls_the_apps_cancel_delegate()
        {
            var service = new BackgroundService(new Proxy[0]);
            var source = new CancellationTokenSource();
            var called = new ManualResetEventSlim();
            var app = new CountingProxy { BackgroundServiceCancellationTokenSource = source, BackgroundServiceCancellationToken = source.Token };
            app.BackgroundServiceCancelDelegate = called.Set;

            // The work cancels the token passed with the run, and the service answers by calling
            // the proxy's BackgroundServiceCancelDelegate.
            service.RunBackgroundTask(() => { source.Cancel(); }, app.GUID, app.BackgroundServiceCancellationToken, app);
            Assert.True(called.Wait(Wait));

            bool calledBack = false;
            var running = new CountingProxy { BackgroundServiceCancelDelegate = () => calledBack = true };
            service.RunBackgroundTask(running.BackgroundService, running.GUID, CancellationToken.None, running);
            Assert.True(running.Ran.Wait(Wait));
            // A run with CancellationToken.None ends normally, and the 50 ms pause gives a late
            // call of the delegate time to show.
            Thread.Sleep(50);
            Assert.False(calledBack);
        }
    }
}
