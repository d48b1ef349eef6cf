using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace branolix.m.Sdk
{
    /// <summary>
    /// This is a collection of setting elements. The class also has the ability to handle localization.
    /// </summary>
    public class SettingsList : List<Setting>
    {
        private string _appID;
        private Dictionary<string, Dictionary<string, string>> _localization;

        /// <summary>
        /// Creates a new setting list.
        /// </summary>
        /// <param name="appID">The appliction where this list applies to.</param>
        public SettingsList(string appID)
        {
            _appID = appID;
            _localization = new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>
        /// The Localization element of the settings file or manifest the list was read from: per
        /// language ("en", ...) the texts of keys, groups and values.
        /// </summary>
        public XElement Localization { get; set; }


        /// <summary>
        /// Gets or sets the setting defined by key and instance.
        /// </summary>
        /// <param name="index">The key of the setting.</param>
        /// <param name="instance">The instance index.</param>
        /// <returns>Returns the setting based on key and instance. If the setting could not be found, a new one is created and added.</returns>
        public Setting this[string index, string instance]
        {
            get
            {
                // Reading has a side effect: a miss adds a new setting with this key, instance
                // and the list's AppID, so lookups alone grow the list.
                Setting item = this.Where(s => s.Key == index && s.Instance == instance).FirstOrDefault();

                if (item == null)
                {
                    // if the setting does not exist yet it will be created at this point.
                    item = new Setting();
                    item.Key = index;
                    item.Instance = instance;
                    item.AppID = _appID;

                    this.Add(item); // add this new item to the list
                }

                return item;
            }
            set
            {
                // Only the first match is removed, so if the list already holds duplicates for
                // this key and instance, the others stay.
                Setting item = this.Where(s => s.Key == index && s.Instance == instance).FirstOrDefault();

                if (item != null)
                    this.Remove(item);

                // The new setting is appended to the end and its Key, Instance and AppID are
                // taken as given, so a value whose Key differs will not be found by the same
                // indexer afterwards.
                this.Add(value);
            }
        }

        /// <summary>
        /// Gets or sets the setting defined by key that has no instance.
        /// </summary>
        /// <param name="index">The key of the setting.</param>
        /// <returns>Returns the setting based on key. If the setting could not be found, a new one is created and added.</returns>
        public Setting this[string index]
        {
            get
            {
                // A null or empty Instance both count as "no instance", so settings created by the
                // two-argument indexer with an empty instance are found here too.
                Setting item = this.Where(s => s.Key == index && string.IsNullOrEmpty(s.Instance)).FirstOrDefault();

                if (item == null)
                {
                    // if the setting does not exist yet it will be created at this point.
                    item = new Setting();
                    item.Key = index;
                    item.AppID = _appID;

                    this.Add(item); // add this new item to the list
                }

                return item;
            }
            set
            {
                Setting item = this.Where(s => s.Key == index && string.IsNullOrEmpty(s.Instance)).FirstOrDefault();

                if (item != null)
                    this.Remove(item);

                this.Add(value);
            }
        }

        #region Public Interface

        public void ApplyLocalization(XElement locNode)
        {
            if (locNode == null)
                return;

            // Only direct children with a lang attribute count; children lacking key or text are
            // skipped silently.
            foreach (XElement res in locNode.Elements())
            {
                XAttribute lang = res.Attribute("lang");
                if (lang != null)
                {
                    try
                    {
                        // Languages are merged into the existing dictionary, so loading twice adds
                        // only new keys and never clears earlier entries.
                        if (!_localization.ContainsKey(lang.Value))
                            _localization.Add(lang.Value, new Dictionary<string, string>());
                    }
                    catch { }

                    foreach (XElement buffer in res.Elements())
                    {
                        XAttribute key = buffer.Attribute("key");
                        XAttribute value = buffer.Attribute("text");

                        if (key != null && value != null)
                        {
                            try
                            {
                                // The first text seen for a key wins; later duplicates in the same
                                // or a repeated language block are ignored rather than
                                // overwriting.
                                if (!_localization[lang.Value].ContainsKey(key.Value))
                                    _localization[lang.Value].Add(key.Value, value.Value);
                            }
                            catch { }
                        }
                    }
                }
            }
        }

        public XElement SaveLocalization()
        {
            // Writes one Resources element per language and one Resource per key, the same shape
            // ApplyLocalization reads, so a saved element can be loaded back. Order follows
            // dictionary enumeration, which is not guaranteed to match load order.
            return new XElement("Localization",
                    from lang in _localization
                    select new XElement("Resources",
                        new XAttribute("lang", lang.Key),
                        from buffer in lang.Value
                        select new XElement("Resource",
                            new XAttribute("key", buffer.Key),
                            new XAttribute("text", buffer.Value)
                            )
                        )
                    );
        }

        #endregion
    }
}
