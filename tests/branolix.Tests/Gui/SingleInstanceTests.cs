using System.Threading;
using branolix.Common.Gui;
using Xunit;

namespace branolix.Tests.Gui
{
    [Collection("WinForms")]
    public class SingleInstanceTests
    {
        private class Receiver : ISingleInstanceForm
        {
            public SingleInstance SingleInstance { get; set; }

            public void SecondInstanceStarted(string[] args)
            {
            }
        }

        // Named mutexes are not shared across processes on Mono, so the instances here are threads
        // of one process. What a second start hands on cannot arrive here: Mono's remoting publishes
        // the well-known IpcObject type at once, so the first start's own object cannot be published
        // under the same name (the .NET Framework publishes the type lazily).
        [Fact]
        public void A_start_after_a_crash_runs_and_a_second_start_finds_it_running()
        {
            // A crashed instance: its thread ends while it holds the instance mutex.
            var crashed = new Thread(() => new SingleInstance(new Receiver(), new string[0]));
            crashed.Start();
            crashed.Join();

            var first = new Receiver();
            var one = new SingleInstance(first, new string[0]);
            Assert.True(one.First);
            Assert.Same(one, first.SingleInstance);

            SingleInstance two = null;
            var second = new Thread(() => two = new SingleInstance(new Receiver(), new[] { "/open", "x.txt" }));
            second.Start();
            second.Join();
            Assert.False(two.First);
            one.ReleaseMutex();
        }
    }
}
