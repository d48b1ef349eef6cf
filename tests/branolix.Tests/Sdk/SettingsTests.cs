/*
 * Tests the static settings store against XML files in a fresh temporary folder. The constructor
 * writes a version 2 defaults file with one application and one widget, clears the store, enables
 * saving to user.xml and loads the defaults. Dispose clears the store again and deletes the
 * folder, so each test starts from the same state. Values changed with SetValue land in the user
 * file, which the tests then reload over the defaults or on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using branolix.m.Sdk;
using Xunit;

namespace branolix.Tests.Sdk
{
    /// <summary>
    /// The process-wide settings store (one class: its state is static).
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string defaults;
        private readonly string user;

        public SettingsTests()
        {
            Directory.CreateDirectory(folder);
            defaults = Path.Combine(folder, "defaults.xml");
            user = Path.Combine(folder, "user.xml");
            File.WriteAllText(defaults,
                "<Settings version=\"2\"><Applications><Application appID=\"app\">" +
                "<Localization><Resources lang=\"en\"><Resource key=\"url\" text=\"Address\" /></Resources></Localization>" +
                "<Setting key=\"url\" type=\"string\">http://x/?q=a+b&amp;c=%41</Setting>" +
                "<Setting key=\"count\" type=\"int\">3</Setting>" +
                "</Application></Applications>" +
                "<Widgets><Widget widgetID=\"w\"><Setting key=\"city\" type=\"string\">Bern</Setting></Widget></Widgets></Settings>");
            // The store is static, so it is cleared before loading to start from only these
            // defaults.
            Settings.Clear();
            Settings.AllowSaving = true;
            Settings.FileName = user;
            Settings.Load(defaults, true);
        }

        public void Dispose()
        {
            Settings.Clear();
            Settings.FileName = string.Empty;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Changed_values_are_saved_to_the_user_file_and_read_back()
        {
            var changes = new List<string>();
            SettingChangedEventHandler handler = (s, e) => changes.Add(e.AppID + "/" + e.Setting);
            Settings.SettingChanged += handler;
            try
            {
                var app = Settings.Applications["app"];
                // The label is localized, yet the key still finds the one setting.
                Assert.Equal("Address", app.UserSettings["url"].Name);
                app.UserSettings["url"].SetValue("x < y & z");
                // "layout" is not in the defaults, yet indexing it still yields a setting whose
                // SetValue works and is saved.
                app.UserSettings["layout"].SetValue(new List<string> { "0, 0, clock", "2, 1, weather" });
                Settings.Widgets["w"].UserSettings["city"].SetValue("Zürich");
            }
            finally
            {
                Settings.SettingChanged -= handler;
            }

            // One event per SetValue, in call order; the widget's change is reported with its
            // widget ID in AppID.
            Assert.Equal(new[] { "app/url", "app/layout", "w/city" }, changes);
            var written = XDocument.Load(user).ToString();
            // Only changed values are written: "count", which was never set, is absent from the
            // user file.
            Assert.DoesNotContain("count", written);

            Settings.Clear();
            Settings.Load(defaults, true);
            // The user file is loaded over the defaults, so "count" below still reads 3, a value
            // that comes only from the defaults.
            Settings.Load(user, false, true);
            var reloaded = Settings.Applications["app"];
            Assert.Equal("x < y & z", reloaded.UserSettings["url"].Value);
            // The default keeps the XML-decoded text: "&amp;" became "&", while "+" and "%41" stay
            // as written.
            Assert.Equal("http://x/?q=a+b&c=%41", reloaded.DefaultSettings["url"].Value);
            Assert.Equal(new List<string> { "0, 0, clock", "2, 1, weather" }, reloaded.UserSettings["layout"].GetValue<List<string>>(null));
            Assert.Equal(3, reloaded.UserSettings["count"].GetValue(0));
            Assert.Equal("Zürich", Settings.Widgets["w"].UserSettings["city"].GetValue(string.Empty));
            // Loading the user file over the defaults replaces "url" rather than adding a second
            // entry.
            Assert.Single(reloaded.UserSettings.FindAll(s => s.Key == "url"));
        }

        [Fact]
        public void Nothing_is_written_while_saving_is_off_or_without_a_file_name()
        {
            Settings.AllowSaving = false;
            Settings.Applications["app"].UserSettings["url"].SetValue("changed");
            Assert.False(File.Exists(user));

            Settings.AllowSaving = true;
            Settings.FileName = string.Empty;
            // Assert.Throws matches the exact type, so Save without a file name throws a plain
            // Exception, while Save with an explicit path succeeds.
            Assert.Throws<Exception>(() => Settings.Save());
            Assert.True(Settings.Save(user));
        }

        [Fact]
        public void A_settings_file_of_another_version_is_refused()
        {
            string old = Path.Combine(folder, "old.xml");
            File.WriteAllText(old, "<Settings version=\"1\"><Application appID=\"other\" /></Settings>");
            var list = new ApplicationsList();

            // A version 1 file is refused with false, as is a missing file, and neither call adds
            // an application to the list.
            Assert.False(ApplicationsList.LoadAppSettings(list, old, true));
            Assert.False(ApplicationsList.LoadAppSettings(list, Path.Combine(folder, "missing.xml"), true));
            Assert.Empty(list);
        }

        [Fact]
        public void A_manifest_yields_its_settings_with_text_scope_and_localized_values()
        {
            var node = XElement.Parse(
                "<Settings><Localization><Resources lang=\"en\"><Resource key=\"a\" text=\"First\" /><Resource key=\"g\" text=\"Group\" /></Resources></Localization>" +
                "<Setting key=\"mode\" type=\"enum\" scope=\"USER\" group=\"g\" values=\"a,b\">a</Setting>" +
                "<Setting key=\"url\">http://x/?q=a+b&amp;c=%41</Setting>" +
                "<Setting key=\"secret\" scope=\"root\">s</Setting></Settings>");

            SettingsList list = Settings.GetSettings(node, "app");

            Assert.Equal("http://x/?q=a+b&c=%41", list["url"].Value);
            Setting mode = list["mode"];
            // The scope text matches regardless of case, so "USER" gives User, and "root" maps to
            // Internal.
            Assert.Equal(SettingScope.User, mode.Scope);
            Assert.Equal(SettingScope.Internal, list["secret"].Scope);
            Assert.Equal("Group", mode.DisplayGroup);
            // Only "a" has a resource, so it shows as "First" while "b" keeps its raw text; the
            // group "g" is localized the same way, to "Group".
            Assert.Equal(new[] { "First", "b" }, mode.EnumValues.ConvertAll(v => v.ToString()));
            Assert.Equal("First", ((EnumValue)mode.ConvertedValue).Localization);
            // The argument is only a fallback: the stored value "a" wins and comes back localized.
            Assert.Equal("First", mode.GetValue<EnumValue>("b").Localization);
            // The Localization element yields no setting, which leaves the three Setting elements.
            Assert.Equal(3, list.Count);
        }

        [Fact]
        public void Typed_settings_convert_by_their_type_and_keep_their_value_in_the_file()
        {
            var settings = Settings.Applications["app"].UserSettings;
            // Type can be set on an existing setting and decides what ConvertedValue builds, here
            // an empty AppList for a setting with no value.
            settings["apps"].Type = "applist";
            settings["file"].Type = "FilePath";
            var apps = (AppList)settings["apps"].ConvertedValue;
            Assert.Empty(apps);
            apps.Add("branolix.Home");
            // Insert(0) puts "branolix.Settings" first, and that order has to survive the round
            // trip through the file.
            apps.Insert(0, "branolix.Settings");
            settings["apps"].SetValue(apps);
            settings["file"].SetValue(new FilePath { Path = @"C:\a&b.txt" });
            settings["flag"].Value = "maybe";

            Settings.Clear();
            Settings.Load(user, false, true);
            settings = Settings.Applications["app"].UserSettings;
            Assert.Equal(new[] { "branolix.Settings", "branolix.Home" }, (AppList)settings["apps"].ConvertedValue);
            Assert.Equal(@"C:\a&b.txt", ((FilePath)settings["file"].ConvertedValue).Path);
            // "maybe" does not parse as a bool, so GetValue returns its fallback, true.
            Assert.True(settings["flag"].GetValue(true));
            // Only the user file was loaded here, without the defaults, so "count" is missing and
            // the fallback 7 comes back.
            Assert.Equal(7, settings["count"].GetValue(7));
        }
    }
}
