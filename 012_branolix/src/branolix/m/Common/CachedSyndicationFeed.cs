/*
 * Keeps a syndication feed in memory, backed by an RSS 2.0 cache file, and reports which items are
 * new on each download. The constructor reads the cache file if it exists. UpdateFeed fetches the
 * live feed, merges in the items not seen before and returns them. SaveToCache writes the merged
 * feed back to the file.
 */
using System;
using System.Xml;
using System.ServiceModel.Syndication;
using System.Collections.Generic;
using System.IO;

namespace branolix.m.Common
{
    public class CachedSyndicationFeed
    {
        private Uri _url;
        private string _cacheFile;
        private SyndicationFeed _feed;

        /// <summary>
        /// A missing or unreadable cache file leaves Feed null, so the first UpdateFeed call treats
        /// every downloaded item as new.
        /// </summary>
        public CachedSyndicationFeed(Uri url, string cacheFile)
        {
            _url = url;
            _cacheFile = cacheFile;

            if (File.Exists(cacheFile))
                LoadFromCache();
        }

        public Uri Url { get { return _url; } }
        public string CacheFile { get { return _cacheFile; } }
        public SyndicationFeed Feed { get { return _feed; } }


        /// <summary>
        /// Returns only the items not already held, sorted oldest first. If the download cannot be
        /// parsed, it returns an empty list and the held feed stays unchanged.
        /// </summary>
        public List<SyndicationItem> UpdateFeed()
        {
            List<SyndicationItem> allDifferentItems = new List<SyndicationItem>();
            List<SyndicationItem> modifedItems = new List<SyndicationItem>();


            XmlReader feedReader = XmlReader.Create(_url.AbsoluteUri);
            SyndicationFeed newFeed;

            try
            {
                newFeed = SyndicationFeed.Load(feedReader);
            }
            catch (Exception)
            {
                return new List<SyndicationItem>();
            }
            finally
            {
                // Closing the reader frees the connection for the next download.
                feedReader.Close();
            }

            if (_feed != null)
            {
                // Old items come first so that items dropped from the live feed are still kept in
                // the merged result.
                foreach (var oldItem in _feed.Items)
                    allDifferentItems.Add(oldItem.Clone());

                foreach (var newItem in newFeed.Items)
                {
                    bool foundId = false;
                    foreach (var oldItem in _feed.Items)
                    {
                        // When both items have non-empty Ids, only the Ids are compared; otherwise
                        // the title texts decide, and two null titles count as equal. For example,
                        // new Id "b" against old Id "a" skips the title check, but a new item with
                        // no Id matches any old item with the same title.
                        if (newItem.Id != null && newItem.Id != string.Empty)
                        {
                            if (oldItem.Id != null && oldItem.Id != string.Empty)
                            {
                                if (oldItem.Id == newItem.Id)
                                {
                                    foundId = true;
                                    break;
                                }
                                continue;
                            }
                        }

                        if ((oldItem.Title == null ? null : oldItem.Title.Text) == (newItem.Title == null ? null : newItem.Title.Text))
                        {
                            foundId = true;
                            break;
                        }
                    }

                    if (!foundId)
                    {
                        allDifferentItems.Add(newItem.Clone());
                        modifedItems.Add(newItem.Clone());
                    }
                }

                // The new download supplies the feed-level metadata, while its item list is
                // replaced by the old items plus the new ones.
                _feed = newFeed;
                _feed.Items = allDifferentItems;
            }
            else
            {
                //If there's no feed in the cache, assume all feeds are new and different.
                foreach (var newItem in newFeed.Items)
                    modifedItems.Add(newItem.Clone());

                _feed = newFeed;

            }

            // Sorts ascending by PublishDate, so the earliest new item is first.
            modifedItems.Sort(new Comparison<SyndicationItem>(delegate(SyndicationItem first, SyndicationItem second)
            {
                return first.PublishDate.CompareTo(second.PublishDate); 
            }));
            return modifedItems;
        }

        /// <summary>
        /// Returns false if there is no feed yet, if the cache path is empty, or if writing fails.
        /// </summary>
        public bool SaveToCache()
        {
            if (_feed != null)
            {
                if (_cacheFile != string.Empty)
                {
                    try
                    {
                        XmlTextWriter textWriter = new XmlTextWriter(_cacheFile, System.Text.Encoding.UTF8);

                        _feed.SaveAsRss20(textWriter);
                        textWriter.Close();
                    }
                    catch
                    {
                        return false;
                    }
                    return true;
                }
            }

            return false;
        }

        private bool LoadFromCache()
        {
            if (File.Exists(_cacheFile))
            {
                try
                {
                    XmlTextReader textReader = new XmlTextReader(_cacheFile);
                    // With no resolver, the reader does not fetch external DTDs or entities named
                    // in the cache file.
                    textReader.XmlResolver = null;
                    _feed = SyndicationFeed.Load(textReader);
                    textReader.Close();

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }
    }
}
