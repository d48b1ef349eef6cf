/*
 * Holds settings for applications and widgets, each keyed by an ID string, and reads and writes
 * them as a version-2 XML settings file. The string indexer finds an entry by ID and creates an
 * empty one on a miss, so the load methods build entries as they meet new IDs. Loading walks every
 * Application or Widget element and hands each keyed Setting element to SetPropertyOfSetting. That
 * method fills the user copy of the setting, and also the default copy when asked, and takes
 * display texts from the element's Localization child. Save builds one Settings root with
 * Applications and Widgets sections, holding either the user values that differ from the defaults
 * or all the defaults. Load failures come back as false or null rather than as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using branolix.m.Common;

namespace branolix.m.Sdk
{
    /// <summary>
    /// A list of ApplicationSetting entries that is also searched by ID. Both the indexer and the
    /// load methods act on the first entry whose AppID matches, so a duplicate added through
    /// List.Add is never reached by ID.
    /// </summary>
    public class ApplicationsList : List<ApplicationSetting>
    {
        /// <summary>
        /// The language that setting texts are shown in: the user interface's.
        /// </summary>
        public string GetDefaultLanguage()
        {
            return Helper.GetLanguage(true);
        }

        /// <summary>
        /// The getter never returns null. On a miss it appends a new entry with empty user and
        /// default lists built for that ID, so merely reading an unknown ID makes Count grow by
        /// one.
        /// </summary>
        public ApplicationSetting this[string index]
        {
            get
            {
                // String == is an ordinal, case-sensitive comparison, so "App" and "app" are
                // separate entries.
                var entry = this.FirstOrDefault(item => item.AppID == index);
                if (entry == null)
                {
                    entry = new ApplicationSetting();
                    entry.AppID = index;
                    entry.UserSettings = new SettingsList(index);
                    entry.DefaultSettings = new SettingsList(index);
                    // Adding the new entry here is what lets the load methods and Save find it
                    // later through the list.
                    Add(entry);
                }
                return entry;
            }
            set
            {
                // Only the first match is removed, and the stored value keeps its own AppID,
                // because index only picks which entry is dropped.
                var app = this.FirstOrDefault(item => item.AppID == index);
                if (app != null)
                    Remove(app);
                // The value is appended, so replacing an entry moves it to the end of the list and
                // to the end of anything Save writes.
                Add(value);
            }
        }

        /// <summary>
        /// Returns null on any failure, including a wrong version attribute, so a caller cannot
        /// tell a missing file from a rejected one.
        /// </summary>
        public static ApplicationsList LoadAppSettings(string fileName, bool defaultSettings, bool force = false)
        {
            var instance = new ApplicationsList();
            if (LoadAppSettings(instance, fileName, defaultSettings, force))
                return instance;
            return null;
        }

        /// <summary>
        /// Merges one XML Setting element into a Setting object. The value is taken only when the
        /// object has none yet or force is set, so a value that is already loaded survives a later
        /// defaults file. Every other field changes only when its attribute is present.
        /// </summary>
        static void SetPropertyOfSetting(Setting item, XElement applicationSetting, XElement localizationSetting, bool force)
        {
            string s;
            if (string.IsNullOrWhiteSpace(item.Value) || force)
            {
                // The element's inner nodes are collected as markup, not just as text, so child
                // elements as well as text feed Deserialize.
                s =
                    applicationSetting.Nodes().Select(xNode => xNode.ToString())
                        .ToArray().ToOneString();
                item.Value = s.Deserialize<string>();
            }

            if (applicationSetting.Attribute("type") != null)
            {
                item.Type = applicationSetting.Attribute("type").Value;
            }

            string v;
            if (applicationSetting.Attribute("group") != null)
            {
                item.Group = applicationSetting.Attribute("group").Value;
                // The raw group name is also the lookup key into the Localization element for its
                // display text.
                v = localizationSetting.Value(applicationSetting.Attribute("group").Value);
                // An existing display text is replaced only if it still equals the raw group name
                // or the lookup gave back the raw name. For example, with Group "net" and
                // DisplayGroup "Netzwerk", a lookup giving "Network" keeps "Netzwerk", while a
                // lookup giving "net" resets it to "net".
                if (!string.IsNullOrWhiteSpace(item.DisplayGroup))
                {
                    if (item.DisplayGroup == item.Group || v == item.Group)
                        item.DisplayGroup = v;
                }
                else
                    item.DisplayGroup = v;
            }

            if (applicationSetting.Attribute("instance") != null)
            {
                item.Instance = applicationSetting.Attribute("instance").Value;
            }

            // The Name follows the same rule as DisplayGroup, with the key as both the raw name
            // and the lookup key.
            v = localizationSetting.Value(item.Key);
            if (!string.IsNullOrWhiteSpace(item.Name))
            {
                if (item.Name == item.Key || v == item.Key)
                    item.Name = v;
            }
            else
                item.Name = v;

            // A present but blank or unknown scope becomes Internal, and the match ignores case,
            // so "ADMIN" gives Admin. When the attribute is missing, Scope is left as it was.
            if (applicationSetting.Attribute("scope") != null)
            {
                var scope = applicationSetting.Attribute("scope").Value;
                if (string.IsNullOrWhiteSpace(scope))
                    item.Scope = SettingScope.Internal;
                else
                {
                    var lower = scope.ToLower();
                    switch (lower)
                    {
                        case "admin":
                            item.Scope = SettingScope.Admin;
                            break;
                        case "user":
                            item.Scope = SettingScope.User;
                            break;
                        default:
                            item.Scope = SettingScope.Internal;
                            break;
                    }
                }
            }

            if (applicationSetting.Attribute("values") != null)
            {
                var values = applicationSetting.Attribute("values").Value;
                // The raw list is stored even when it is blank. A blank value leaves the old
                // EnumValues entries in place, because they are cleared only when the list is
                // rebuilt below.
                item.EnumValue = values;
                if (!string.IsNullOrWhiteSpace(values))
                {
                    // The split does not trim, so values="low, high" gives "low" and " high", and
                    // " high" is also used, space included, as its localization key.
                    var vals = values.Split(',');
                    item.EnumValues.Clear();

                    foreach (var val in vals)
                    {
                        EnumValue enumValue = new EnumValue();
                        enumValue.Value = val;
                        enumValue.Localization = localizationSetting.Value(val);
                        item.EnumValues.Add(enumValue);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the file into the given list rather than replacing its contents. A root named
        /// Settings must carry version="2". If the root has another name, the check is skipped and
        /// the document is scanned anyway. Any exception returns false, but entries and values
        /// already merged before the failure stay in the list.
        /// </summary>
        public static bool LoadAppSettings(ApplicationsList instance, string fileName, bool defaultSettings,
            bool force = false)
        {
            try
            {
                var applications = instance;
                var document = XDocument.Load(fileName);
                var stngs = document.Element("Settings");
                if (stngs != null)
                    if ((stngs.Attribute("version") == null) || (!stngs.Attribute("version").Value.Equals("2")))
                        return false;
                // Descendants finds Application elements at any depth, so they are read both under
                // an Applications wrapper and elsewhere.
                var settings = document.Descendants("Application").Select(item => item);
                foreach (var application in settings)
                {
                    var id = application.Attribute("appID");
                    if (id == null) continue;
                    if (string.IsNullOrWhiteSpace(id.Value)) continue;
                    var localization = application.Element("Localization");
                    var appSettings = application.Elements("Setting").Select(item => item);

                    // The indexer creates the entry if this ID is new.
                    var app = applications[id.Value];
                    // The Localization element is kept on the default list, and each file loaded
                    // replaces it, with null when the element is absent. Save writes it back when
                    // saveAllAttributes is set.
                    app.DefaultSettings.Localization = localization;
                    foreach (var item in appSettings)
                    {
                        var key = item.Attribute("key");
                        if (key == null) continue;
                        if (string.IsNullOrWhiteSpace(key.Value)) continue;
                        // With defaultSettings set, one element fills both the default and the
                        // user copy. Otherwise only the user copy changes, and the defaults stay
                        // as a baseline that Save compares against.
                        if (defaultSettings)
                        {
                            SetPropertyOfSetting(app.DefaultSettings[key.Value], item, localization, force);
                        }
                        SetPropertyOfSetting(app.UserSettings[key.Value], item, localization, force);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as LoadAppSettings, but for Widget elements: null means the file failed to load or
        /// was rejected.
        /// </summary>
        public static ApplicationsList LoadWidgetSettings(string fileName, bool defaultSettings, bool force = false)
        {
            var instance = new ApplicationsList();
            if (LoadWidgetSettings(instance, fileName, defaultSettings, force))
                return instance;
            return null;
        }

        /// <summary>
        /// Mirrors the application loader step for step, except that it reads Widget elements
        /// identified by widgetID, which is the layout Save writes for the widgets list.
        /// </summary>
        public static bool LoadWidgetSettings(ApplicationsList instance, string fileName, bool defaultSettings,
            bool force = false)
        {
            try
            {
                var applications = instance;
                var document = XDocument.Load(fileName);
                var stngs = document.Element("Settings");
                if (stngs != null)
                    if ((stngs.Attribute("version") == null) || (!stngs.Attribute("version").Value.Equals("2")))
                        return false;
                var settings = document.Descendants("Widget").Select(item => item);
                foreach (var application in settings)
                {
                    var id = application.Attribute("widgetID");
                    if (id == null) continue;
                    if (string.IsNullOrWhiteSpace(id.Value)) continue;
                    var localization = application.Element("Localization");
                    var appSettings = application.Elements("Setting").Select(item => item);

                    var app = applications[id.Value];
                    app.DefaultSettings.Localization = localization;
                    foreach (var item in appSettings)
                    {
                        var key = item.Attribute("key");
                        if (key == null) continue;
                        if (string.IsNullOrWhiteSpace(key.Value)) continue;
                        if (defaultSettings)
                        {
                            SetPropertyOfSetting(app.DefaultSettings[key.Value], item, localization, force);
                        }
                        SetPropertyOfSetting(app.UserSettings[key.Value], item, localization, force);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh document, and either list may be null to leave out its section. With
        /// userSettings set, each entry writes only the user values that differ from its defaults;
        /// otherwise it writes every default that has a key and a value. saveAllAttributes adds the
        /// Localization block and the scope, group and values attributes. The root carries
        /// version="2", so the load methods accept the output.
        /// </summary>
        public static bool Save(ApplicationsList applications, ApplicationsList widgets, string fileName, bool userSettings = true,
            bool saveAllAttributes = false)
        {
            var settings = new XElement("Settings", new XAttribute("version", "2"));
            if (applications != null)
            {
                var apps = new XElement("Applications");
                foreach (var application in applications)
                {
                    var app = new XElement("Application", new XAttribute("appID", application.AppID));
                    if (saveAllAttributes)
                    {
                        // XContainer.Add ignores null content, so an entry loaded without a
                        // Localization element simply writes none.
                        app.Add(application.DefaultSettings.Localization);
                    }
                    if (userSettings)
                        foreach (var item in application.UserSettings)
                        {
                            if (item.Value == null) continue;
                            if (item.Key == null) continue;
                            // Skipping values equal to the default makes a user file hold only
                            // overrides. With default "10", a user value "10" is left out and "20"
                            // is written.
                            if (item.Value == application.DefaultSettings[item.Key].Value) continue;
                            item.Reset();

                            XElement setting = null;
                            if (saveAllAttributes)
                            {
                                // The values attribute is added only when an enum list exists.
                                // Scope is written as its enum name, such as "Admin", which the
                                // loader reads back without regard to case.
                                if (!string.IsNullOrWhiteSpace(item.EnumValue))
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("scope", item.Scope),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("values", item.EnumValue));
                                else
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("scope", item.Scope));
                            }
                            else
                            {
                                // The short form writes only key and type. Reloading such a file
                                // sets the value, type and name, and keeps group, scope and enum
                                // values from whatever was loaded before, because absent
                                // attributes change nothing.
                                setting = new XElement("Setting",
                                    new XAttribute("key", item.Key),
                                    new XAttribute("type", item.Type));
                            }
                            // Instance is written only when it is not blank, which matches the
                            // loader taking it only when the attribute is present.
                            if (!string.IsNullOrWhiteSpace(item.Instance))
                            {
                                setting.SetAttributeValue("instance", item.Instance);
                            }
                            // Setting Value writes the text as the element content, and XML
                            // special characters are escaped when the document is saved.
                            setting.Value = item.Value;
                            app.Add(setting);
                        }
                    else
                        foreach (var item in application.DefaultSettings)
                        {
                            if (item.Value == null) continue;
                            if (item.Key == null) continue;
                            item.Reset();

                            XElement setting = null;
                            if (saveAllAttributes)
                            {
                                if (!string.IsNullOrWhiteSpace(item.EnumValue))
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("scope", item.Scope),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("values", item.EnumValue));
                                else
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("scope", item.Scope));
                            }
                            else
                            {
                                setting = new XElement("Setting",
                                    new XAttribute("key", item.Key),
                                    new XAttribute("type", item.Type));
                            }
                            if (!string.IsNullOrWhiteSpace(item.Instance))
                            {
                                setting.SetAttributeValue("instance", item.Instance);
                            }
                            setting.Value = item.Value;
                            app.Add(setting);
                        }
                    apps.Add(app);
                }
                settings.Add(apps);
            }
            
            // The widgets section mirrors the applications one, using Widget and widgetID, which
            // LoadWidgetSettings reads back.
            if (widgets != null)
            {
                var wdgts = new XElement("Widgets");
                foreach (var application in widgets)
                {
                    var app = new XElement("Widget", new XAttribute("widgetID", application.AppID));
                    if (saveAllAttributes)
                    {
                        app.Add(application.DefaultSettings.Localization);
                    }
                    if (userSettings)
                        foreach (var item in application.UserSettings)
                        {
                            if (item.Value == null) continue;
                            if (item.Key == null) continue;
                            if (item.Value == application.DefaultSettings[item.Key].Value) continue;
                            item.Reset();

                            XElement setting = null;
                            if (saveAllAttributes)
                            {
                                if (!string.IsNullOrWhiteSpace(item.EnumValue))
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("scope", item.Scope),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("values", item.EnumValue));
                                else
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("scope", item.Scope));
                            }
                            else
                            {
                                setting = new XElement("Setting",
                                    new XAttribute("key", item.Key),
                                    new XAttribute("type", item.Type));
                            }
                            if (!string.IsNullOrWhiteSpace(item.Instance))
                            {
                                setting.SetAttributeValue("instance", item.Instance);
                            }
                            setting.Value = item.Value;
                            app.Add(setting);
                        }
                    else
                        foreach (var item in application.DefaultSettings)
                        {
                            if (item.Value == null) continue;
                            if (item.Key == null) continue;
                            item.Reset();

                            XElement setting = null;
                            if (saveAllAttributes)
                            {
                                if (!string.IsNullOrWhiteSpace(item.EnumValue))
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("scope", item.Scope),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("values", item.EnumValue));
                                else
                                    setting = new XElement("Setting",
                                        new XAttribute("key", item.Key),
                                        new XAttribute("type", item.Type),
                                        new XAttribute("group", item.Group),
                                        new XAttribute("scope", item.Scope));
                            }
                            else
                            {
                                setting = new XElement("Setting",
                                    new XAttribute("key", item.Key),
                                    new XAttribute("type", item.Type));
                            }
                            if (!string.IsNullOrWhiteSpace(item.Instance))
                            {
                                setting.SetAttributeValue("instance", item.Instance);
                            }
                            setting.Value = item.Value;
                            app.Add(setting);
                        }
                    wdgts.Add(app);
                }
                settings.Add(wdgts);
            }
            // Only the write to disk is guarded, so false here means the file itself could not be
            // written.
            try
            {
                settings.Save(fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
