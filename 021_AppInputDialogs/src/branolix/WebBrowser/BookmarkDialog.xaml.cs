/*
 * Lists, adds and removes bookmarks kept in the current browser's persistence file, and opens one
 * in the given browser. The list is loaded once when the dialog is built, edited in memory, and
 * the whole list is written back to the file after each add or remove.
 */
using System.Collections.Generic;
using System.Windows;
using App.InputDialogs;

namespace branolix.WebBrowser
{
    /// <summary>
    /// The bookmarks: adds the browser's page under a name asked for, removes one, or opens one
    /// in the browser.
    /// </summary>
    public partial class BookmarkDialog : Window
    {
        private readonly BrowserControl browser;
        /// <summary>
        /// Read from App2.CurrentBrowser once, when the dialog is built.
        /// </summary>
        private readonly string fileName = App2.CurrentBrowser.PersistenceFilePath;
        private readonly List<Bookmark> bookmarks;

        public BookmarkDialog(BrowserControl browser)
        {
            InitializeComponent();
            this.browser = browser;
            bookmarks = Bookmark.Load(fileName);
            BookmarkList.ItemsSource = bookmarks;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            string name = browser.WebView.DocumentTitle;
            if (browser.WebView.Url != null && InputDialog.PromptForText(Title, "Name of the bookmark:", ref name))
            {
                bookmarks.Add(new Bookmark { Name = name, Url = browser.WebView.Url.ToString() });
                Bookmark.Save(fileName, bookmarks);
                // A plain List raises no change notices, so the bound view must be refreshed by
                // hand.
                BookmarkList.Items.Refresh();
            }
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected the cast gives null, Remove returns false and the file is not
            // rewritten.
            if (bookmarks.Remove(BookmarkList.SelectedItem as Bookmark))
            {
                Bookmark.Save(fileName, bookmarks);
                BookmarkList.Items.Refresh();
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            if (BookmarkList.SelectedItem != null)
            {
                browser.WebView.Navigate(((Bookmark)BookmarkList.SelectedItem).Url);
                Close();
            }
        }
    }
}
