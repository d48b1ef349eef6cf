/*
 * Keeps an observable catalogue of applications found by searching a repository folder tree for
 * metadata files, and mirrors that catalogue into an XML cache file. Rebuild reloads every
 * metadata file from scratch. Update reloads only files that are new or whose write time differs
 * from the stored one. CleanUp drops entries whose metadata file no longer exists. Refresh chains
 * cache loading, Update and CleanUp in that order. Each of Rebuild, Update and CleanUp writes the
 * cache back through SaveCache, which does nothing when UseCache is off.
 */
namespace branolix.m.Applications
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Xml.Linq;
	using System.Linq;

	using branolix.m.Sdk;

    public class AppRepository
    {
        private string repositoryPath;
        private string cachePath;
        private string metaFile;
        private string cacheFile;

        private ObservableCollection<AppInfo> apps;
        private bool useCache;

        public AppRepository(string repositoryPath, bool useCache = true)
        {
            RepositoryPath = repositoryPath;
            // The cache defaults to the repository root, so with no override the cache file sits
            // next to the app folders.
            CachePath = RepositoryPath;
            // Used as the search pattern for Directory.GetFiles, so only files with exactly this
            // name are picked up in each subfolder.
            MetaFile = "m.Application.xml";
            CacheFile = "branolix.m.Apps.cache";

            Apps = new ObservableCollection<AppInfo>();
            UseCache = useCache;
        }

        public string RepositoryPath { get => this.repositoryPath; set => this.repositoryPath = value; }
        public string CachePath { get => this.cachePath; set => this.cachePath = value; }
        public string MetaFile { get => this.metaFile; set => this.metaFile = value; }
        public string CacheFile { get => this.cacheFile; set => this.cacheFile = value; }

        public ObservableCollection<AppInfo> Apps { get => this.apps; set => this.apps = value; }

        public bool UseCache { get => this.useCache; set => this.useCache = value; }

        public void Update()
        {
            // An empty catalogue, for example after a failed LoadCache, has nothing to compare
            // against, so a full rebuild is done instead.
            if (Apps.Count == 0)
            {
                Rebuild();
                return;
            }

            var files = Directory.GetFiles(RepositoryPath, MetaFile, SearchOption.AllDirectories);

            var changesMade = false;

            foreach (var trackedApp in files)
            {
                var trackedInfo = FindAppByFilePath(trackedApp);
                if (trackedInfo != null)
                {
                    var fileInfo = new FileInfo(trackedApp);
                    // LastModified is restored from raw ticks in LoadCache. DateTime equality
                    // compares ticks only, so the differing Kind does not matter; a tick-for-tick
                    // match means the file is unchanged.
                    if (fileInfo.LastWriteTimeUtc == trackedInfo.LastModified)
                        continue;

                    // The stale entry is dropped before reloading. If the reload below throws or
                    // returns null, the app stays gone, yet changesMade is already true, so the
                    // cache is saved without it.
                    Apps.Remove(trackedInfo);
                    changesMade = true;
                }

                // A file that fails to load is skipped silently, and the loop goes on with the
                // next one.
                try
                {
                    var app = AppInfo.Load(trackedApp, UseCache);
                    if (app != null)
                    {
                        Apps.Add(app);
                        app.OverwriteIcon(false);
                        changesMade = true;
                    }
                }
                catch
                {
                }
            }

            // Files that vanished are not handled here. CleanUp is what prunes those.
            if (changesMade)
                SaveCache();
        }

        public void Rebuild()
        {
            var files = Directory.GetFiles(RepositoryPath, MetaFile, SearchOption.AllDirectories);
            // Cleared after the directory scan, so if GetFiles throws, the existing catalogue is
            // kept.
            Apps.Clear();

            foreach (var appFile in files)
            {
                try
                {
                    var app = AppInfo.Load(appFile, UseCache);

                    if (app != null)
                    {
						Apps.Add(app);
                        app.OverwriteIcon(false);
                    }
                }
                catch
                {
                }
            }

            SaveCache();
        }

        /// <summary>
        /// Brings the catalogue up to date with the folder, starting from the cache when useCache
        /// is set.
        /// </summary>
        public void Refresh(bool useCache)
        {
            // LoadCache replaces the whole collection, so Update then compares against the cached
            // state and only reloads files changed since the cache was written.
            if (useCache)
                LoadCache();
            Update();
            CleanUp();
        }

        public void CleanUp()
        {
            var files = Directory.GetFiles(RepositoryPath, MetaFile, SearchOption.AllDirectories);

            // Iterates backwards so that RemoveAt does not shift the indexes still to be visited.
            for (var i = Apps.Count - 1; i >= 0; i--)
            {
                if (!File.Exists(Apps[i].XMLFilePath))
                {
                    Apps.RemoveAt(i);
                }
            }

            SaveCache();
        }

        public void LoadCache(bool useDecryption = true)
        {
            Apps.Clear();

            // A missing required element (for example XMLFilePath) throws a NullReferenceException
            // that ends the whole load. Entries added before that point stay in Apps.
            try
            {
                var doc = XElement.Load(Path.Combine(CachePath, CacheFile));

                var query = doc.Elements("AppInfo").Select(x => x);

                foreach (var app in query)
                {
                    var newApp = new AppInfo(UseCache);

                    newApp.WorkingDir = app.Element("WorkingDir").Value;
                    newApp.ApplicationId = app.Element("ApplicationId").Value;

                    newApp.Name = app.Element("Name").Value;
                    // Category and the boolean and Arguments elements are optional and fall back
                    // to "None", false and an empty string. All other elements must be present.
                    newApp.Category = app.Element("Category") != null ? app.Element("Category").Value : "None";
                    newApp.Publisher = app.Element("Publisher").Element("Name").Value;
                    newApp.Version = app.Element("Version").Value;
                    // Parsed case-insensitively, so "win32" and "Win32" both map to the same
                    // AppType member if one exists.
                    newApp.Type = (AppType) Enum.Parse(typeof(AppType), app.Element("Type").Value, true);
                    newApp.IconPath = app.Element("IconPath").Value;
                    newApp.File = app.Element("File").Value;

                    // Stored as the tick count written by SaveCache, e.g. "638000000000000000"
                    // becomes the DateTime with those ticks.
                    newApp.LastModified = new DateTime(long.Parse(app.Element("LastModified").Value));

                    newApp.Hidden = app.Element("Hidden") != null ? Boolean.Parse(app.Element("Hidden").Value) : false;
                    newApp.AlwaysOpen = app.Element("AlwaysOpen") != null ? Boolean.Parse(app.Element("AlwaysOpen").Value) : false;
                    newApp.NoGestures = app.Element("NoGestures") != null ? Boolean.Parse(app.Element("NoGestures").Value) : false;
                    newApp.SystemApp = app.Element("System") != null ? Boolean.Parse(app.Element("System").Value) : false;
                    newApp.Arguments = app.Element("Arguments") != null ? app.Element("Arguments").Value : string.Empty;
                    newApp.XMLFilePath = app.Element("XMLFilePath").Value;
                    newApp.Settings = Settings.GetSettings(app.Element("Settings"), newApp.ApplicationId);

                    newApp.OverwriteIcon(false);

                    Apps.Add(newApp);
                }
            }
            catch 
            {
            }
        }

        public void SaveCache(bool useEncryption = true)
        {
            // Rebuild, Update and CleanUp call this unconditionally, so this check is the only
            // thing that keeps the cache file from being written when caching is off.
            if (!UseCache)
                return;

            var appsElem = new XElement("Apps");

            foreach (var app in Apps)
            {
                // The Icon element is written but never read back by LoadCache. NoGestures is
                // written as lowercase "true"/"false" while the ToString fields give
                // "True"/"False"; Boolean.Parse accepts both.
                var appElem = new XElement("AppInfo",
                    new XElement("ApplicationId", app.ApplicationId),
                    new XElement("Name", app.Name),
                    new XElement("Category", app.Category),
                    new XElement("Publisher", new XElement("Name", app.Publisher)),
                    new XElement("Version", app.Version),
                    new XElement("File", app.File),
                    new XElement("WorkingDir", app.WorkingDir),
                    new XElement("Type", app.Type),
                    new XElement("LastModified", app.LastModified.Ticks.ToString()),
                    new XElement("Hidden", app.Hidden.ToString()),
                    new XElement("XMLFilePath", app.XMLFilePath),
                    new XElement("AlwaysOpen", app.AlwaysOpen.ToString()),
                    new XElement("Arguments", app.Arguments),
                    new XElement("NoGestures", app.NoGestures),
                    new XElement("System", app.SystemApp.ToString()),
                    new XElement("IconPath", app.IconPath),
                    new XElement("Icon", app.Icon),
                    SaveSettings(app.Settings));

                appsElem.Add(appElem);
            }

            appsElem.Save(Path.Combine(CachePath, CacheFile));
        }

        private XElement SaveSettings(SettingsList settings)
        {
            // Returning null leaves the AppInfo element without a Settings child, because XElement
            // ignores null content.
            if (settings == null)
                return null;

            var settingsElem = new XElement("Settings");

            foreach (var setting in settings)
            {
                // Each setting becomes a Setting element with key and type attributes and the
                // value as its text, which is the shape Settings.GetSettings is handed on load.
                settingsElem.Add(new XElement("Setting", new XAttribute("key", setting.Key), new XAttribute("type", setting.Type), setting.Value));
            }

            return settingsElem;
        }

        public AppInfo FindAppByFilePath(string filePath)
        {
            foreach (var app in Apps)
            {
                // An ordinal, case-sensitive match, so the stored XMLFilePath must be spelled
                // exactly as Directory.GetFiles returns it for Update to recognise the app.
                if (app.XMLFilePath.Equals(filePath))
                    return app;
            }

            return null;
        }

        public AppInfo FindAppByApplicationID(string appId)
        {
            foreach (var app in Apps)
            {
                // The first app with this id wins. Nothing stops duplicates from existing in Apps.
                if (app.ApplicationId.Equals(appId))
                    return app;
            }

            return null;
        }
    }
}
