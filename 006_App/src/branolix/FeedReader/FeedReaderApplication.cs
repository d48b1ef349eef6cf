/*
 * Reads syndication feeds in the background and turns new items into user notifications on top of
 * the branolix.m.Sdk.App base. Main only sends a query. When the matching Result arrives, the
 * version is stored and UpdateAppResources runs LoadSettings, which fills Feeds, rebuilds
 * newsFeeds and saves settings, and then loads four icons. Feeds holds the persisted URL and
 * cache-file pairs shown in the Config view. newsFeeds holds the live feed objects that CheckFeeds
 * walks, and it changes only when UpdateNewsFeeds rebuilds it from Feeds. Clicking a notification
 * opens the link that CheckFeeds stored in its Data.
 */
using App.Feeds;
using branolix.Localization.Wpf;
using branolix.m.Common;
using branolix.m.Messages;
using branolix.m.Sdk;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Windows;
using System.Windows.Media.Imaging;

namespace branolix.FeedReader
{
    public class FeedReaderApplication : branolix.m.Sdk.App
    {
        #region Member

        /// <summary>
        /// The icons stay null until UpdateAppResources decodes them, or for good if decoding
        /// fails; CheckFeeds then leaves the notification icon unset.
        /// </summary>
        BitmapImage? BmpBookmark = null;
        BitmapImage? BmpEventInvitation = null;
        BitmapImage? BmpReminder = null;
        BitmapImage? BmpTodo = null;

        /// <summary>
        /// Rebuilt by UpdateNewsFeeds from Feeds, plus one extra feed whose URL is built in
        /// FetchUrlCopticker.
        /// </summary>
        public SafeObservable<CachedSyndicationFeed> newsFeeds = [];
        public SafeObservable<Feed> Feeds = [];

        /// <summary>
        /// Created once by GetUserInterface and reused afterwards.
        /// </summary>
        Config? Configuration = null;

        public Dictionary<string, string>? USettings;

        /// <summary>
        /// Set while CheckFeeds runs, so a call that overlaps a running pass returns at once.
        /// </summary>
        bool bProcessingFeed = false;

        string FetchUrlCopticker = "";

        string SymAppVersion = StringLookup.Get(1343);

        /// <summary>
        /// Starting at 4 lets the first pass update a throttled feed at once. Each later pass then
        /// skips it four times, from 0 to 4, and updates it on the fifth.
        /// </summary>
        int updatingFeedsCountL = 4;

        #endregion Member

        public FeedReaderApplication()
        {
            HandleUserNotification += OnHandleUserNotification;
            Result += FeedReaderApplication_Result;
        }

        void FeedReaderApplication_Result(object sender, QueryEventArgs e)
        {
            if (e.Query == StringLookup.Get(1))
            {
                SymAppVersion = (e.Result as Version).ToString(3);
                UpdateAppResources();
            }
        }

        /// <summary>
        /// Data carries the item's first link, set in CheckFeeds; notifications with null or empty
        /// Data are ignored.
        /// </summary>
        void OnHandleUserNotification(object sender, UserNotificationEventArgs e)
        {
            if (e.UserNotification != null)
            {
                if (!string.IsNullOrEmpty(e.UserNotification.Data))
                {
                    OpenURL(e.UserNotification.Data, false);
                }
            }
        }

        public override void Main(object? args)
        {
            SendQuery(StringLookup.Get(1), true);
        }

        /// <summary>
        /// Settings load first, so newsFeeds exists before any icon is decoded. Each icon is scaled
        /// to 48 pixels wide and uses OnLoad caching, which reads the stream during EndInit. An
        /// exception skips every icon after the failing one, and those icons stay null.
        /// </summary>
        private void UpdateAppResources()
        {
            Stream? Strea = null;
            LoadSettings();
            try
            {
                Strea = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.Get(16));
                BmpBookmark = new BitmapImage();
                BmpBookmark.BeginInit();
                BmpBookmark.StreamSource = Strea;
                BmpBookmark.DecodePixelWidth = 48; // Scale entry size
                BmpBookmark.CacheOption = BitmapCacheOption.OnLoad;
                BmpBookmark.EndInit();

                Strea = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.Get(79));
                BmpEventInvitation = new BitmapImage();
                BmpEventInvitation.BeginInit();
                BmpEventInvitation.StreamSource = Strea;
                BmpEventInvitation.DecodePixelWidth = 48; // Scale entry size
                BmpEventInvitation.CacheOption = BitmapCacheOption.OnLoad;
                BmpEventInvitation.EndInit();

                Strea = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.Get(134));
                BmpReminder = new BitmapImage();
                BmpReminder.BeginInit();
                BmpReminder.StreamSource = Strea;
                BmpReminder.DecodePixelWidth = 48; // Scale entry size
                BmpReminder.CacheOption = BitmapCacheOption.OnLoad;
                BmpReminder.EndInit();

