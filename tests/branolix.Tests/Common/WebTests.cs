/*
 * These tests check WebUtilities and CachedSyndicationFeed against LoopbackHttpServer, whose Set
 * serves content under a name with an optional content type and last-modified time.
 * GetHttpResource returns the content and size, or an empty string and -1 when it fails.
 * GetHttpResourceStatus compares a stored size and date with the server's. CachedSyndicationFeed
 * returns only items it has not seen and carries what it has seen across instances through its
 * cache file.
 */
using System;
using System.IO;
using System.Linq;
using branolix.m.Common;
using Xunit;

namespace branolix.Tests.Common
{
    public class WebTests
    {
        /// <summary>
        /// Builds an RSS 2.0 document with one item per id, using the id as both guid and title,
        /// each item dated a day before the previous one.
        /// </summary>
        private static string Rss(params string[] items)
        {
            return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>t</title><link>http://example.invalid/</link><description>d</description>"
                + string.Concat(items.Select((id, i) => "<item><guid>" + id + "</guid><title>" + id + "</title><pubDate>" + new DateTime(2020, 1, 10 - i).ToString("R") + "</pubDate></item>"))
                + "</channel></rss>";
        }

        [Fact]
        public void GetHttpResource_downloads_the_body()
        {
            using (var server = new LoopbackHttpServer())
            {
                var uri = server.Set("a.txt", "hello");

                var resource = WebUtilities.GetHttpResource(uri, null, null);

                Assert.Equal("hello", resource.Content);
                // Size is the byte count of "hello".
                Assert.Equal(5, resource.Size);

                var missing = WebUtilities.GetHttpResource(new Uri(server.BaseUri, "missing.txt"), null, null);
                // A missing resource gives Size -1 and empty Content rather than an exception.
                Assert.Equal(-1, missing.Size);
                Assert.Equal("", missing.Content);
            }
        }

        [Fact]
        public void GetHttpResource_reads_local_files()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "local");

            // A file URI is read from disk, and once the file is deleted the size falls to -1.
            Assert.Equal("local", WebUtilities.GetHttpResource(new Uri(file), null, null).Content);
            File.Delete(file);
            Assert.Equal(-1, WebUtilities.GetHttpResource(new Uri(file), null, null).Size);
        }

        [Fact]
        public void GetHttpResourceStatus_compares_size_and_date_with_the_stored_copy()
        {
            using (var server = new LoopbackHttpServer())
            {
                var stamp = new DateTime(2020, 5, 1, 12, 0, 0, DateTimeKind.Utc);
                var uri = server.Set("r.txt", "12345", lastModified: stamp);
                var seen = WebUtilities.GetHttpResource(uri, null, null);

                // Same size and same date give Current. Size 6 against the stored 5 gives
                // Modified, and so does size 5 with a date a day later.
                Assert.Equal(HttpResourceStatus.Current, WebUtilities.GetHttpResourceStatus(seen, null, null));
                server.Set("r.txt", "123456", lastModified: stamp);
                Assert.Equal(HttpResourceStatus.Modified, WebUtilities.GetHttpResourceStatus(seen, null, null));
                server.Set("r.txt", "54321", lastModified: stamp.AddDays(1));
                Assert.Equal(HttpResourceStatus.Modified, WebUtilities.GetHttpResourceStatus(seen, null, null));
                // No stored date or size, and a folder URI, give Undefined, as does a stored copy
                // whose URI now returns nothing.
                Assert.Equal(HttpResourceStatus.Undefined, WebUtilities.GetHttpResourceStatus(DateTime.MinValue, 0, new Uri(Path.GetTempPath()), null, null));
                Assert.Equal(HttpResourceStatus.Undefined, WebUtilities.GetHttpResourceStatus(seen.LastMofified, seen.Size, new Uri(server.BaseUri, "missing.txt"), null, null));
            }
        }

        [Fact]
        public void CachedSyndicationFeed_returns_only_unseen_items_and_survives_a_restart_through_its_cache()
        {
            // A unique cache file per run, deleted at the end.
            var cache = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            using (var server = new LoopbackHttpServer())
            {
                var uri = server.Set("feed.xml", Rss("one", "two"), "application/rss+xml");
                var feed = new CachedSyndicationFeed(uri, cache);

                var first = feed.UpdateFeed();
                // "two" is dated a day before "one", so the new items come back oldest first.
                Assert.Equal(new[] { "two", "one" }, first.Select(i => i.Id));
                Assert.True(feed.SaveToCache());

                server.Set("feed.xml", Rss("three", "one", "two"), "application/rss+xml");
                var restarted = new CachedSyndicationFeed(uri, cache);
                // A new instance over the same cache already knows "one" and "two", so only
                // "three" is new, while Feed holds all three items.
                Assert.Equal(new[] { "three" }, restarted.UpdateFeed().Select(i => i.Id));
                Assert.Equal(3, restarted.Feed.Items.Count());

                server.Set("feed.xml", "not a feed");
                // Unparsable content yields no items and keeps the previous feed.
                Assert.Empty(restarted.UpdateFeed());
                Assert.Equal(3, restarted.Feed.Items.Count());

                server.Set("feed.xml", Rss().Replace("</channel>", "<item><description>untitled</description></item></channel>"), "application/rss+xml");
                // An item with neither guid nor title still comes back as one new item.
                Assert.Single(restarted.UpdateFeed());
            }
            File.Delete(cache);
        }
    }
}
