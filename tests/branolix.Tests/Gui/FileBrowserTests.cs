/*
 * FileBrowser is shown in a form on the UI thread and pointed at a temp folder holding a
 * subfolder, a 2048-byte a.txt and b.log. The test checks the tree it builds under the root, its
 * columns and cell texts, the round trip of SelectedPath, and that a browser with no RootPath
 * lists nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using branolix.Common.Gui;
using DevComponents.AdvTree;
using Xunit;

namespace branolix.Tests.Gui
{
    [Collection("WinForms")]
    public class FileBrowserTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own folder, which Dispose
        /// deletes.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "fb" + Guid.NewGuid().ToString("N"));

        public FileBrowserTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            // 2048 bytes shows as "2 KB" in the Size cell.
            File.WriteAllBytes(Path.Combine(root, "a.txt"), new byte[2048]);
            File.WriteAllText(Path.Combine(root, "b.log"), "x");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void FileBrowser_lists_a_folder_with_its_details_in_their_columns_and_selects_a_path()
        {
            UiThread.Run(() =>
            {
                using (var form = new Form())
                {
                    var browser = new FileBrowser();
                    form.Controls.Add(browser);
                    form.Show();
                    browser.RootPath = root;
                    // Set after RootPath, the filter still takes effect: b.log drops out, leaving
                    // sub and a.txt.
                    browser.FileExtensionFilter = "*.txt";

                    Assert.Equal(1, browser.Nodes.Count);
                    NodeCollection children = browser.Nodes[0].Nodes;
                    Assert.Equal(2, children.Count);
                    // The folder is listed before the file.
                    Node folder = children[0], file = children[1];
                    Assert.Equal("sub", folder.Text);
                    Assert.Equal("a.txt", file.Text);

                    Assert.Equal(new[] { "Name", "Size", "Type", "Date Modified" }, browser.Columns.ConvertAll(c => c.Text));
                    Assert.Equal("2 KB", file.Cells[1].StringValue);
                    Assert.Equal(".txt", file.Cells[2].StringValue);
                    // The date cell is the last write time as DateTime.ToString() renders it in
                    // the current culture.
                    Assert.Equal(File.GetLastWriteTime(Path.Combine(root, "a.txt")).ToString(), file.Cells[3].StringValue);
                    // A folder's Size cell is empty.
                    Assert.Equal("", folder.Cells[1].StringValue);
                    Assert.Equal(Directory.GetLastWriteTime(Path.Combine(root, "sub")).ToString(), folder.Cells[3].StringValue);

                    browser.SelectedPath = Path.Combine(root, "a.txt");
                    // Setting SelectedPath selects the matching node, and reading it back returns
                    // the same full path.
                    Assert.Same(file, browser.SelectedNode);
                    Assert.Equal(Path.Combine(root, "a.txt"), browser.SelectedPath);

                    var unrooted = new FileBrowser();
                    unrooted.FileExtensionFilter = "*.txt";
                    // A filter alone, without a RootPath, builds no nodes.
                    Assert.Equal(0, unrooted.Nodes.Count);
                }
            });
        }
    }
}
