/*
 * Keeps process-wide lists of applications and widgets, fills them from user, branding and default
 * settings files, writes them back, and turns `Setting` XML elements into localized setting lists.
 * `Load` reads the user file first as user settings, then the branding file if one is given, then
 * the default file, these last two as default settings. It then saves to the user file. The
 * `_loading` and `_saving` flags make `Save` return false while a load or another save is in
 * progress. `GetSettings` reads each keyed `Setting` element, and `GetLocalizedString` resolves
 * its labels from `Resources` blocks, falling back to English and then to the key itself.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using branolix.m.Common;
using branolix.m.Messages;

namespace branolix.m.Sdk
{
    public static class Settings
    {

        /// <summary>
        /// Raised only through `OnSettingChanged`, which passes a null sender.
        /// </summary>
        public static event SettingChangedEventHandler SettingChanged;

        public static void OnSettingChanged(string appID, string setting)
        {

            // Without this check, raising the event with no subscribers would throw a
            // `NullReferenceException`.
            if (SettingChanged!=null)
            {
                SettingChanged(null, new SettingChangedEventArgs() { AppID = appID, Setting = setting });
            }


        }

        /// <summary>
        /// The setter replaces the whole list, while `Clear` empties whichever instance is current
        /// at that moment.
        /// </summary>
        private static ApplicationsList _sApplications = new ApplicationsList();
        public static ApplicationsList Applications
        {
            get { return _sApplications; }
            set { _sApplications = value; }

        }

        private static ApplicationsList _sWidgets= new ApplicationsList();
        public static ApplicationsList Widgets
        {
            get { return _sWidgets; }
            set { _sWidgets = value; }

        }


        /// <summary>
        /// Target of the parameterless `Save`, set by the three-argument `Load`. If it is left
        /// empty, `Save()` throws unless an earlier guard in `Save(string)` returns false first.
        /// </summary>
        public static string FileName = string.Empty;

        /// <summary>
        /// True for the whole of a `Load` call, so any `Save` made while the files are being read
        /// returns false and writes nothing.
        /// </summary>
        private static bool _loading = false;
        private static bool _saving = false;

        /// <summary>
        /// When false, `Save` returns false without writing, even if the file name is valid.
        /// </summary>
        public static bool AllowSaving = true;

        /// <summary>
        /// Application descriptions are read from the file's document part. loadWidgetSettings reads
        /// the widget definitions from the same file.
        /// </summary>
        private static bool loadAppSettings(string fileName, bool defaultSettings = false, bool force = false)
        {

            // The shared `Applications` list is the target, so loaded descriptions land in the
            // static state and not in a new list.
            return ApplicationsList.LoadAppSettings(Applications, fileName, defaultSettings, force);


        }

        private static bool loadWidgetSettings(string fileName, bool defaultSettings = false, bool force = false)
        {

            return ApplicationsList.LoadWidgetSettings(Widgets, fileName, defaultSettings, force);


        }


        /// <summary>
        /// Empties the existing list objects rather than replacing them, so any code holding a
        /// reference to them also sees them empty.
        /// </summary>
        public static void Clear()
        {
            _sApplications.Clear();
            _sWidgets.Clear();
        }

        /// <param name="defaultSettings">True if settings are default settings, false if they are user settings</param>
        public static void Load(string fileName, bool defaultSettings,bool force=false)
        {
            // Set before both loads so that a save triggered during loading is refused.
            _loading = true;
            var resultxml = loadAppSettings(fileName, defaultSettings,force);
            var resultdef = loadWidgetSettings(fileName, defaultSettings, force);
            _loading = false;


        }

        /// <summary>
        /// Loads in this order: user file as user settings, branding file as defaults if given,
        /// then the default file as defaults.
        /// </summary>
        public static void Load(string userFileName, string defaultFileName, string brandingFileName = "")
        {
            _loading = true;

            // Stored before loading so that the `Save` at the end writes back to the user file.
            FileName = userFileName;

            var resultxml = loadAppSettings(userFileName, false, false);
            var resultdef = loadWidgetSettings(userFileName, false, false);

             // Only the exact empty string skips branding; any other value, including null, is
             // passed on to the loaders.
             if (brandingFileName != "")
             {
                 var resultblxml = loadAppSettings(brandingFileName, true, false);
                 var resultbldef = loadWidgetSettings(brandingFileName, true, false);
             }

            var resultdxml = loadAppSettings(defaultFileName, true, false);
            var resultddef = loadWidgetSettings(defaultFileName, true, false);

            // Must be cleared before `Save`, otherwise `Save` would return false at its `_loading`
            // check and nothing would be written.
            _loading = false;
            var resultsave = Save();



        }




        /// <param name="fileName">path of the xml file the settings are saved to</param>
        /// <returns>if operations were done successfuly</returns>
        public static bool Save(string fileName)
        {

            // These three guards come before the file-name check, so a blank name does not throw
            // while loading, while saving, or when saving is disabled.
            if (_loading)
                return false;

            if (_saving)
                return false;

            if (!AllowSaving)
                return false;

            if (string.IsNullOrWhiteSpace(fileName))
                throw new Exception("FileName is null or empty");

            // While `ApplicationsList.Save` runs, any nested call to `Save` returns false.
            _saving = true;
            // Both lists are written to the same file.
            var result = ApplicationsList.Save(Applications, _sWidgets, fileName, true, false);
            _saving = false;

            return result;



        }

        public static bool Save()
        {
            return Save(FileName);
        }

        /// <param name="setting">setting to be updated with entry data</param>
        /// <param name="entry">new data</param>
        /// <param name="defaultSettings">true if default setting, false if user settings</param>

        private static void updateSetting(Setting setting, Setting entry, bool defaultSettings)
        {


            // A user value is kept unless it is blank, while default settings always overwrite it.
            // For example, an existing value "blue" with an entry value "red" stays "blue" when
            // `defaultSettings` is false and becomes "red" when it is true.
            if (String.IsNullOrWhiteSpace(setting.Value) || defaultSettings)
            {
                setting.Value = entry.Value;
            }


            // Type, names, groups and scope are copied every time, whichever way the value
            // decision above went.
            setting.Type = entry.Type;


            setting.Name = entry.Name;
            setting.DisplayGroup = entry.DisplayGroup;
            setting.Group = entry.Group;

            setting.Scope = entry.Scope;

            // Enum values are replaced outright rather than merged, so stale options are dropped.
            setting.EnumValues.Clear();
            foreach (var val in entry.EnumValues)
            {
                setting.EnumValues.Add(val);
            }




        }


        /// <summary>
        /// `force` is passed on as `defaultSettings`, so it decides whether non-blank stored values
        /// are overwritten. Each incoming setting updates both the user and the default entry under
        /// its key. Objects that are neither `AppInfo` nor `WidgetInfo` are ignored.
        /// </summary>
        public static void ApplySettings(DependencyObject appInfo, bool force = false)
        {
            if (appInfo is AppInfo)
            {

                if ((appInfo as AppInfo).Settings != null)
                {
                    foreach (var setting in (appInfo as AppInfo).Settings)
                    {
                        //Local settings (appid+settingid as key)
                        updateSetting(Applications
                            [(appInfo as AppInfo).ApplicationId].UserSettings[setting.Key],
                            setting, force);
                        //Global settings
                        updateSetting(Applications
                            [(appInfo as AppInfo).ApplicationId].DefaultSettings[setting.Key],
                            setting, force);
                    }
                }


            }
            else if (appInfo is WidgetInfo)
            {
                // Same as the application branch, but looked up in `Widgets` by `WidgetId`.
                if ((appInfo as WidgetInfo).Settings != null)
                {
                    foreach (var setting in (appInfo as WidgetInfo).Settings)
                    {
                        //Local settings (appid+settingid as key)
                        updateSetting(
                            Widgets[(appInfo as WidgetInfo).WidgetId].UserSettings[setting.Key],
                            setting, force);
                        //Global settings
                        updateSetting(
                            Widgets[(appInfo as WidgetInfo).WidgetId].DefaultSettings[setting.Key],
                            setting, force);
                    }
                }
            }
        }

        /// <summary>
        /// A null node yields an empty list tagged with `appID`.
        /// </summary>
        public static SettingsList GetSettings(XElement node, string appID)
        {

            if (node == null)
                return new SettingsList(appID);

            var localization = node.Element("Localization");

            var settings = node.Elements("Setting").Select(i => i);

            var ret = new SettingsList(appID);
            ret.Localization = localization;

            foreach (var setting in settings)
            {
                // `Setting` elements with no key attribute, or a blank one, are skipped entirely.
                var key = setting.Attribute("key");
                if (key != null)
                {


                    if (!String.IsNullOrWhiteSpace(key.Value))
                    {

                        // Child nodes are joined by their ToString form, so any markup inside the
                        // setting stays in the value as XML text; text is unescaped.
                        var val = setting.Nodes().Select(n => n.ToString()).ToArray();
                        var stripedVal = string.Join("", val);


                        ret[key.Value].Value = stripedVal.Deserialize<string>();


                        // Attributes that are absent leave the entry's current property unchanged.
                        if (setting.Attribute("type") != null)
                        {
                            ret[key.Value].Type = (setting.Attribute("type").Value);
                        }
                        if (setting.Attribute("group") != null)
                        {
                            ret[key.Value].Group = (setting.Attribute("group").Value);
                            // `Group` keeps the raw attribute value, and `DisplayGroup` gets its
                            // localized text.
                            ret[key.Value].DisplayGroup = GetLocalizedString(localization, setting.Attribute("group").Value);
                        }
                        if (setting.Attribute("instance") != null)
                        {
                            ret[key.Value].Instance = (setting.Attribute("instance").Value);
                        }

                        // A missing scope attribute leaves `Scope` untouched. A blank or
                        // unrecognized scope becomes `Internal`. Matching ignores case, so "Admin"
                        // and "ADMIN" both give `Admin`.
                        if (setting.Attribute("scope") != null)
                        {
                            var scope = setting.Attribute("scope").Value;
                            if (string.IsNullOrWhiteSpace(scope))
                            { ret[key.Value].Scope = SettingScope.Internal; }
                            else
                            {
                                scope = scope.ToLower();
                                if (scope == "admin")
                                {
                                    ret[key.Value].Scope = SettingScope.Admin;
                                }
                                else if (scope == "user")
                                {
                                    ret[key.Value].Scope = SettingScope.User;
                                }
                                else
                                { ret[key.Value].Scope = SettingScope.Internal; }

                            }
                            
                        }
                        
                        // `Name` is always set; when no translation exists, `GetLocalizedString`
                        // returns the key itself.
                        ret[key.Value].Name = GetLocalizedString(localization, key.Value);

                        // `EnumValue` keeps the raw string, and `EnumValues` gets one entry per
                        // comma-separated part, each with its own localization. Parts are not
                        // trimmed, so "a, b" gives "a" and " b". A blank attribute leaves the list
                        // empty.
                        if (setting.Attribute("values") != null)
                        {
                            var values = setting.Attribute("values").Value;
                            ret[key.Value].EnumValue = values;
                            ret[key.Value].EnumValues.Clear();
                            if (!string.IsNullOrWhiteSpace(values))
                            {
                                var valuespl = values.Split(',');
                                foreach (var value in valuespl)
                                {
                                    var valuetoadd = new EnumValue();
                                    valuetoadd.Value = value;
                                    valuetoadd.Localization = GetLocalizedString(localization, value);
                                    ret[key.Value].EnumValues.Add(valuetoadd);
                                }
                            }



                        }



                    }
                }



            }




            return ret;
        }

        /// <summary>
        /// Uses the default language reported by `SettingManager.Current`, lowercased.
        /// </summary>
        public static string GetLocalizedString(XElement localizationNode, string key)
        {

            var defaultlanage = SettingManager.Current.Applications.GetDefaultLanguage().ToLower();

            return GetLocalizedString(localizationNode, key, defaultlanage);



        }

        /// <summary>
        /// Returns the localized text for `key` in `language`, or a fallback when no text is found.
        /// </summary>
        public static string GetLocalizedString(XElement localizationNode, string key, string language)
        {
            if (localizationNode == null)
            {

                // With no localization block, the key itself serves as the display text.
                return key;
            }


            // A blank language means English.
            if ((string.IsNullOrWhiteSpace(language)))
                language = "en";

            language = language.ToLower();



            var elements = localizationNode.Elements("Resources").Where(e => e != null);


            // Language attributes are compared ignoring case, but resource keys must match
            // exactly, including case. Only resources that carry a `text` attribute count, and the
            // first match in document order wins.
            var resources =
                from element in elements
                let lang = element.Attribute("lang")
                where lang != null
                let langValue = lang.Value
                where langValue != null
                where langValue.ToLower() == language
                from resource in element.Elements("Resource")
                where resource != null
                let keyA = resource.Attribute("key")
                where keyA != null
                where keyA.Value == key
                let textA = resource.Attribute("text")
                where textA != null
                select textA.Value;


            var localizedText = resources.FirstOrDefault();

            // Blank text counts as missing. A non-English lookup retries once with "en", and an
            // "en" lookup returns the key, so the recursion stops. For example, with "de"
            // requested, no German resource, and English text "Colour", the result is "Colour";
            // with no English text either, the result is the key.
            if ((string.IsNullOrWhiteSpace(localizedText)))
            {
                if (!(language == "en"))
                {
                    return GetLocalizedString(localizationNode, key, "en");
                }
                else
                {
                    return key;
                }

            }



            return localizedText;





        }




    }
}
