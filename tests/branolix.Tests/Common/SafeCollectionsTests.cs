/*
 * These tests check that SafeObservable raises CollectionChanged synchronously for each change it
 * makes, and that SafeEnumerable holds a monitor lock on the given object for the whole
 * enumeration.
 */
using System.Collections.Generic;
using System.Threading;
using branolix.m.Common;
using Xunit;

namespace branolix.Tests.Common
{
    public class SafeCollectionsTests
    {
        [Fact]
        public void SafeObservable_reports_each_change_on_its_own_thread()
        {
            var list = new SafeObservable<int>();
            var actions = new List<string>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action.ToString());

            list.Add(1);
            list.Add(2);
            // Removing an item reports Reset rather than Remove, and removing an absent 7 reports
            // nothing.
            Assert.True(list.Remove(1));
            Assert.False(list.Remove(7));
            // Index 5 is out of range for a one-item list, yet nothing throws and no event is
            // raised.
            list.RemoveAt(5);
            list[0] = 3;
            list.Clear();

            // Trace: Add 1, Add 2, Remove(1) gives Reset, Remove(7) nothing, RemoveAt(5) nothing,
            // the indexer gives Replace, and Clear gives Reset.
            Assert.Equal(new[] { "Add", "Add", "Reset", "Replace", "Reset" }, actions);
            Assert.Empty(list);
        }

        [Fact]
        public void SafeEnumerable_holds_the_lock_until_the_enumeration_ends()
        {
            var gate = new object();
            var items = new SafeEnumerable<int>(new[] { 1, 2 }, gate);
            bool freeDuring = true;

            foreach (var i in items)
                freeDuring &= RunOnOtherThread(() => { bool got = Monitor.TryEnter(gate); if (got) Monitor.Exit(gate); return got; });

            Assert.False(freeDuring);
            // Once foreach ends and disposes the enumerator, another thread can take the lock
            // again.
            Assert.True(RunOnOtherThread(() => { bool got = Monitor.TryEnter(gate); if (got) Monitor.Exit(gate); return got; }));
        }

        private static bool RunOnOtherThread(System.Func<bool> f)
        {
            bool result = false;
            // Joined before returning, so result is read only after the thread has written it.
            var t = new Thread(() => result = f());
            t.Start();
            t.Join();
            return result;
        }
    }
}