                Strea = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringLookup.Get(193));
                BmpTodo = new BitmapImage();
                BmpTodo.BeginInit();
                BmpTodo.StreamSource = Strea;
                BmpTodo.DecodePixelWidth = 48; // Scale entry size
                BmpTodo.CacheOption = BitmapCacheOption.OnLoad;
                BmpTodo.EndInit();
            }
            catch // not critical
            { }
        }

        /// <summary>
        /// The list control is bound to Feeds, so entries added later appear without rebinding.
        /// </summary>
        public override FrameworkElement? GetUserInterface()
        {
            if (Configuration == null)
            {
                Configuration = new Config(this);
                Configuration.Feeds.ItemsSource = Feeds;
            }

            return Configuration;
        }

        /// <summary>
        /// Builds a temp-directory path from a fixed prefix, the URL's ToMD5 value and a suffix, so
        /// the same URL always maps to the same cache file.
        /// </summary>
        public string getCacheFileName(string url)
        {
            return Path.Combine(Path.GetTempPath(), StringLookup.Get(258) + url.ToMD5() + StringLookup.Get(269));
        }

        /// <summary>
        /// Each file is deleted on its own, so one file that cannot be deleted does not stop the
        /// rest. newsFeeds is then rebuilt from Feeds.
        /// </summary>
        public void ClearCache()
        {
            string TempPath = Path.GetTempPath();
            string[] Items = Directory.GetFiles(TempPath, StringLookup.Get(282));

            foreach (string Item in Items)
            {
                try
                {
                    File.Delete(Item);
                }
                catch
                { }
            }
            UpdateNewsFeeds();
        }

        /// <summary>
        /// A malformed URL throws in new Uri and makes the method return null. The result of
        /// SaveToCache is not checked, so the Feed is added either way. The new feed reaches
        /// newsFeeds only at the next UpdateNewsFeeds call and is persisted only by SaveSettings.
        /// </summary>
        public Feed? AddFeed(string url)
        {
            CachedSyndicationFeed? NewItem = null;
            Feed? NewFeed = null;
            try
            {
                NewItem = new(new Uri(url), getCacheFileName(url));
                bool Success = NewItem.SaveToCache();
                NewFeed = new Feed();
                NewFeed.URL = url;
                NewFeed.CacheFile = NewItem.CacheFile;
                Feeds.Add(NewFeed);
                NewItem = null;
                return NewFeed;
            }
            catch
            { return null; }
        }

        private void LoadSettings()
        {
            // The first-start flag defaults to true when nothing is stored, and SaveSettings
            // clears it below, so the three language-dependent default feeds are added only once.
            bool FirstStart = Settings.UserSettings[StringLookup.Get(307)].GetValue<bool>(true);
            Feeds.Clear();
            if (FirstStart)
            {
                if (Helper.GetLanguage(true) == StringLookup.Get(316))
                {
                    AddFeed(StringLookup.Get(321));
                    AddFeed(StringLookup.Get(420));
                    AddFeed(StringLookup.Get(535));
                }
                else
                {
                    AddFeed(StringLookup.Get(610));
                    AddFeed(StringLookup.Get(705));
                    AddFeed(StringLookup.Get(806));
                }
            }

            List<string>? SavedItems = Settings.UserSettings[StringLookup.Get(881)].GetValue<List<string>>(null);
            if (SavedItems != null)
            {
                foreach (string SavedItem in SavedItems)
                {
                    // Entries are kept only when splitting on '|' yields exactly two parts; any
                    // other entry is dropped.
                    string[] Parts = SavedItem.Split('|');
                    if (Parts.Length == 2)
                    {
                        Feed NewFeed = new Feed();
                        NewFeed.URL = Parts[0];
                        NewFeed.CacheFile = Parts[1];
                        Feeds.Add(NewFeed);
                    }
                }
            }
            UpdateNewsFeeds();
            // 900000 is used when no user value is stored.
            BackgroundServicePeriod = Settings.UserSettings[StringLookup.Get(892)].GetValue<int>(900000);
            // Writes the list back and clears the first-start flag.
            SaveSettings();
        }

        /// <summary>
        /// A Feed whose URL fails to parse is left out of newsFeeds without notice.
        /// </summary>
        internal void UpdateNewsFeeds()
        {
            newsFeeds.Clear();
            foreach (Feed Item in Feeds)
            {
                try
                {
                    newsFeeds.Add(new CachedSyndicationFeed(new Uri(Item.URL), Item.CacheFile));
                }
                catch
                { }
            }

            string UserValue = Settings.UserSettings[StringLookup.Get(939)].GetValue<string>(string.Empty);
            FetchUrlCopticker = StringLookup.Get(952);
            // The template comes from the lookup table unless the default settings override it.
            FetchUrlCopticker = Settings.DefaultSettings[StringLookup.Get(1118)].GetValue<string>(FetchUrlCopticker);
            // The template's placeholders are filled, in argument order, with the UI language
            // code, the hardware id, the user value and the version.
            FetchUrlCopticker = string.Format(FetchUrlCopticker, CultureManager.UICulture.TwoLetterISOLanguageName, Helper.GetHardwareId(), UserValue, SymAppVersion);
            try
            {
                newsFeeds.Add(new CachedSyndicationFeed(new Uri(FetchUrlCopticker), getCacheFileName(FetchUrlCopticker)));
            }
            catch
            { }
        }

        public void SaveSettings()
        {
            // Saves cfg data
            List<string> SaveItems = [];
            foreach (Feed Item in Feeds)
            {
                // Writes URL, separator and cache file in the form that LoadSettings splits back
                // into two parts.
                SaveItems.Add(Item.URL + StringLookup.Get(1135) + Item.CacheFile);
            }
            Settings.UserSettings[StringLookup.Get(881)].SetValue(SaveItems);
            Settings.UserSettings[StringLookup.Get(307)].SetValue(false);
        }

        /// <summary>
        /// Only delegates to CheckFeeds.
        /// </summary>
        public override void BackgroundService()
        {
            CheckFeeds();
        }

        public void CheckFeeds()
        {
            CachedSyndicationFeed? feed = null;
            List<SyndicationItem>? newNewsItems = null;
            int itemCount = 0;
            UserNotification? Note;

            if (bProcessingFeed)
            {
                return;
            }
            bProcessingFeed = true;

            try
            {
                foreach (CachedSyndicationFeed newsFeed in newsFeeds)
                {
                    feed = newsFeed;
                    try
                    {
                        // The throttle counter is shared by all matching feeds. With two of them
                        // in one pass, the first updates and resets the counter to 0, and the
                        // second is skipped because the counter goes from 0 to 1.
                        if (feed.Url.AbsoluteUri.StartsWith(StringLookup.Get(1138)))
                        {
                            if (updatingFeedsCountL < 4)
                            {
                                updatingFeedsCountL++;
                                continue;
                            }
                            updatingFeedsCountL = 0;
                        }
                        // Updates the cached feed
                        newNewsItems = feed.UpdateFeed();
                        // Than get the user settings
                        itemCount = Settings.UserSettings[StringLookup.Get(1223)].GetValue<int>(5);
                        // Only the last itemCount new items are kept, with 5 as the default. With
                        // 8 new items and a cap of 5, GetRange(3, 5) keeps items 3 to 7. A cap of
                        // 0 keeps none. A negative cap throws, so the feed lands in the catch
                        // below and its cache is not saved.
                        if (newNewsItems.Count > itemCount)
                        {
                            newNewsItems = newNewsItems.GetRange(newNewsItems.Count - itemCount, itemCount);
                        }
                        // Now we send a userNotification for each new item
                        foreach (SyndicationItem item in newNewsItems)
                        {
                            Note = new UserNotification();
                            Note.Title = item.Title?.Text ?? string.Empty;

                            if (item.Links.Count > 0)
                            {
                                // Only the first link is kept; OnHandleUserNotification opens it
                                // on click.
                                Note.Data = item.Links[0].Uri.AbsoluteUri;
                            }

                            if (item.Summary != null)
                            {
                                Note.Body = item.Summary.Text;
                            }

                            // The URL rules are tested in order and the first match picks the
                            // icon. The extra feed is found by exact match with FetchUrlCopticker,
                            // so it matches only when Uri normalisation leaves that string
                            // unchanged.
                            if (feed.Url.AbsoluteUri.StartsWith(StringLookup.Get(1244)) || feed.Url.AbsoluteUri.Contains(StringLookup.Get(610)))
                            {
                                // vor icon setzen sicherstellen, dass bild existiert
                                if (BmpBookmark != null)
                                { Note.Icon = BmpBookmark; }
                            }
                            else
                            if (feed.Url.AbsoluteUri == FetchUrlCopticker)
                            {
                                // vor icon setzen sicherstellen, dass bild existiert
                                if (BmpReminder != null)
                                { Note.Icon = BmpReminder; }
                            }
                            else if (feed.Url.AbsoluteUri.StartsWith(StringLookup.Get(705)) || feed.Url.AbsoluteUri.StartsWith(StringLookup.Get(420)) || feed.Url.AbsoluteUri.Contains(StringLookup.Get(1281)))
                            {
                                // vor icon setzen sicherstellen, dass bild existiert
                                if (BmpTodo != null)
                                { Note.Icon = BmpTodo; }
                            }
                            else
                            {
                                // vor icon setzen sicherstellen, dass bild existiert
                                if (BmpEventInvitation != null)
                                { Note.Icon = BmpEventInvitation; }
                            }
                            SendUserNotification(Note);
                        }

                        // Save the current state
                        _ = feed.SaveToCache();
                    }
                    catch (Exception ex) // continue with other feeds if one crashes
                    {
                        // A failure in one feed is traced and the loop moves on to the next feed;
                        // the cache save for the failing feed is skipped.
                        Trace.WriteLine(StringLookup.Get(1318) + ex.ToString());
                    }
                }
            }
            catch { }
            // Reached after both catches, so the flag is cleared even when the whole loop throws.
            bProcessingFeed = false;
        }

        /// <summary>
        /// Holds one persisted entry: the feed URL and the path of its cache file from
        /// getCacheFileName.
        /// </summary>
        public class Feed
        {
            public string URL { get; set; }

            public string CacheFile { get; set; }
        }
    }
}
