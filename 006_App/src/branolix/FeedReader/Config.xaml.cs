using System.Windows;
using System.Windows.Controls;

namespace branolix.FeedReader
{
    /// <summary>
    /// The feed reader's screen: its feed list (add, remove), the refresh period and the cache.
    /// </summary>
    public partial class Config : UserControl
    {
        private readonly FeedReaderApplication app;

        public Config(FeedReaderApplication app)
        {
            InitializeComponent();
            this.app = app;
            DataContext = app;
            // The slider sets the app's period through its binding; the period is kept under the
            // key LoadSettings reads it from.
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "BackgroundServicePeriod")
                    app.Settings.UserSettings[StringLookup.Get(892)].SetValue(app.BackgroundServicePeriod);
            };
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (app.AddFeed(NewUrl.Text) != null)
            {
                app.UpdateNewsFeeds();
                app.SaveSettings();
                NewUrl.Text = string.Empty;
            }
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (Feeds.SelectedItem is FeedReaderApplication.Feed feed)
            {
                app.Feeds.Remove(feed);
                app.UpdateNewsFeeds();
                app.SaveSettings();
            }
        }

        private void ClearCache_Click(object sender, RoutedEventArgs e)
        {
            app.ClearCache();
        }
    }
}
