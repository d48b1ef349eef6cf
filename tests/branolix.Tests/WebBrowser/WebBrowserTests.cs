/*
 * The extern alias webbrowser selects the browser program's assembly, whose types the using
 * directive below brings in.
 */
extern alias webbrowser;

using System;
using System.Collections.Generic;
using System.IO;
using branolix.m.Common;
using webbrowser::branolix.WebBrowser;
using Xunit;

namespace branolix.Tests.WebBrowser
{
    /// <summary>
    /// The web browser program (021): its command line, as App2 reads it, and its bookmarks, as
    /// the bookmark dialog keeps them. App2 and the dialog are WPF and do not load here.
    /// </summary>
    public class WebBrowserTests
    {
        [Fact]
        public void The_command_line_gives_each_option_its_value_a_bare_flag_an_empty_one_and_an_absent_one_none()
        {
            var args = new CommandLineArguments(new[] { @"C:\APPS\branolix.WebBrowser.exe", "branolix://browser",
                "--first-instance", "--url", "http://127.0.0.1/start", "--force-restart", "true" });

            // An option followed by another option gets an empty string, and one followed by a
            // value gets that value.
            Assert.Equal(string.Empty, args["--first-instance"]);
            Assert.Equal("http://127.0.0.1/start", args["--url"]);
            Assert.Equal("true", args["--force-restart"]);
            Assert.Null(args["--settings"]);
            // A token that is not an option, like the URI after the program path, is not a key and
            // reads as null, as does an option that is absent.
            Assert.Null(args["branolix://browser"]);
        }

        [Fact]
        public void Bookmarks_are_kept_in_the_persistence_file_in_their_order_and_none_before_the_first()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // The file does not exist yet, so Load gives an empty list instead of failing.
                Assert.Empty(Bookmark.Load(file));

                Bookmark.Save(file, new List<Bookmark>
                {
                    new Bookmark { Name = "Start", Url = "http://127.0.0.1/start" },
                    new Bookmark { Name = "A & B", Url = "http://127.0.0.1/?a=1&b=2" },
                });
                List<Bookmark> loaded = Bookmark.Load(file);

                Assert.Equal(new[] { "Start", "A & B" }, loaded.ConvertAll(b => b.Name));
                // Names and URLs containing "&" come back unchanged and in their saved order.
                Assert.Equal(new[] { "http://127.0.0.1/start", "http://127.0.0.1/?a=1&b=2" }, loaded.ConvertAll(b => b.Url));
            }
            finally
            {
                // File.Delete does nothing when the file is missing, so cleanup also works if Save
                // never wrote it.
                File.Delete(file);
            }
        }
    }
}
