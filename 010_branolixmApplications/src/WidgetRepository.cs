/*
 * Keeps an in-memory catalogue of widgets, found by searching a folder tree for meta files, and
 * stores it as an XML cache file between runs. Refresh is the main path: it can load the cache,
 * then Update checks it against the folder, CleanUp drops entries whose meta file is gone, and
 * SaveCache writes the result back. All methods share the Widgets collection. The UseCache flag is
 * passed into every widget load, is set back to true by several methods, and decides whether
 * SaveCache writes anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using branolix.m.Sdk;

namespace branolix.m.Applications
{
    public class WidgetRepository
    {
        private string _repositoryPath;
        private string _cachePath;
        private string _metaFile;
        private string _cacheFile;

        private ObservableCollection<WidgetInfo> _widgets;

        /// <summary>
        /// Passed into WidgetInfo.Load and the WidgetInfo constructor. While it is false, SaveCache
        /// writes nothing. Update (only on a change), Rebuild and CleanUp set it back to true.
        /// </summary>
        private bool _useCache = true;


        public WidgetRepository(string repositoryPath, bool useCache = true)
        {
            // initialize repository store

            // work out the path where the repository is
            this._repositoryPath = repositoryPath;
            // the cache is kept beside the repository
            this._cachePath = this.RepositoryPath;
            // expected meta file of a widget
            this._metaFile = "m.Widget.xml";
            // name the cache file
            this._cacheFile = "branolix.m.Widget.cache";

            // The collection starts empty, so the first Update falls through to Rebuild unless
            // LoadCache has filled it.
            this.Widgets = new ObservableCollection<WidgetInfo>();

            this._useCache = useCache;
        }

        public string RepositoryPath
        {
            get { return this._repositoryPath; }
            set { this._repositoryPath = value; }
        }

        public string CachePath
        {
            get { return this._cachePath; }
            set { this._cachePath = value; }
        }

        public string MetaFile
        {
            get { return this._metaFile; }
            set { this._metaFile = value; }
        }

        public string CacheFile
        {
            get { return this._cacheFile; }
            set { this._cacheFile = value; }
        }

        public ObservableCollection<WidgetInfo> Widgets
        {
            get { return this._widgets; }
            set { this._widgets = value; }
        }

        public bool UseCache
        {
            get { return this._useCache; }
            set { this._useCache = value; }
        }

        public void Update()
        {
            // An empty catalogue has nothing to compare against, so a full scan is done instead.
            if (this.Widgets.Count == 0)
            {
                this.Rebuild();
                return;
            }

            // work out if the widgets in the cache are still up to date... 
            // therefore we check on the widgets if they are still there and work with
            // last modified timestamps ...
            string[] files = Directory.GetFiles(this.RepositoryPath, this.MetaFile, SearchOption.AllDirectories);
            bool modif = false;
            foreach (string fil in files)
            {
                // Only finds an entry whose stored XMLFilePath is the same string as the path
                // GetFiles returns, compared case by case.
                WidgetInfo wi = this.FindWidgetByFilePath(fil);
                if (wi != null)
                {
                    FileInfo fi = new FileInfo(fil);
                    // Example: with a cached LastModified of 10:00, a file written at 10:05 is
                    // dropped and reloaded below, while one last written at 09:58 keeps its cached
                    // entry through continue. The comparison uses ticks, so the DateTime Kind
                    // plays no part.
                    if (fi.LastWriteTime > wi.LastModified)
                    {
                        bool rem = this.Widgets.Remove(wi);

                        modif = true;
                    }
                    else
                    {
                        continue;
                    }
                }

                // Reached for new files and for stale ones just removed. If the load returns null
                // or throws, the widget is left out, so a stale entry that fails to reload is lost
                // from the catalogue.
                try
                {
                    WidgetInfo app = WidgetInfo.Load(fil, this.UseCache);
                    if (app != null)
                    {
                        this.Widgets.Add(app);
                        modif = true;
                    }
                }
                catch
                {
                    // exception, just ignore ...
                }
            }

            // UseCache is raised only when something was added or replaced.
            if (modif)
            {
                this.UseCache = true;
            }
        }

        public void Rebuild()
        {
            string[] files = Directory.GetFiles(this.RepositoryPath, this.MetaFile, SearchOption.AllDirectories);

            // Cleared only after GetFiles succeeds, so a missing folder throws before the current
            // catalogue is emptied.
            this.Widgets.Clear();

            foreach (string file in files)
            {
                try
                {
                    WidgetInfo info = WidgetInfo.Load(file, this.UseCache);

                    if (info != null)
                    {
                        this.Widgets.Add(info);
                    }
                }
                catch
                {
                    // exception, just ignore this...
                }
            }

            this.UseCache = true;
        }

        /// <summary>
        /// Brings the catalogue up to date with the folder, starting from the cache when useCache
        /// is set, and saves it.
        /// </summary>
        public void Refresh(bool useCache)
        {
            // The order matters. LoadCache clears and refills the catalogue, and Update then
            // either rebuilds or reconciles it. Update only adds and replaces, so CleanUp must
            // follow to remove widgets whose files vanished. CleanUp also sets UseCache to true,
            // so SaveCache always writes here.
            if (useCache)
            {
                this.LoadCache();
            }
            this.Update();
            this.CleanUp();
            this.SaveCache();
        }

        public void CleanUp()
        {
            string[] files = Directory.GetFiles(this.RepositoryPath, this.MetaFile, SearchOption.AllDirectories);

            // Walks backwards so that RemoveAt does not shift the indices still to be visited.
            for (int i = this.Widgets.Count - 1; i >= 0; i--)
            {
                if (!File.Exists(this.Widgets[i].XMLFilePath))
                {
                    this.Widgets.RemoveAt(i);
                }
            }
            this.UseCache = true;
        }

        public void LoadCache(bool useDecryption = true)
        {
            // Cleared first, then filled from the file. A missing file, malformed XML or a missing
            // required element (where Element returns null and .Value throws) ends the loop
            // silently, and the widgets parsed before the failure stay in the catalogue.
            this.Widgets.Clear();

            try
            {
                XDocument inXml = XDocument.Load(Path.Combine(this.CachePath, this.CacheFile));

                IEnumerable<XElement> widgets = from _wi in inXml.Descendants("WidgetInfo") select _wi;

                foreach (XElement widget in widgets)
                {
                    WidgetInfo info = new WidgetInfo(this.UseCache);

                    info.WorkingDir = widget.Element("WorkingDir").Value;
                    info.WidgetId = widget.Element("WidgetId").Value;
                    info.Name = widget.Element("Name").Value;
                    info.Publisher = widget.Element("Publisher").Element("Name").Value;
                    info.Version = widget.Element("Version").Value;
                    info.IconPath = widget.Element("IconPath").Value;
                    info.PreviewImagePath = widget.Element("PreviewImagePath").Value;
                    info.File = widget.Element("File").Value;
                    // Reads back the Ticks string that SaveCache writes, so the timestamp survives
                    // the round trip exactly.
                    info.LastModified = new DateTime(Convert.ToInt64(widget.Element("LastModified").Value));
                    // Optional flags default to false when absent. Convert.ToBoolean accepts the
                    // "True" and "False" text that bool.ToString produces.
                    info.Hidden = widget.Element("Hidden") == null ? false : Convert.ToBoolean(widget.Element("Hidden").Value);
                    info.NotRemovable = widget.Element("NotRemovable") == null ? false : Convert.ToBoolean(widget.Element("NotRemovable").Value);
                    info.XMLFilePath = widget.Element("XMLFilePath").Value;
                    // The element named System fills SystemWidget.
                    info.SystemWidget = widget.Element("System") == null ? false : Convert.ToBoolean(widget.Element("System").Value);
                    info.AllowMultiInstance = widget.Element("AllowMultiInstance") == null ? false : Convert.ToBoolean(widget.Element("AllowMultiInstance").Value);

                    // This runs after the other fields are filled and passes info.WidgetId along.
                    info.Settings = Settings.GetSettings(widget.Element("Settings"), info.WidgetId);

                    this.Widgets.Add(info);
                }
            }
            catch
            {
                // no cache
            }
        }

        public void SaveCache(bool useEncryption = true)
        {

            // With UseCache false the file on disk is left as it was.
            if (!this.UseCache)
            {
                return;
            }
            
            XElement widgets = new XElement("Widgets");
            // create an xml document out of the repository
            foreach (WidgetInfo info in this.Widgets)
            {
                // Elements are read back by name, so their order is free. The Icon and
                // PreviewImage elements are written here, but LoadCache reads neither.
                XElement infoObj = new XElement("WidgetInfo",
                    new XElement("WidgetId", info.WidgetId),
                    new XElement("Name", info.Name),
                    new XElement("Publisher", new XElement("Name", info.Publisher)),
                    new XElement("Version", info.Version),
                    new XElement("File", info.File),
                    new XElement("WorkingDir", info.WorkingDir),
                    new XElement("LastModified", info.LastModified.Ticks.ToString()),
                    new XElement("Hidden", info.Hidden.ToString()),
                    new XElement("AllowMultiInstance", info.AllowMultiInstance.ToString()),
                    new XElement("XMLFilePath", info.XMLFilePath),
                    new XElement("NotRemovable", info.NotRemovable.ToString()),
                    new XElement("IconPath", info.IconPath),
                    new XElement("Icon", info.PictureByteArray),
                    new XElement("PreviewImagePath", info.PreviewImagePath),
                    new XElement("PreviewImage", info.PreviewImageByteArray),
                    new XElement("System", info.SystemWidget.ToString()),
                    this.SerializeSettings(info.Settings)
                );

                widgets.Add(infoObj);
            }

            // Overwrites any existing cache file. A write failure is not caught here and reaches
            // the caller, including Refresh.
            widgets.Save(Path.Combine(this.CachePath, this.CacheFile));
        }

        private XElement SerializeSettings(SettingsList list)
        {
            // XElement ignores null content, so a widget with no settings gets no Settings element
            // at all.
            if (list == null)
            {
                return null;
            }

            XElement settings = new XElement("Settings");

            foreach (Setting sett in list) {
                // Each setting becomes one element, with key and type as attributes and the value
                // as its text.
                settings.Add(new XElement("Setting", new XAttribute("key", sett.Key), new XAttribute("type", sett.Type), sett.Value));
            }

            return settings;
        }

        public WidgetInfo FindWidgetByFilePath(string filePath)
        {
            foreach (WidgetInfo info in this.Widgets)
            {
                // The first match in collection order wins, with an exact, case-sensitive
                // comparison, so any later entry with the same path is never returned.
                if (info.XMLFilePath == filePath)
                {
                    return info;
                }
            }
            return null;
        }

        public WidgetInfo FindWidgetByApplicationID(string appId)
        {
            foreach (WidgetInfo info in this.Widgets)
            {
                // Same first-match, case-sensitive rule as the lookup by file path, applied to
                // WidgetId.
                if (info.WidgetId == appId)
                {
                    return info;
                }
            }

            return null;
        }

    }
}
